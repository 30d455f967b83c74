/*
 * Collects, for one side of a creature ragdoll, the shared core part, that side's leg and foot
 * parts and the ConfigurableJoint on each of the leg and foot rigidbodies, so callers can reach a
 * limb through a single index.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureLimbRagdoll
    {
        public CreatureRagdoll ragdoll;
        public RagdollPart corePart;
        public RagdollPart legPart;
        public RagdollPart footPart;

        public ConfigurableJoint legJoint;
        public ConfigurableJoint footJoint;
        /// <summary>
        /// Stays -1 only until the constructor stores the index it was given.
        /// </summary>
        public int limbIndex = -1;

        public CreatureLimbRagdoll(CreatureRagdoll creatureRagdoll, int creatureLimbIndex)
        {
            ragdoll = creatureRagdoll;
            limbIndex = creatureLimbIndex;

            corePart = creatureRagdoll.GetPart((int)ECreaturePartId.ECPI_CORE);
            // Index 0 selects the left leg and foot; every other value, including negatives or 2,
            // selects the right side.
            if (limbIndex == 0)
            {
                legPart = creatureRagdoll.GetPart((int)ECreaturePartId.ECPI_LEFT_LEG);
                footPart = creatureRagdoll.GetPart((int)ECreaturePartId.ECPI_LEFT_FOOT);
            }
            else
            {
                legPart = creatureRagdoll.GetPart((int)ECreaturePartId.ECPI_RIGHT_LEG);
                footPart = creatureRagdoll.GetPart((int)ECreaturePartId.ECPI_RIGHT_FOOT);
            }

            legJoint = legPart.rigidbody.GetComponent<ConfigurableJoint>();
            footJoint = footPart.rigidbody.GetComponent<ConfigurableJoint>();
        }
    }
}
