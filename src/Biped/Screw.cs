using System;
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// A screw turned by a creature that holds its attach material. Each tick the turn of screwRig
    /// about its local up axis is added to syncSpinAccumulatedAngle, kept between minDegree and
    /// maxDegree; syncSpinIndex counts the ticks it was turned, even against a limit. With recover
    /// a released screw unwinds toward minDegree at recoverSpeed degrees a second.
    /// </summary>
    public class Screw : EntityLogicComponent
    {
        public Rigidbody screwRig;
        public CreatureAttachMaterial attachMaterial;
        public float minDegree = 0f;
        public float maxDegree = 720f;
        public bool recover;
        public float recoverSpeed = 90f;

        [NonSerialized] public float syncSpinAccumulatedAngle;
        [NonSerialized] public int syncSpinIndex;
        [NonSerialized] public int syncSpinFrame;

        float lastAngle;
        float lastTurn;

        public override EntityComponentType ComponentType { get { return EntityComponentType.ECT_Screw; } }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            syncSpinAccumulatedAngle = minDegree;
            lastAngle = screwRig.transform.localEulerAngles.y;
        }

        public override void Tick(int tickID)
        {
            float angle = screwRig.transform.localEulerAngles.y;
            float turn = angle - lastAngle;
            lastAngle = angle;
            // The shorter way round, e.g. from 350 to 10 is a turn of 20.
            if (turn > 180f)
            {
                turn -= 360f;
            }
            else if (turn < -180f)
            {
                turn += 360f;
            }
            if (IsInteractive())
            {
                if (turn != 0f)
                {
                    lastTurn = turn;
                    syncSpinIndex++;
                    syncSpinFrame = tickID;
                }
                syncSpinAccumulatedAngle = Mathf.Clamp(syncSpinAccumulatedAngle + turn, minDegree, maxDegree);
            }
            else if (recover && syncSpinAccumulatedAngle > minDegree)
            {
                lastTurn = -1f;
                syncSpinAccumulatedAngle = Mathf.Max(minDegree, syncSpinAccumulatedAngle - recoverSpeed * Time.fixedDeltaTime);
            }
        }

        public bool IsInteractive()
        {
            return attachMaterial && attachMaterial.limbList.Count > 0;
        }

        public Creature GetInteractiveCreature()
        {
            return IsInteractive() ? attachMaterial.limbList[0].creature : null;
        }

        public bool IsClockwise()
        {
            return lastTurn >= 0f;
        }

        public float GetPercent()
        {
            return maxDegree > minDegree ? (syncSpinAccumulatedAngle - minDegree) / (maxDegree - minDegree) : 0f;
        }
    }
}
