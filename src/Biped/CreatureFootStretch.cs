/*
 * While a side's button one is held, grows that foot's box collider and its "Model" child along y
 * by extendStep per physics step, and shrinks them back otherwise. The length is clamped between
 * startLength and endLength. Both limits come from the left foot's collider height, so both feet
 * share that range.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureFootStretch : MonoBehaviour
    {
        // 伸长目标偏移量
        public float extendLength = 10;
        
        public float extendStep = 0.2f;
        
        [System.NonSerialized]
        public Creature creature;

        [System.NonSerialized]
        public float startLength;

        [System.NonSerialized]
        public float endLength;
        
        void Start()
        {
            Initialization();
        }

        void FixedUpdate()
        {
            LaunchFixedUpdate();
        }

        /// <summary>
        /// Reads from the left foot only; if the right foot starts at a different height, it is
        /// still clamped to the left foot's range.
        /// </summary>
        private void Initialization()
        {
            creature = GetComponent<Creature>();
            startLength = creature.localRagdoll.GetPart(Creature.ID_FOOT_L).rigidbody.GetComponent<BoxCollider>().size.y;
            endLength = startLength + extendLength;
        }

        private void LaunchFixedUpdate()
        {
            for (int i = 0; i < 2; i++)
            {
                RagdollPart part = i == 0
                    ? creature.localRagdoll.GetPart(Creature.ID_FOOT_L)
                    : creature.localRagdoll.GetPart(Creature.ID_FOOT_R);
                bool extend = i == 0
                    ? creature.input.LeftButtonOne
                    : creature.input.RightButtonOne;
                var boxCollider = part.rigidbody.GetComponent<BoxCollider>();
                // Every foot part needs a child named "Model", which is scaled along with the
                // collider.
                var model = part.rigidbody.transform.Find("Model");
                float y = boxCollider.size.y;
                if (extend)
                {
                    // For example, a start of 1 with extendLength 10 and a step of 0.2 takes 50
                    // steps, or 1 s at a 0.02 s fixed step, to reach full length.
                    y = Mathf.Min(y + extendStep, endLength);
                }
                else
                {
                    y = Mathf.Max(y - extendStep, startLength);
                }

                boxCollider.size = new Vector3(boxCollider.size.x, y, boxCollider.size.z);
                // Moving the center down by half the height keeps the top of the box at the part's
                // origin, so the foot grows downward.
                boxCollider.center = new Vector3(0, -0.5f * y, 0);

                model.localScale = new Vector3(model.localScale.x, y, model.localScale.z);
                model.localPosition = new Vector3(0, -0.5f * y, 0);
                
                // The center of mass and inertia are recalculated from the resized collider, so
                // the rigidbody's behavior matches the new shape.
                part.rigidbody.ResetCenterOfMass();
                part.rigidbody.ResetInertiaTensor();
            }
        }
    }
}
