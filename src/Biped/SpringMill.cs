/*
 * Runs a spring-loaded wind-up handle. Each tick it measures the handle's yaw from its rest
 * forward, counts crossings of the 0/360 seam into pointRound, and sets percent to total wound
 * degrees over springAngle. While the handle is held, the side of the handle the stick is on picks
 * a positive or negative turn, and rumble follows progress. Once released, a fixed negative step
 * applies while percent is above 0. At either limit the rig snaps to the rest or fully wound
 * rotation.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Biped
{
    public class SpringMill : EntityLogicComponent,ISyncable
    {
        public CreatureAttachMaterial attachMat;
        public Rigidbody millRig;
        public int springAngle = 720;
        public float pullDegreeStep = 5;
        public float springDegreeStep = 5;
        public int stayVibrateFrame = 10;
        public float stayVibrateRatio = 0.5f;

        [System.NonSerialized]
        public float pointAngle;
        [System.NonSerialized]
        public int pointRound;
        [System.NonSerialized]
        public int springRound = 1;

        private Vector3 up;
        private Quaternion baseRot;
        private Vector3 forward;
        private int stayFrame;


        public SwitchEvent onSnapEvent;
        public SwitchEvent onUnSnapEvent;
        private float vibrateDegree;


        private float percent;
        private bool inSpring;
        private CreatureGoodMotion curGoodMotion;

        private bool pulledMax;

        private float pulledAngle;
        private int pulledSign;
        private int maxedSign;

        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_SpringMill; }
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            forward = millRig.transform.forward;
            up = transform.up;
            baseRot = transform.rotation;
            springRound = (springAngle-1) / 360;
        }






        public bool HasRecoverAurthur()
        {
            return false;
        }

        public bool NeedSync()
        {
            return attachMat.limbList.Count > 0;
        }

        public bool NeedRecover()
        {
            return true;
        }

        public void SetPercent(float percent)
        {

        }

        /// <summary>
        /// Returns the fraction computed in Tick; SetPercent ignores its argument.
        /// </summary>
        public float GetPercent()
        {
            return percent;
        }

        public override void Tick(int tickID)
        {
            base.Tick(tickID);

            float deltaAngle = Vector3.Angle(forward, millRig.transform.forward) * Mathf.Sign(Vector3.Dot(Vector3.Cross(forward, millRig.transform.forward), up));

            float angle = 0;
            if (deltaAngle >= 180)
            {
                angle = (deltaAngle % 360) - 360;
            }
            else if (deltaAngle <= -180)
            {
                angle = (deltaAngle % 360) + 360;
            }
            else
            {
                angle = deltaAngle;
            }

            int tempSign = 0;
            // Both angles become whole degrees from 0 to 359, e.g. -10 becomes 350.
            int prevDegree = (int)(pointAngle + 360) % 360;
            int curDegree = (int)(angle + 360) % 360;
            float tickDeltaAngle = 0;
            if (curDegree != prevDegree)
            {
                tempSign = prevDegree < curDegree ? 1 : -1;
                // A jump of more than 270 means the seam was crossed: from 359 to 2 the sign first
                // reads -1, flips to +1, and pointRound goes up by one.
                if(Mathf.Abs(prevDegree-curDegree)>270)
                {
                    tempSign *= -1;
                    pointRound += tempSign;
                }
                tickDeltaAngle = angle - pointAngle;
                pointAngle = angle;
            }

            // With springAngle 720, pointRound 1 and curDegree 90 give 450 / 720 = 0.625; turning
            // below the rest position makes percent negative.
            percent = (pointRound * 360 + curDegree) * 1f / springAngle;

            float stickDegree = 0;
            float autoDegree = 0;


            if (attachMat.limbList.Count > 0)
            {
                if (!inSpring)
                {
                    inSpring = true;
                    onSnapEvent.Invoke(1);
                }

                curGoodMotion = attachMat.limbList[0].creature.motion;

                var stickCamDir = curGoodMotion.limbs[attachMat.limbList[0].limbIndex].inputStickCamDirection;

                var stickAngel = Vector3.Angle(stickCamDir, forward) * Mathf.Sign(Vector3.Dot(Vector3.Cross(stickCamDir, forward), up));

                // Stick angle from the rest forward, wrapped into 0 to 360 so it can be compared
                // with pulledAngle.
                stickAngel = (stickAngel + 360) % 360;

                if (stickAngel != pulledAngle)
                {
                    // pulledSign is 1 when the stick angle fell and -1 when it rose, reversed
                    // across the 0/360 seam as with pointRound.
                    pulledSign = stickAngel < pulledAngle ? 1 : -1;

                    if (Mathf.Abs(stickAngel - pulledAngle) > 270)
                    {
                        pulledSign *= -1;

                    }


                    pulledAngle = stickAngel;

                    // The stick's direction at the moment percent first reaches 1 is kept in
                    // maxedSign until percent drops below 1.
                    if (!pulledMax && percent >= 1)
                    {
                        pulledMax = true;
                        maxedSign = pulledSign;
                    }

                    if (pulledMax && percent < 1)
                    {
                        pulledMax = false;
                        maxedSign = 0;
                    }
                }

                var scale = Mathf.Clamp01(Vector3.Angle(millRig.transform.forward, stickCamDir) / 90);

                var springScale = 1f - percent;



                var angelSign = Mathf.Sign(Vector3.Dot(stickCamDir, millRig.transform.right));



                // Stops stick turning while the stick keeps moving the way it did when the handle
                // maxed out. Both signs start at 0, so before the stick angle first changes this
                // also holds the handle still.
                if (maxedSign == pulledSign)
                {
                    scale = 0;
                }

                // On the handle's right side the turn is positive and shrinks as percent grows:
                // percent 0.5, full scale and step 5 give 2.5. The left side is negative, with
                // both steps and at least half strength: percent 0.2 gives -(5 + 5) × 0.5 = -5.
                if (angelSign > 0)
                {
                    stickDegree = angelSign * pullDegreeStep * springScale * scale;
                }
                else
                {
                    stickDegree = angelSign * (pullDegreeStep + springDegreeStep) * Mathf.Max(percent, 0.5f)* scale;
                }

                // A 30° move in one tick gives full rumble; 3° gives 0.1.
                var rumbleScale = Mathf.Clamp01(12 * Mathf.Abs(tickDeltaAngle) / 360);

                curGoodMotion.creature.vibration.Vibrate(0, 0, 4, rumbleScale * 0.4f, VibrationPriority.MEDIUM);

                // A progress pulse needs percent to move by 0.1 at rest, falling to 0.05 at full
                // wind; otherwise a hold pulse plays every stayVibrateFrame ticks.
                float minRatio = 0.05f + 0.05f * (1f - percent);

                if (Mathf.Abs(percent-vibrateDegree)>minRatio)
                {
                    stayFrame = 0;
                    vibrateDegree = percent;
                    if (angelSign > 0)
                    {
                        curGoodMotion.creature.vibration.Vibrate(10, percent, 0, 0, VibrationPriority.MEDIUM);
                    }
                    else
                    {
                        curGoodMotion.creature.vibration.Vibrate(6, 0, 6, 0.6f, VibrationPriority.MEDIUM);
                    }
                }
                else
                {
                    stayFrame += 1;

                    if (stayFrame % stayVibrateFrame == 0)
                    {
                        curGoodMotion.creature.vibration.Vibrate(10, stayVibrateRatio, 0, 0, VibrationPriority.MEDIUM);
                    }
                }



            }
            else
            {
                // Release is handled once, while curGoodMotion is still cached: the unsnap event
                // fires and a vibration scaled by percent plays.
                if (inSpring && curGoodMotion)
                {
                    onUnSnapEvent.Invoke(1);
                    curGoodMotion.creature.vibration.Vibrate((int)(80 * percent), percent * 0.5f, (int)(80 * percent), percent * 0.5f, VibrationPriority.MEDIUM);
                    curGoodMotion = null;
                }
                inSpring = false;
                autoDegree = percent > 0 ? springDegreeStep : 0;
            }


            var delta = stickDegree - autoDegree;


            // A turn past either limit snaps the rig instead: to baseRot at 0, and at 1 to baseRot
            // turned by springAngle % 360 about up, which is baseRot itself for 720.
            if ((percent <= 0 && delta < 0))
            {
                millRig.rotation = baseRot;
            }
            else if (percent >= 1 && delta > 0)
            {
                millRig.rotation = baseRot * Quaternion.AngleAxis(springAngle % 360, up);
            }
            else
            {
                millRig.rotation = Quaternion.Slerp(millRig.rotation, millRig.rotation * Quaternion.AngleAxis(delta, Vector3.up), 0.75f);
            }

        }

    }
}
