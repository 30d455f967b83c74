/*
 * Pushes this creature's planted foot away from another creature's planted foot when the two come
 * close, with a vibration and a cooldown. Each tick past the cooldown, it walks every creature
 * component in ECS and picks, for this creature and the other one, the single grounded foot when
 * exactly one foot touches ground. If both sides have such a foot and the feet are within
 * clapRadius, with a vertical gap under half of it, an impulse goes to this creature's foot, the
 * controller vibrates and clapFrame moves forward by cdFrame.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureClap : CreatureComponent
    {
        public override CreatureComponentType ComponentType
        {
            get { return CreatureComponentType.CCT_Clap; }
        }

        /// <summary>
        /// clapFrame is the first tick at which a clap may fire again. It starts at 0, so the first
        /// tick is never blocked.
        /// </summary>
        private int clapFrame;

        public float clapRadius = 0.3f;
        public float clapForce = 10;

        public int vibrateFrame = 5;
        public float vibrateIntensity = 0.5f;

        public int cdFrame = 120;

        public override void Tick(int tickID)
        {
            if (tickID < clapFrame)
            {
                return;
            }

            var iter = ECS.Current.GetComponentIterator(EntityComponentType.ECT_Creature);
            while (iter.MoveNext())
            {
                var otherCreature = iter.Current as Creature;
                if (otherCreature == creature) continue;
                var selfFootPos = Vector3.zero;
                var otherFootPos = Vector3.zero;
                RagdollPart selfPart = null;
                // A foot is chosen only when exactly one foot touches ground. With both feet
                // grounded or both in the air, the position stays zero and no part is chosen.
                if (creature.leftLimb.groundChecker.contactType == GroundCheckerContactType.NONE &&
                    creature.rightLimb.groundChecker.contactType != GroundCheckerContactType.NONE)
                {
                    selfFootPos = creature.rightLimb.footPart.position;
                    selfPart = creature.rightLimb.footPart;
                }
                else if (creature.leftLimb.groundChecker.contactType != GroundCheckerContactType.NONE &&
                         creature.rightLimb.groundChecker.contactType == GroundCheckerContactType.NONE)
                {
                    selfFootPos = creature.leftLimb.footPart.position;
                    selfPart = creature.leftLimb.footPart;
                }

                RagdollPart otherPart = null;
                if (otherCreature.leftLimb.groundChecker.contactType == GroundCheckerContactType.NONE &&
                    otherCreature.rightLimb.groundChecker.contactType != GroundCheckerContactType.NONE)
                {
                    otherFootPos = otherCreature.rightLimb.footPart.position;
                    otherPart = otherCreature.rightLimb.footPart;
                }
                else if (otherCreature.leftLimb.groundChecker.contactType != GroundCheckerContactType.NONE &&
                         otherCreature.rightLimb.groundChecker.contactType == GroundCheckerContactType.NONE)
                {
                    otherFootPos = otherCreature.leftLimb.footPart.position;
                    otherPart = otherCreature.rightLimb.footPart;
                }

                // A zero position marks that no foot was chosen, so the pair is skipped unless
                // both sides picked a foot.
                if (selfFootPos.magnitude > 0 && otherFootPos.magnitude > 0)
                {
                    var v = selfFootPos - otherFootPos;
                    // Distance includes height, and height alone must be under half the radius.
                    // With clapRadius 0.3, feet 0.2 apart across and 0.1 apart in height give
                    // about 0.224 and 0.1 < 0.15, so they pass. A 0.2 height gap fails.
                    if (v.magnitude <= clapRadius && Mathf.Abs(selfFootPos.y - otherFootPos.y) < clapRadius * 0.5f)
                    {
                        // v points from the other foot to this one, so the impulse pushes this
                        // creature's foot away.
                        selfPart.AddForce(v.normalized * clapForce,ForceMode.Impulse);
                        creature.vibration.Vibrate(vibrateFrame, 0, vibrateFrame, vibrateIntensity,
                            VibrationPriority.MEDIUM);

                        // The loop does not stop here, so later creatures in the same pass can
                        // also trigger a push in this tick.
                        clapFrame = tickID + cdFrame;
                    }
                }
            }
        }
    }
}
