/*
 * Store purchase item component whose Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Biped
{
    public class StoreUIPurchaseItem : MonoBehaviour
    {
        
        void Start()
        {
        }

        void Update()
        {
        }
    }
}
