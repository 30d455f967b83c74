/*
 * Turns a set of linked mill handles from a creature's stick input, on the authoritative instance
 * only. Each tick it tracks which handles hold a limb whose stick is moving. It picks the most
 * recently grabbed of those and decides a turn direction from how the stick sweeps around that
 * handle's forward. The turn is applied to every handle's Rigidbody alike. With no driven handle,
 * the rigs ease back toward the last pointAngle and the drag state is cleared.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class ChainedMill : EntityLogicComponent
    {
        public List<CreatureAttachMaterial> attachMats = new List<CreatureAttachMaterial>();
        public float pullDegreeStep = 5;


        private List<int> attachStates = new List<int>();
        private List<Rigidbody> millRigs = new List<Rigidbody>();
        private List<Vector3> forwards = new List<Vector3>();
        private List<Vector3> ups = new List<Vector3>();
        [System.NonSerialized]
        public float pointAngle;
        /// <summary>
        /// Vector3.zero means no drag has started; the first driven tick only records the stick
        /// direction here.
        /// </summary>
        private Vector3 pullDirection = Vector3.zero;
        private float pulledSign;
        private float lastSign;
        private float posMaxAngle;
        private List<int> activePlayer = new List<int>();

        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_Mill; }
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            if (attachMats.Count > 1)
            {
                for (int q = 0; q < attachMats.Count; q++)
                {
                    var mat = attachMats[q].GetComponentInChildren<Rigidbody>();
                    millRigs.Add(mat); 
                    forwards.Add(mat.transform.forward);
                    ups.Add(mat.transform.up);
                    attachStates.Add(0);
                }
            }
        }

        public override void Tick(int tickID)
        {
            if (!Game.hasAuthority)
            {
                return;
            }

            base.Tick(tickID);


            for (int i = 0; i < attachMats.Count; i++)
            {
                

                CreatureLimbInput input = null;
                if (attachMats[i].limbList.Count>0)
                {
                    input = attachMats[i].limbList[0].input;

                    if (attachStates[i]==0)
                    {
                        attachStates[i] = 1;
                        activePlayer.Add(i);
                    }
                }

                if (attachStates[i] == 1)
                {
                    // A tracked handle stays active while its limbCount is nonzero and either no
                    // limb is listed or the stick is pushed. An idle stick drops it here, and the
                    // block above re-adds it on the next tick.
                    if (input == null || input.info.stickMag != 0)
                    {
                        if (attachMats[i].limbCount != 0)
                        {
                            continue;
                        }
                    }

                    attachStates[i] = 0;
                    activePlayer.Remove(i);
                }
            }

            if (activePlayer.Count > 0)
            {
                int index = activePlayer.Count;
                int handleIndex = 0;
                // Walks from the newest entry back and stops at the first handle whose first limb
                // is pushing the stick; if none is, handleIndex is left at the oldest entry.
                while (index > 0)
                {
                    index--;
                    handleIndex = activePlayer[index];
                    if (attachMats[handleIndex].limbList.Count > 0)
                    {
                        if (attachMats[handleIndex].limbList[0].input.info.stickMag != 0)
                        {
                            break;
                        }
                    }
                }

                if (index < 0)
                {
                    return;
                }

                if (attachMats[handleIndex].limbList.Count ==0)
                {
                    return;
                }

                var forward = forwards[handleIndex];
                var up = ups[handleIndex];


                // Signed yaw from the rest forward: Vector3.Angle gives 0 to 180, and the side of
                // the rest up that the cross product lies on gives the sign.
                float deltaAngle = Vector3.Angle(forward, millRigs[handleIndex].transform.forward) * Mathf.Sign(Vector3.Dot(Vector3.Cross(forward, millRigs[handleIndex].transform.forward), up));

                float angle = 0;
                // Only exactly ±180 reaches these branches: 180 gives 180 - 360 = -180, and -180
                // gives -180 + 360 = 180.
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


                var stickCamDir = attachMats[handleIndex].limbList[0].creature.motion.limbs[attachMats[handleIndex].limbList[0].limbIndex].inputStickCamDirection;

                if (pullDirection == Vector3.zero)
                {
                    pullDirection = stickCamDir;
                    return;
                }



                var deltaAngelPul = 0f;
                var deltaAngelStick = 0f;
                // Stick moves under 1° are ignored. deltaAngelPul is the sweep direction around
                // the rest up; when it flips, posMaxAngle restarts at the current stick-to-handle
                // gap. While the gap shrinks, posMaxAngle follows it down. Once the gap grows past
                // that minimum, the stick is leading the handle and pulledSign takes the sweep
                // direction.
                if (Vector3.Angle(stickCamDir, pullDirection) > 1f)
                {
                    deltaAngelPul = -Mathf.Sign(Vector3.Dot(Vector3.Cross(stickCamDir, pullDirection), up));


                    deltaAngelStick = Vector3.Angle(stickCamDir, millRigs[handleIndex].transform.forward);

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



                if (Vector3.Angle(stickCamDir, millRigs[handleIndex].transform.forward) <= 1f)
                {
                    pulledSign = 0;
                }






                // Turn size scales with the gap and is full at 45°: a 30° gap and pullDegreeStep 5
                // give 5 × 0.667 ≈ 3.3°.
                var tAngleScale = Mathf.Clamp01(Vector3.Angle(millRigs[handleIndex].transform.forward, stickCamDir) / 45);

                targetAngle = pulledSign * pullDegreeStep * tAngleScale;





                for (int q = 0; q < millRigs.Count; q++)
                {

                    // Each rig turns about its own local up, and the 0.75 Slerp applies about
                    // three quarters of the target, e.g. 2.5° of 3.3°.
                    millRigs[q].rotation = Quaternion.Slerp(millRigs[q].rotation, millRigs[q].rotation * Quaternion.AngleAxis(targetAngle, Vector3.up), 0.75f);
                }
            }
            else
            {
                for (int q = 0; q < millRigs.Count; q++)
                {
                    if (!millRigs[q].isKinematic)
                    {
                        millRigs[q].angularVelocity = Vector3.zero;
                        millRigs[q].velocity = Vector3.zero;
                    }


                    // Eases 10% per tick toward a world yaw of the last pointAngle plus the
                    // parent's local Y angle.
                    millRigs[q].rotation = Quaternion.Lerp(millRigs[q].rotation, Quaternion.AngleAxis(pointAngle + millRigs[q].transform.parent.localEulerAngles.y, Vector3.up), 0.1f);
                }

                pullDirection = Vector3.zero;
                pulledSign = 0;

            }
        }

    }
}
