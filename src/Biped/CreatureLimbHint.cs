/*
 * Shows two bubble hints, one per side, for the local player's creature, with the hint type
 * deciding when each one appears. Tick creates both dialogs on demand, sets their alignment and
 * visual style from the active controller, then dispatches to one routine per LimbHintType. The
 * cliff routine counts consecutive ticks per side in hintStatus and shows a hint only after
 * penddingFrame ticks; TickAlways falls back to it. The other routines show or hide at once from
 * limb attach or leash state, and TickNone hides both.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureLimbHint : CreatureComponent {
        public override CreatureComponentType ComponentType => CreatureComponentType.CCT_LimbHint;

        [System.NonSerialized]
        public LimbHintType type;
        /// <summary>
        /// Consecutive cliff ticks needed before a cliff hint appears. Because the test is strictly
        /// greater, a value of 120 shows the hint on the 121st tick.
        /// </summary>
        public int penddingFrame = 120;
        LimbHintBubbleDialog leftHint;
        LimbHintBubbleDialog rightHint;
        /// <summary>
        /// Per-side tick counters for TickCliff: index 1 counts for the left hint and index 0 for
        /// the right.
        /// </summary>
        private int[] hintStatus;
        private LimbHintBubbleDialog.TypeVisualOneStick _typeVisualStick;

        private void OnDestroy()
        {
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            hintStatus = new int[2];
        }

        /// <summary>
        /// Uses the CreatureAvatar's part when the creature has an avatar, and otherwise the local
        /// ragdoll's part with the same index.
        /// </summary>
        GameObject GetGraphicsPart(int part)
        {
            var avatar = creature.GetComponent<CreatureAvatar>();
            if (avatar)
            {
                return avatar.GetPart(part).gameObject;
            }
            else
            {
                return creature.localRagdoll.GetPart(part).transform.gameObject;
            }
        }

        /// <summary>
        /// Requests a fresh dialog for each side, anchors each on a different graphics part and
        /// pivots both on the same part.
        /// </summary>
        void SetUp()
        {
            leftHint = DialogSystem.Instance.Require<LimbHintBubbleDialog>();
            leftHint.SetAnchorTransform(GetGraphicsPart(2).transform);
            leftHint.SetPivotTransform(GetGraphicsPart(0).transform);

            rightHint = DialogSystem.Instance.Require<LimbHintBubbleDialog>();
            rightHint.SetAnchorTransform(GetGraphicsPart(4).transform);
            rightHint.SetPivotTransform(GetGraphicsPart(0).transform);
        }

        public override void Tick(int tickID)
        {
            // Non-local creatures skip all of Tick, including base.Tick.
            if (creature.IsLocalPlayer)
            {
                // True when a joystick was the last active controller; it is passed to both
                // dialogs as SetAlignment's second argument.
                var currentIsTiltDevice = creature.input.inputDevice.lastActiveControllerType ==
                                          Rewired.ControllerType.Joystick;
                // Runs when either dialog is missing and then requests both again, replacing one
                // that still exists.
                if(!leftHint || !rightHint)
                    SetUp();
                
                if (type != LimbHintType.None)
                {
                    // Single-stick input selects OneStick and anything else selects Off; the
                    // Constant type then turns OneStick into OneStickNotAlignment.
                    _typeVisualStick = creature.input.inputDevice.creatureJoystickActions.isSingleStick
                        ? LimbHintBubbleDialog.TypeVisualOneStick.OneStick
                        : LimbHintBubbleDialog.TypeVisualOneStick.Off;
                
                    if (type == LimbHintType.Constant && creature.input.inputDevice.creatureJoystickActions.isSingleStick)
                    {
                        _typeVisualStick = LimbHintBubbleDialog.TypeVisualOneStick.OneStickNotAlignment;
                    }

                    if (leftHint)
                    {
                        leftHint.SetAlignment(LimbHintAlignment.Left, currentIsTiltDevice, _typeVisualStick);
                    }

                    if (rightHint)
                    {
                        rightHint.SetAlignment(LimbHintAlignment.Right, currentIsTiltDevice, _typeVisualStick);
                    }
                }
                
                base.Tick(tickID);
                // Every per-type routine calls into both dialogs, so they run only when both
                // exist.
                if (leftHint && rightHint)
                {
                    if (type == LimbHintType.Cliff) TickCliff();
                    else if (type == LimbHintType.Always) TickAlways();
                    else if (type == LimbHintType.Lift) TickLift();
                    else if (type == LimbHintType.Joint) TickJoint();
                    else if (type == LimbHintType.Constant) TickConstant();
                    else TickNone();
                }
            }
        }
        
        void TickCliff()
        {
            // The left hint needs input enabled and no ground contact on either foot. A hit on the
            // left land raycast hides it and resets its counter at once.
            if (creature.input.inputEnable
                && creature.leftLimb.groundChecker.contactType == GroundCheckerContactType.NONE
                && creature.rightLimb.groundChecker.contactType == GroundCheckerContactType.NONE
                )
            {   
                if (creature.landRaycast && creature.landRaycast.leftLimb.landRayCastHitTag)
                {
                    leftHint.Hide();
                    hintStatus[1] = 0;
                }
                else
                {
                    // Counts only while both feet are off the ground and the raycast has no hit;
                    // with penddingFrame 120 the hint stays hidden for the first 120 such ticks.
                    ++hintStatus[1];
                    if (hintStatus[1] > penddingFrame)
                    {
                        leftHint.Show();
                    }
                }
            }
            else
            {
                // Any tick with ground contact or with input disabled resets the count, so the
                // wait starts again from zero.
                hintStatus[1] = 0;
                leftHint.Hide();
            }

            // Same rule for the right side, using rightLimb's raycast flag and counter index 0.
            if (creature.input.inputEnable
                && creature.rightLimb.groundChecker.contactType == GroundCheckerContactType.NONE
                && creature.leftLimb.groundChecker.contactType == GroundCheckerContactType.NONE
                )
            {

                if (creature.landRaycast && creature.landRaycast.rightLimb.landRayCastHitTag)
                {
                    rightHint.Hide();
                    hintStatus[0] = 0;
                }
                else
                {
                    ++hintStatus[0];
                    if (hintStatus[0] > penddingFrame)
                    {
                        rightHint.Show();
                    }
                }
            }
            else
            {
                hintStatus[0] = 0;
                rightHint.Hide();
            }
        }
        void TickConstant() {

            if (creature.input.inputEnable)
            {
                leftHint.Show();
                rightHint.Show();
            }
            else
            {
                leftHint.Hide();
                rightHint.Hide();
            }


        }
        /// <summary>
        /// Shows both hints while both limbs are in the FEET attach state and input is enabled;
        /// otherwise the cliff rules decide, counters included.
        /// </summary>
        void TickAlways()
        {
            if (creature.input.inputEnable
                && creature.leftLimb.attach.syncStateInt == (int)CreatureLimbAttachState.FEET
                && creature.rightLimb.attach.syncStateInt == (int)CreatureLimbAttachState.FEET
                )
            {

                leftHint.Show();
                rightHint.Show();
            }
            else
            {
                TickCliff();
            }
        }
        /// <summary>
        /// The left hint shows only while the left limb is in LIFT and the right limb is in FEET,
        /// and the right hint follows the mirror rule.
        /// </summary>
        void TickLift()
        {
            if (creature.input.inputEnable
                && creature.leftLimb.attach.syncStateInt == (int)CreatureLimbAttachState.LIFT
                && creature.rightLimb.attach.syncStateInt == (int)CreatureLimbAttachState.FEET
                )
            {

                leftHint.Show();
            }
            else
            {
                leftHint.Hide();
            }

            if (creature.input.inputEnable
                && creature.rightLimb.attach.syncStateInt == (int)CreatureLimbAttachState.LIFT
                && creature.leftLimb.attach.syncStateInt == (int)CreatureLimbAttachState.FEET
                )
            {

                rightHint.Show();
            }
            else
            {
                rightHint.Hide();
            }
        }
        /// <summary>
        /// A side's hint shows only when that limb's leash is connected and the other limb has a
        /// leash that is not. A null leash on either limb hides both hints.
        /// </summary>
        void TickJoint() {
            if (creature.input.inputEnable
                && creature.leftLimb.singleLeash != null && creature.leftLimb.singleLeash.state == SimpleSingleLeashState.CONNECT
                && creature.rightLimb.singleLeash != null && creature.rightLimb.singleLeash.state != SimpleSingleLeashState.CONNECT
                ) {

                leftHint.Show();
            } else { 
                leftHint.Hide();
            }

            if (creature.input.inputEnable
                && creature.rightLimb.singleLeash != null && creature.rightLimb.singleLeash.state == SimpleSingleLeashState.CONNECT
                && creature.leftLimb.singleLeash != null && creature.leftLimb.singleLeash.state != SimpleSingleLeashState.CONNECT
                ) {

                rightHint.Show();
            } else { 
                rightHint.Hide();
            }
        }
        void TickNone()
        {
            leftHint.Hide();
            rightHint.Hide();
        }
    }
}
