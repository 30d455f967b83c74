/*
 * Registers its GameObject as the sound manager's UI listener when it starts.
 */
using UnityEngine;

namespace Biped
{
    public class SoundUIListener : MonoBehaviour
    {

        // Use this for initialization
        void Start()
        {
            SoundManager.GetInstance().uiListener = gameObject;
        }

       

    }
}
