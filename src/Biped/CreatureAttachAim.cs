/*
 * Holds the aim transform and two angle settings, and points aimTrans at its own transform at
 * Start.
 */
namespace Biped
{
    public class CreatureAttachAim : UnityEngine.MonoBehaviour
    {
        [System.NonSerialized]
        public UnityEngine.Transform aimTrans = null;

        public float aimAngleSpread = 20f;
        public float aimAngleThreshold = 160f;
        
        void Start()
        {
            // aimTrans stays null until Start runs.
            this.aimTrans = base.transform;
        }
    }
}
