/*
 * Collects every ConveyorBelt under this entity and ticks them together under one direction, speed
 * and move flag. On the authoritative side, BeltTick turns movement on once the trigger collector
 * reports any contact. CaptureState packs the direction and move flag into a two-int network
 * state, which receivers apply through RecvState. Speed is set locally and is not part of that
 * state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    [StatusComponent(EntityComponentType.ECT_ConveyorBelt, StatusType.SimpleInt2)]

    public class ConveyorBeltGroup : EntityLogicComponent, INetComponent
    {
        public TriggerCollector triggerCollector = null;

        [System.NonSerialized]
        public List<ConveyorBelt> beltList;

        [System.NonSerialized]
        public int direction = 1;

        [System.NonSerialized]
        public bool bodyMoveTag = false;

        [System.NonSerialized]
        public float speed = 0.0f;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            // Belts are collected and initialised only once, even if Init runs again. Group
            // direction and speed are copied from the first belt, so at least one ConveyorBelt
            // must exist under this transform.
            if (beltList == null)
            {
                beltList = new List<ConveyorBelt>(transform.GetComponentsInChildren<ConveyorBelt>());

                for (int i = 0; i < beltList.Count; ++i)
                {
                    beltList[i].Init();
                }

                direction = beltList[0].startDirection;
                speed = beltList[0].speed;
            }
        }

        public override void Tick(int tickID)
        {
            // Only the authority reads triggers, but every peer steps all belts, so receivers move
            // them once ApplyState sets their flag.
            if (gameAuthority)
                BeltTick();

            for (int i = 0; i < beltList.Count; ++i)
            {
                beltList[i].Tick(tickID);
            }
        }

        public override EntityComponentType ComponentType => EntityComponentType.ECT_ConveyorBelt;

        public override void RecvState(INetState state, int remoteTickID)
        {
            ApplyState(state, remoteTickID);
        }

        public void ApplyState(INetState state, int tickID)
        {
            SimpleIntState2 ss = state as SimpleIntState2;

            if (direction != ss.simpleValue1)
                SetDirection(ss.simpleValue1);

            // Any value above 0 means moving. A received 0 never clears the flag, so state can
            // only switch movement on.
            bool hitTag = ss.simpleValue2 > 0;

            if (hitTag != bodyMoveTag && hitTag == true)
            {
                bodyMoveTag = hitTag;

                for (int i = 0; i < beltList.Count; ++i)
                {
                    beltList[i].bodyMoveTag = hitTag;
                }
            }
        }

        public INetState CaptureState(SnapShot frameSnap)
        {
            SimpleIntState2 ss = frameSnap.AllocStatus(StatusType.SimpleInt2) as SimpleIntState2;

            ss.simpleValue1 = direction;
            // Encodes the flag as 1 or 0 for ApplyState's > 0 test.
            ss.simpleValue2 = bodyMoveTag ? 1 : 0;

            return ss;
        }

        void BeltTick()
        {
            if (triggerCollector.currentTriggerInfoList.Count > 0)
            {
                if (!bodyMoveTag)
                {
                    bodyMoveTag = true;

                    for (int i = 0; i < beltList.Count; ++i)
                    {
                        beltList[i].bodyMoveTag = true;
                    }
                }
            }
            else
            {
                // Only the group flag is cleared and the belts keep theirs; the next contact sets
                // the group flag again and pushes true to the belts.
                if (bodyMoveTag)
                    bodyMoveTag = false;
            }
        }

        public void SetSpeed(float targetSpeed)
        {
            speed = targetSpeed;

            for (int i = 0; i < beltList.Count; ++i)
            {
                beltList[i].SetSpeed(targetSpeed);
            }
        }

        public void SetDirection(int beltDirection)
        {
            direction = beltDirection;

            for (int i = 0; i < beltList.Count; i++)
            {
                beltList[i].SetDirection(beltDirection);
            }
        }

        public void ReverseDirection()
        {
            // Each belt negates its own direction instead of copying the group's, so a belt that
            // already differs from the group keeps differing.
            direction = -direction;

            for (int i = 0; i < beltList.Count; i++)
            {
                beltList[i].ReverseDirection();
            }
        }
    }
}
