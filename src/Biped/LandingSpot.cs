using UnityEngine;

namespace Biped
{
    /// <summary>
    /// A bird that can sit on a LandingSpot; it is scared off by anything nearer than scareDis.
    /// </summary>
    public class FlockChild : MonoBehaviour
    {
        public float scareDis;
    }

    /// <summary>
    /// A place a bird of the flock sits on; releasing it lets the bird fly off.
    /// </summary>
    public class LandingSpot : MonoBehaviour
    {
        public FlockChild landingChild;
        public float scareDisDelta;

        public void ReleaseFlockChild()
        {
            landingChild = null;
        }
    }
}
