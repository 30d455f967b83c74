/*
 * Turns recent hits on a creature into controller vibration and syncs it from server to clients.
 * With game authority, each tick trims old hit records, vibrates once for each hit not yet
 * vibrated and raises syncVibrationTick. That tick is the only state sent over the net. A client
 * vibrates once whenever the received value moves past the last value it played.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    [SwitchSynchronizeClass]
    [StatusComponent(EntityComponentType.ECT_CreatureHitReceiver, StatusType.SimpleInt)]
    public class CreatureHitReceiver : EntityLogicComponent, INetComponent
    {
        public MessageChatType mood = MessageChatType.None;
        [NonSerialized]
        public float blowRatioThreshold = 0.6f;
        [NonSerialized]
        public int vibrationFrame = 12;
        [NonSerialized]
        public float vibrationIntensity = 1.0f;

        [NonSerialized]
        public List<CreatureHitInfo> infoList = new List<CreatureHitInfo>();
        [NonSerialized]
        public List<CreatureHitInfo> prevHit = new List<CreatureHitInfo>();
        [NonSerialized]
        public Skeleton skeleton;
        [NonSerialized]
        public List<Rigidbody> rigList;
        [NonSerialized]
        public Creature creature;
        [NonSerialized]
        public int vibrationTick;
        [NonSerialized]
        public int prevSyncVibrationTick;
        [NonSerialized]
        public int syncVibrationTick;

        public override EntityComponentType ComponentType => EntityComponentType.ECT_CreatureHitReceiver;
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            // The creature is searched for in parents and the skeleton and rigidbodies in
            // children. rigList is read by CreatureHitReceiverEffect for sound placement.
            creature = GetComponentInParent<Creature>();
            skeleton = GetComponentInChildren<Skeleton>();
            rigList = new List<Rigidbody>(GetComponentsInChildren<Rigidbody>());
        }
        /// <summary>
        /// gameAuthority picks the path: the authority owns hit bookkeeping, and other peers only
        /// replay vibration.
        /// </summary>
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

        private void ServerTick()
        {
            ClearFixedUpdate();
            VibrateFixedUpdate();
            SyncFixedUpdate();
        }
        private void ClientTick()
        {
            ClientVibrationFixedUpdate();
        }

        // trim info
        private void ClearFixedUpdate()
        {
            // Hit records are kept for 10 ticks and vibration records for 20. The longer window
            // means a hit still in infoList is still found in prevHit. At tick 100 a hit from tick
            // 89 is dropped (89 < 90), while a prevHit entry from tick 85 is kept (85 >= 80).
            for (int i = infoList.Count - 1; i >= 0; i--)
            {
                if (infoList[i].tick < TimeCounter.TickID - 10)
                {
                    infoList.RemoveAt(i);
                }
            }
            for (int i = prevHit.Count - 1; i >= 0; i--)
            {
                if (prevHit[i].tick < TimeCounter.TickID - 20)
                {
                    prevHit.RemoveAt(i);
                }
            }
        }
        // handle vibration
        private void VibrateFixedUpdate()
        {
            // Only player creatures vibrate; nothing is recorded for others.
            if (!creature || !creature.IsPlayer)
            {
                return;
            }

            // new vibration
            if (prevHit.Count == 0)
            {
                // When nothing has vibrated recently, every current hit is new and vibrates.
                for (int i = 0; i < infoList.Count; i++)
                {
                    creature.vibration.Vibrate(vibrationFrame, vibrationIntensity * infoList[i].ratio, VibrationPriority.MEDIUM);
                    prevHit.Add(infoList[i]);
                    vibrationTick = TimeCounter.TickID;
                }
                return;
            }

            // A hit vibrates once: its strength is vibrationIntensity times its ratio, and it is
            // then added to prevHit so later ticks skip it.
            for (int i = 0; i < infoList.Count; i++)
            {
                if (prevHit.Contains(infoList[i]))
                {
                    continue;
                }

                creature.vibration.Vibrate(vibrationFrame, vibrationIntensity * infoList[i].ratio, VibrationPriority.MEDIUM);
                prevHit.Add(infoList[i]);
                vibrationTick = TimeCounter.TickID;
            }
        }
        // sync vibration time
        private void SyncFixedUpdate()
        {
            // syncVibrationTick only rises. On the server, prevSyncVibrationTick keeps the value
            // it replaced.
            if (vibrationTick > syncVibrationTick)
            {
                prevSyncVibrationTick = syncVibrationTick;
                syncVibrationTick = vibrationTick;
            }
        }
        // client vibration
        private void ClientVibrationFixedUpdate()
        {
            // On a client, prevSyncVibrationTick instead marks the last synced tick that was
            // played, so each new value vibrates exactly once.
            if (prevSyncVibrationTick < syncVibrationTick)
            {
                prevSyncVibrationTick = syncVibrationTick;

                // The client vibrates at full vibrationIntensity, because the hit ratio is not
                // part of the synced state.
                creature.vibration.Vibrate(vibrationFrame, vibrationIntensity, VibrationPriority.MEDIUM);
            }
        }

        /// <summary>
        /// Sends only syncVibrationTick, packed as a SimpleIntState.
        /// </summary>
        public INetState CaptureState(SnapShot shot)
        {
            SimpleIntState value = shot.AllocStatus(StatusType.SimpleInt) as SimpleIntState;
            value.simpleValue = syncVibrationTick;
            return value;
        }

        /// <summary>
        /// Overwrites the local value with the received one. ClientTick then compares it with
        /// prevSyncVibrationTick to decide whether to vibrate.
        /// </summary>
        public override void RecvState(INetState targetNetState, int targetRemoteTick)
        {
            SimpleIntState sinfo = targetNetState as SimpleIntState;
            if (sinfo.simpleValue != syncVibrationTick)
            {
                syncVibrationTick = sinfo.simpleValue;
            }
        }

        /// <summary>
        /// Applies a state in the same way as RecvState.
        /// </summary>
        public void ApplyState(INetState targetNetState, int targetRemoteTick)
        {
            SimpleIntState sinfo = targetNetState as SimpleIntState;
            if (sinfo.simpleValue != syncVibrationTick)
            {
                syncVibrationTick = sinfo.simpleValue;
            }
        }
    }
}
