/*
 * Spawns a ring of coins that fly out from the object toward a target creature and keeps spawn
 * progress in step across the network. A sprinkle starts on the authoritative side, aimed at a
 * given creature index or at the horizontally nearest player, and can wait for a delay first. A
 * timer then spawns the coins one at a time. Progress is packed into one integer state: RecvState
 * spawns the coins a receiver is behind on, while ApplyState only overwrites the counters.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace Biped
{
    [StatusComponent(EntityComponentType.ECT_CoinSprinkle, StatusType.SimpleInt)]
    public class CoinSprinkle : EntityLogicComponent, INetComponent
    {
        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_CoinSprinkle; }
        }

        public override void Tick(int tickID)
        {
        }

        /// <summary>
        /// Catches up by spawning coins until the local spawn count reaches the received one.
        /// Nothing is spawned if the local count is already equal or higher.
        /// </summary>
        public override void RecvState(INetState state, int remoteTickID)
        {
            SimpleIntState outLoadSt = state as SimpleIntState;
            // The upper 16 bits hold the target creature index and the lower 16 bits the spawn
            // count, mirroring CaptureState. Target 3 with 5 coins is (3 << 16) | 5 = 196613. Both
            // values must fit in 16 bits or they overlap.
            spinkToIdx = (uint)outLoadSt.simpleValue >> 16;
            int count = outLoadSt.simpleValue & 65535;
            while (spinkCount < count)
            {
                _DoSprinkle();
            }
        }

        public void ApplyState(INetState state, int tickID)
        {
            SimpleIntState outLoadSt = state as SimpleIntState;
            spinkToIdx = (uint)outLoadSt.simpleValue >> 16;
            int count = outLoadSt.simpleValue & 65535;
            spinkCount = count;
        }

        public INetState CaptureState(SnapShot frameSnap)
        {
            SimpleIntState simpleState = frameSnap.AllocStatus(StatusType.SimpleInt) as SimpleIntState;
            simpleState.simpleValue = ((int)spinkToIdx << 16) | spinkCount;
            return simpleState;
        }

        /// <summary>
        /// Cancels any pending delay or spawn timer so no coin appears after the reset, and allows
        /// sprinkling again.
        /// </summary>
        public void Reset()
        {
            activateTag = true;
            sprinkleTag = false;
            sprinkleFrame = 0;
            if (delayTimerID > 0)
                SimpleSingleton<Timer>.Instance.CancelTimer(delayTimerID);
            if (spinleTimerID > 0)
                SimpleSingleton<Timer>.Instance.CancelTimer(spinleTimerID);
            spinleTimerID = -1;
            delayTimerID = -1;
            spinkCount = 0;
        }

        public void Activate()
        {
            activateTag = true;
        }

        void DelayCallBack()
        {
            delayTimerID = -1;
            BeginDoSprinkle();
        }

        void BeginDoSprinkle()
        {
            spinkCount = 0;
            // At 8 or more coins, one cluster sound plays here. Below 8, each coin plays its own
            // sound in _DoSprinkle, so only one of the two paths sounds.
            if (count >= 8)
            {
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(coinClusterSpawnSampleName, this.gameObject);
            }

            // spawnInterval is multiplied by TimeUtil.ONE_DIVIDED_BY_SIXTY before it reaches the
            // timer, so the default of 4 gives a period of 4 × that constant.
            spinleTimerID = SimpleSingleton<Timer>.Instance.AddTimer(_DoSprinkle, spawnInterval * TimeUtil.ONE_DIVIDED_BY_SIXTY, count - 1);
        }

        public void DoSprinkle()
        {
            if (gameAuthority)
                _DoSprinkle();
        }

        void _DoSprinkle()
        {
            // The count rises before the angle is computed, so coin k of count sits at k × 360 /
            // count degrees. With 12 coins, the first goes out at 30 degrees and the twelfth at
            // 360. Only prefabs carrying AutoTrackCoin are instantiated, but the count rises
            // either way.
            spinkCount++;

            Rigidbody rig = null;
            if (prefab.GetComponent<AutoTrackCoin>() != null)
            {
                var go = GameObject.Instantiate(prefab, 
                    transform.position + offset,
                    Quaternion.identity);
                AutoTrackCoin autoTrackCoin = go.GetComponent<AutoTrackCoin>();
                autoTrackCoin.TrackIdx = spinkToIdx;
                rig = autoTrackCoin.Rig;
            }
            if (rig)
            {
                float angle = spinkCount * Mathf.Deg2Rad * 360 / count;
                // As the angle grows, the direction turns from transform.forward toward the
                // negative of transform.right; at 90 degrees it equals -right.
                Vector3 dir = Mathf.Cos(angle) * transform.forward - Mathf.Sin(angle) * transform.right;
                // The random vertical term is a unit-sphere sample projected onto up and
                // normalized. It therefore adds randomVerticalSpeed straight up or straight down.
                rig.velocity = dir * horizontalSpeed + transform.up * verticleSpeed
                                           + Vector3.ProjectOnPlane(UnityEngine.Random.onUnitSphere, transform.up).normalized * randomHorizontalSpeed
                                           + Vector3.Project(UnityEngine.Random.onUnitSphere, transform.up).normalized * randomVerticalSpeed;
            }
            if (count < 8)
            {
                MonoSingleton<SoundManager>.Instance.PlaySoundEffect(coinSpawnSampleName, this.gameObject);
            }
        }

        public void Sprinkle(int creatureIdx)
        {
            if (activateTag && gameAuthority)
            {
                spinkToIdx = (uint)creatureIdx;
                sprinkleTag = true;
                OnSprinkle();
            }
        }

        public void OnSprinkle()
        {
            if (delaySprinkleFrame > 0)
            {
                delayTimerID = SimpleSingleton<Timer>.Instance.AddTimer(DelayCallBack, delaySprinkleFrame * TimeUtil.ONE_DIVIDED_BY_SIXTY, 0);
            }
            else
            {
                BeginDoSprinkle();
            }
            // For two or more coins, a Happy chat message with 2f is queued for the target
            // creature, if that creature is found.
            if (count >= 2)
            {
                var chatSys = ECS.Current.GetEntitySystem(EntitySystemType.EST_ChatSystem) as ChatSystem;
                var creature = ECS.Current.GetEntityComponent(new EntityID(spinkToIdx), EntityComponentType.ECT_Creature) as Creature;
                if (creature)
                {
                    chatSys.QueueMessage(MessageChatType.Happy, creature, 2f);
                }
            }
        }

        /// <summary>
        /// Targets the player whose core is horizontally nearest, measuring distance in the plane
        /// perpendicular to gravity. If there is no player, spinkToIdx keeps its previous value.
        /// Unlike the overload that takes an index, this one clears activateTag, so it fires once
        /// until Reset or Activate.
        /// </summary>
        public void Sprinkle()
        {
            if (activateTag && gameAuthority)
            {
                float minDistance = -1;
                var itor = ECS.Current.GetComponentIterator(EntityComponentType.ECT_Creature);
                while (itor.MoveNext())
                {
                    Creature creature = itor.Current as Creature;
                    if (creature.IsPlayer)
                    {
                        float sqrDistance = Vector3.ProjectOnPlane(transform.position - creature.core.corePart.position, Physics.gravity).magnitude;
                        if (minDistance < 0 || sqrDistance < minDistance)
                        {
                            minDistance = sqrDistance;
                            spinkToIdx = creature.creatureIdx;
                        }
                    }
                }
                sprinkleTag = true;
                OnSprinkle();
                activateTag = false;
            }
        }

        [Header("Reference")]
        public GameObject prefab;

        [Header("Spawn")]
        public int count = 12;
        public int spawnInterval = 4;
        public Vector3 offset = Vector3.zero;
        public int delaySprinkleFrame = 0;


        [Header("Speed")]
        public float horizontalSpeed = 4f;
        public float verticleSpeed = 4f;
        public float randomHorizontalSpeed = 0f;
        public float randomVerticalSpeed = 0f;

        [Header("Sound")]
        [NonSerialized]
        public string coinSpawnSampleName = "Play_HUD_item_gold_jumpout";
        [NonSerialized]
        public string coinClusterSpawnSampleName = "Play_HUD_item_coinchest_open";

        [NonSerialized]
        public bool activateTag = true;
        [NonSerialized]
        public bool sprinkleTag = false;
        [NonSerialized]
        public int sprinkleFrame = 0;
        [NonSerialized]
        public ItemType itemType_;
        public uint spinkToIdx = 0;
        int delayTimerID = -1;
        int spinleTimerID = -1;
        int spinkCount = 0;
    }
}
