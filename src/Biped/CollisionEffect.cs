/*
 * An empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

namespace Biped
{
    public class CollisionEffect : MonoBehaviour {
        void Start () {
	
	    }

        private void Update()
        {
        }
    }
}
