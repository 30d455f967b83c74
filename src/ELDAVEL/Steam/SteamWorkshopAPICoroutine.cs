/*
 * Unity component that keeps its GameObject alive across scene loads.
 */
using UnityEngine;
using Steamworks;

namespace ELDAVEL.Steam
{
    public class SteamWorkshopAPICoroutine : MonoBehaviour
    {
        void Start()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
