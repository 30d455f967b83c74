/*
 * Each frame, adds the ragdoll's core part as a depth-of-field target while the creature status is
 * normal and removes it otherwise. Nothing happens while the creature or its status is null.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureFX : CreatureComponent
    {
        public override CreatureComponentType ComponentType
        {
            get { return CreatureComponentType.CCT_FX; }
        }
        
        private void DOF()
        {
            if (creature == null || creature.creatureStatus == null)
                return;
            if (creature.creatureStatus.isNormal)
            {
                DOFAdapter.AddTarget(creature.ragdoll.corePart.transform);
            }
            else
            {
                DOFAdapter.RemoveTarget(creature.ragdoll.corePart.transform);
            }
        }
        
        private void LandEffect()
        {
        }

        private void Update()
        {
            DOF();
            LandEffect();
        }
    }
}
