/*
 * Plays a landing vibration when a foot touches the ground. Each Tick, on either authority branch,
 * checks limbs 0 and 1 for a foot contact that had no contact on the previous tick. It scales
 * motor intensity by how fast that foot was moving along gravity, and sends one Vibrate call with
 * the stronger result of the two feet.
 */
using System.Linq;
using UnityEngine;

namespace Biped
{
    public class CreatureLandVibration : CreatureComponent
    {
        public override CreatureComponentType ComponentType { get { return CreatureComponentType.CCT_LandVibration; } }
        /// <summary>
        /// Speed range mapped onto the intensity ranges below; speeds outside it are clamped to the
        /// ends.
        /// </summary>
        public float landSpeedMin = 0.5f;
        public float landSpeedMax = 4.0f;
        public int landMotorFrame = 4;
        public float landLeftMotorIntensityMin = 0.5f;
        public float landLeftMotorIntensityMax = 1.0f;
        public float landRightMotorIntensityMin = 0.5f;
        public float landRightMotorIntensityMax = 1.0f;

        public override void Init(EntityID entityID, int tickID)
        {
            base.Init(entityID, tickID);
        }

        public override void Tick(int tickID)
        {
            if (gameAuthority)
            {
                ServerTick();
            }
            else
            {
                ClientTick();
            }
        }
                
        void ServerTick()
        {
            LandVibrationFixedUpdate();
        }

        void ClientTick()
        {
            LandVibrationFixedUpdate();
        }

        void LandVibrationFixedUpdate()
        {
            bool vibration = false;
            float leftMotorIntensity = 0;
            float rightMotorIntensity = 0;
            for (int i = 0; i < 2; ++i)
            {
                if (creature.limbs[i].groundChecker.contactType == GroundCheckerContactType.FOOT && creature.limbs[i].groundChecker.contactHistoryTypes.Prev == GroundCheckerContactType.NONE)
                {
                    Vector3 gravityDown;
                    // Uses the creature's gravity controller direction when one is present,
                    // otherwise the scene gravity.
                    if (!creature.gravityForceController)
                    {
                        gravityDown = -Physics.gravity.normalized;
                    }
                    else
                    {
                        gravityDown = -creature.gravityForceController.forceDirection;
                    }
                    Vector3 footVelocity = creature.limbs[i].ragdoll.footPart.AvgVelocity;
                    // Negating gravityDown again gives the gravity direction itself, so this is
                    // the foot's speed in the direction of gravity.
                    float footVelocityDown = Vector3.Dot(-gravityDown, footVelocity);

                    vibration = true;
                    // Example: a speed of 2.25 gives t = (2.25 - 0.5) / 3.5 = 0.5, so the left
                    // intensity is Lerp(0.5, 1.0, 0.5) = 0.75. A slow touchdown clamps to t = 0
                    // and still vibrates at the minimum intensity.
                    float t = Mathf.Clamp01((footVelocityDown - landSpeedMin) / (landSpeedMax - landSpeedMin));
                    leftMotorIntensity = Mathf.Max(leftMotorIntensity, Mathf.Lerp(landLeftMotorIntensityMin, landLeftMotorIntensityMax, t));
                    rightMotorIntensity = Mathf.Max(rightMotorIntensity, Mathf.Lerp(landRightMotorIntensityMin, landRightMotorIntensityMax, t));
                }
            }
            if (vibration)
            {
                this.creature.vibration.Vibrate(this.landMotorFrame, leftMotorIntensity, this.landMotorFrame,
                        rightMotorIntensity, VibrationPriority.MEDIUM);
            }
        }
    }
}
