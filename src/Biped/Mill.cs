/*
 * Turns one mill handle from the stick of the creature gripping it, on the authoritative instance
 * only. Init captures the handle's rest forward and up. Each driven tick measures the handle's
 * signed yaw against them into pointAngle, detects when the stick sweeps ahead of the handle, and
 * rotates the Rigidbody toward it. On release it either eases back to pointAngle or, with
 * lockRotOnRelease off, is left to physics.
 */
using UnityEngine;

namespace Biped
{
    public class Mill : EntityLogicComponent
    {
        public CreatureAttachMaterial attachMat;
        public Rigidbody millRig;
        public float pullDegreeStep = 5;
        /// <summary>
        /// When false, release leaves the rig and the drag state untouched.
        /// </summary>
        public bool lockRotOnRelease = true;



        [System.NonSerialized]
        public float pointAngle;
        private Vector3 forward;
        private Vector3 up;
        private Vector3 pullDirection = Vector3.zero;

        private float pulledSign;
        private float lastSign;
        private float posMaxAngle;


        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            forward = millRig.transform.forward;
            up = millRig.transform.up;
        }

        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_Mill; }
        }

        public override void Tick(int tickID)
        {
            if (!Game.hasAuthority)
            {
                return;
            }

            base.Tick(tickID);

            if (attachMat.limbList.Count > 0)
            {
                // A grip with an idle stick returns here, keeping pullDirection and pulledSign for
                // when the stick moves again.
                if (attachMat.limbList[0].input.info.stickMag == 0)
                {
                    return;
                }


                // Signed yaw from the rest forward in [-180, 180]; only exactly ±180 is flipped to
                // the other end below.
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

                pointAngle = angle;

                float targetAngle = 0;


                var stickCamDir = attachMat.limbList[0].creature.motion.limbs[attachMat.limbList[0].limbIndex].inputStickCamDirection;

                // Starts a drag by storing the stick direction; comparison begins on the next
                // tick.
                if (pullDirection == Vector3.zero)
                {
                    pullDirection = stickCamDir;
                    return;
                }



                var deltaAngelPul = 0f;
                var deltaAngelStick = 0f;
                // pulledSign is set only after the stick-to-handle gap grows beyond its smallest
                // value since the sweep direction last flipped, that is, once the stick leads the
                // handle.
                if (Vector3.Angle(stickCamDir, pullDirection) > 1f)
                {
                    deltaAngelPul = -Mathf.Sign(Vector3.Dot(Vector3.Cross(stickCamDir, pullDirection), up));


                    deltaAngelStick = Vector3.Angle(stickCamDir, millRig.transform.forward);

                    if (lastSign != deltaAngelPul)
                    {
                        posMaxAngle = deltaAngelStick;
                        lastSign = deltaAngelPul;
                    }

                    if (deltaAngelStick <= posMaxAngle)
                    {
                        posMaxAngle = deltaAngelStick;
                    }
                    else
                    {
                        pulledSign = deltaAngelPul;
                    }

                    pullDirection = stickCamDir;
                }



                if (Vector3.Angle(stickCamDir, millRig.transform.forward) <= 1f)
                {
                    pulledSign = 0;
                }






                // Full speed at a 45° gap: a 90° gap clamps to 1, and a 5° step Slerped by 0.75
                // turns about 3.75° this tick.
                var tAngleScale = Mathf.Clamp01(Vector3.Angle(millRig.transform.forward, stickCamDir) / 45);

                targetAngle = pulledSign * pullDegreeStep * tAngleScale;


                millRig.rotation = Quaternion.Slerp(millRig.rotation, millRig.rotation * Quaternion.AngleAxis(targetAngle, Vector3.up), 0.75f);
            }
            else
            {
                if (lockRotOnRelease)
                {
                    if (!millRig.isKinematic)
                    {
                        millRig.angularVelocity = Vector3.zero;
                        millRig.velocity = Vector3.zero;
                    }

                    pullDirection = Vector3.zero;
                    pulledSign = 0;

                    // Eases 10% per tick toward the last pointAngle, offset by the parent's local
                    // Y angle.
                    millRig.rotation = Quaternion.Lerp(millRig.rotation, Quaternion.AngleAxis(pointAngle + millRig.transform.parent.localEulerAngles.y, Vector3.up), 0.1f);
                }
            }
        }

    }
}
