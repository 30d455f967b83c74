/*
 * Runs a creature's motion units in a fixed order on each self-controlled tick, after deriving the
 * creature's motion mode and in-air flag. Init finds the units on moveUnit and puts the known
 * kinds first in order: physic material, attach, gravity, lift, move. It appends the rest in
 * component order and initialises each one. Tick updates runtimeState.motionMode and inAir first,
 * and only then passes the mode to every unit, so all units see the same state for that tick.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// Bit flags with values 2, 4 and 6, so MM_TWO_LIMB holds both limb bits.
    /// </summary>
    public enum MotionMode
    {
        MM_ZERO = 0,
        MM_LEFT_LIMB = 1 << 1,
        MM_RIGHT_LIMB = 1 << 2,
        MM_TWO_LIMB = MM_LEFT_LIMB | MM_RIGHT_LIMB
    }
    public class CreatureUniversalMotion : CreatureMotion
    {
        public Transform moveUnit;

        public IAttachMotionUnit attachUnit;
        public IGravityMotionUnit gravityUnit;
        public IPhysicMatMotionUnit physicMatUnit;
        public IMoveMotionUnit moveMotionUnit;
        public ILiftMotionUnit liftMotionUnit;
        public IActionMotionUnit actionMotionUnit;


        /// <summary>
        ///按照运动信息进行排序好的单位
        /// </summary>
        public List<CreatureMotionUnit> motionUnits;
        public MotionMode LastMotionMode;

        public override CreatureComponentType ComponentType
        {
            get { return CreatureComponentType.CCT_UniversalMotion; }
        }

        public override void Init(EntityID entityID, int tickID)
        {
            base.Init(entityID, tickID);

            List<CreatureMotionUnit> tempMotionUnits = new List<CreatureMotionUnit>();
            CreatureMotionUnit[] components = moveUnit.GetComponents<CreatureMotionUnit>();
            tempMotionUnits.AddRange(components);
            attachUnit = moveUnit.GetComponent<IAttachMotionUnit>();
            gravityUnit = moveUnit.GetComponent<IGravityMotionUnit>();
            physicMatUnit = moveUnit.GetComponent<IPhysicMatMotionUnit>();
            // The move unit is looked up by the concrete MoveUniversalUnit type, not by the
            // interface.
            moveMotionUnit = moveUnit.GetComponent<MoveUniversalUnit>();
            liftMotionUnit = moveUnit.GetComponent<ILiftMotionUnit>();
            //按照运动信息排序过的单位

            if (physicMatUnit)
            {
                motionUnits.Add(physicMatUnit);
            }
            if (attachUnit)
            {
                motionUnits.Add(attachUnit);
            }
            if (gravityUnit)
            {
                motionUnits.Add(gravityUnit);
            }
            if (liftMotionUnit)
            {
                motionUnits.Add(liftMotionUnit);
            }
            if (moveMotionUnit)
            {
                motionUnits.Add(moveMotionUnit);
            }
            //未排序过的单位，按照加载的先后循序添加
            foreach (var o in tempMotionUnits)
            {
                // The Contains check keeps the units already placed in the priority order from
                // being added a second time.
                if (!motionUnits.Contains(o))
                {
                    motionUnits.Add(o);
                }
            }

            foreach (var motionUnit in motionUnits)
            {
                motionUnit.Init(creature);
            }
        }

        public override void Tick(int tickID)
        {
            // Creatures not under self control skip motion processing entirely, including the mode
            // and air updates.
            if (!creature.SelfControl) return;

            MotionModeFixedUpdate();

            AirFixedUpdate();

            MotionMode mode = creature.runtimeState.motionMode;
            foreach (var motionUnit in motionUnits)
            {
                motionUnit.Process(creature, mode);
            }
        }

        /// <summary>
        /// Builds the mode from limbs whose moveType is not NONE. For example, a moving left limb
        /// with an idle right limb gives MM_LEFT_LIMB (2).
        /// </summary>
        private void MotionModeFixedUpdate()
        {
            MotionMode m = MotionMode.MM_ZERO;
            if (creature.leftLimb.moveType != CreatureLimbMoveType.NONE)
            {
                m |= MotionMode.MM_LEFT_LIMB;
            }
            if (creature.rightLimb.moveType != CreatureLimbMoveType.NONE)
            {
                m |= MotionMode.MM_RIGHT_LIMB;
            }
            creature.runtimeState.motionMode = m;
        }

        private void AirFixedUpdate()
        {
            // Reduces to both limbs' contactTypeActiveFrames[0] being at least 12, so the creature
            // counts as in the air only when both limbs meet the threshold.
            creature.runtimeState.inAir = (creature.leftLimb.groundChecker.contactTypeActiveFrames[0] >= 12) && !(creature.rightLimb.groundChecker.contactTypeActiveFrames[0] < 12);
        }
    }
}
