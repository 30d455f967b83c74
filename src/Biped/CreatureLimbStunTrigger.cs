/*
 * Stun, when called on the authority instance, passes the frame count to the creatureStatus of
 * every creature currently listed by the CreatureLimbChecker cached from the same GameObject in
 * Init.
 */
using System;
using UnityEngine;

namespace Biped
{
    public class CreatureLimbStunTrigger : EntityLogicComponent
    {
        [NonSerialized]
        public CreatureLimbChecker limbChecker;

        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_CreatureLimbStunTrigger; }
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            limbChecker = GetComponent<CreatureLimbChecker>();
        }

        public void Stun(int targetFrame)
        {
            if (!gameAuthority) return;
            if (!limbChecker) return;
            foreach (var creature in limbChecker.creatureList)
            {
                creature.creatureStatus.Stun(targetFrame);
            }
        }
    }
}
