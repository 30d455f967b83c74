/*
 * Runs a color platform as a networked state machine that wakes, stays solid while the feet on it
 * match its color tag, warns, vanishes and later reappears. On the authority, Tick runs
 * StateFixedUpdate first, so transitions read counters from the previous tick. LimbFixedUpdate
 * then tracks which limbs stand wrongly, ColliderFixedUpdate toggles the solid colliders,
 * OverlapFixedUpdate checks whether a creature blocks reappearing, and TimeFixedUpdate advances
 * the per-state tick counters. Other peers skip the state and limb logic, follow the state and tag
 * index received through RecvState or ApplyState, and still run the collider, overlap and timer
 * steps. The color tag is the rig's Unity tag, exchanged as an index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// Registers with a SimpleInt2 status, the same type that CaptureState allocates and RecvState
    /// casts to.
    /// </summary>
    [StatusComponent(EntityComponentType.ECT_ColorVanishObject,Biped.StatusType.SimpleInt2)]
    public class ColorVanishObject : EntityLogicComponent,INetComponent
    {

        //-- property
        public override EntityComponentType ComponentType 
        {
            get
            {
                return EntityComponentType.ECT_ColorVanishObject;
            }
        }

        /// <summary>
        /// Backed by stateHistoryProperty, so every read and write of state, including those in the
        /// tick steps, goes through that property.
        /// </summary>
        public ColorVanishObjectState state 
        {
            get
            {
                return stateHistoryProperty.Value;
            }
            set
            {
                stateHistoryProperty.Value = value;
            }
        }

        /// <summary>
        /// On the authority the rig's Unity tag is the source of truth, converted by
        /// Creature.GetTagIndex, while other peers use the replicated tagIndex field. Setting the
        /// value on the authority retags the rig and every solid collider.
        /// </summary>
        public int CurTagIndex 
        {
            get
            {
                if(gameAuthority)
                {
                    return GetPlayerTagIndex();
                }
                else
                {
                    return tagIndex;
                }
            }
            set
            {
                if(gameAuthority)
                {
                    SetPlayerTagByIndex(value);
                }
                else
                {
                    tagIndex = value;
                }
            }
        }
        
        //-- basic
        [Header("Basic")]
        public bool startWakeUpAutoTag = true;
        /// <summary>
        /// Durations in ticks, compared with the counters kept by TimeFixedUpdate and
        /// LimbFixedUpdate. For example, ASLEEP lasts sleepFrame (120) ticks before APPEAR, and
        /// APPEAR lasts appearFrame (15) ticks before AWAKE.
        /// </summary>
        [NonSerialized] public int sleepFrame = 120;
        [NonSerialized] public int appearFrame = 15;
        [NonSerialized] public int awakeErrorThresholdFrame = 8;
        [NonSerialized] public int awakeErrorReleaseFrame = 16;
        [NonSerialized] public int awakeValidThresholdFrame = 8;
        [NonSerialized] public int awakeValidReleaseFrame = 12;
        [NonSerialized] public int preVanishFrame = 10;
        [NonSerialized] public int vanishFrame = 15;

        //-- sense
        [Header("Sense")]
        [NonSerialized] public float projectSenseExtend = -0.08f;

        //-- common variable
        [NonSerialized] public Rigidbody rig = null;
        [NonSerialized] public CollisionCollector collisionCollector = null;
        [NonSerialized] public CreatureLimbChecker limbChecker = null;
        [NonSerialized] public List<Collider> colliderList = null;
        [NonSerialized] public List<BoxCollider> wakeUpSenseBoxTriggerList = null;
        [NonSerialized] public List<BoxCollider> projectSenseBoxTriggerList = null;
        [NonSerialized] public LayerMask wakeUpCollideMask;

        //-- temp variable
        [NonSerialized] public int[] stateActiveFrames = new int[6];
        /// <summary>
        /// With stateActiveFrames, holds one slot per state cast to int. The active counter counts
        /// consecutive ticks in the current state and is 0 for every other state, while the
        /// inactive counter counts ticks since each state was last current.
        /// </summary>
        [NonSerialized] public int[] stateInactiveFrames = new int[6];
        /// <summary>
        /// Parallel lists: index i of each ActiveFrame and InactiveFrame list belongs to the limb
        /// at index i of the matching Limb list, so every Add and RemoveAt must touch all three.
        /// The Enter lists hold one tick's classification and are emptied at the end of
        /// LimbFixedUpdate.
        /// </summary>
        [NonSerialized] public List<int> awakeErrorLimbActiveFrameList = new List<int>();
        [NonSerialized] public List<int> awakeErrorLimbInactiveFrameList = new List<int>();
        [NonSerialized] public List<CreatureLimb> awakeErrorLimbList = new List<CreatureLimb>();
        [NonSerialized] public List<CreatureLimb> awakeErrorLimbEnterList = new List<CreatureLimb>();        
        [NonSerialized] public List<int> awakeValidLimbActiveFrameList = new List<int>();
        [NonSerialized] public List<int> awakeValidLimbInactiveFrameList = new List<int>();
        [NonSerialized] public List<CreatureLimb> awakeValidLimbList = new List<CreatureLimb>();
        [NonSerialized] public List<CreatureLimb> awakeValidLimbEnterList = new List<CreatureLimb>();

        //-- record
        [NonSerialized] public bool wakeUpAutoTag = true;
        [NonSerialized] public bool wakeUpOverlapTag = false;
        public HistoryProperty<ColorVanishObjectState> stateHistoryProperty = new HistoryProperty<ColorVanishObjectState>(3,ColorVanishObjectState.ASLEEP);
        [NonSerialized] public bool colliderEnabledTag = false;
        /// <summary>
        /// Replicated tag index, read and written only on non-authority peers through CurTagIndex.
        /// </summary>
        [ReadOnly]public int tagIndex = 0;
        [Header("Challenge")]
        public bool challengeWaitTag = false;
        [NonSerialized] public bool challengeStartTag = false;
        /// <summary>
        /// Scratch buffer for Physics.OverlapBoxNonAlloc. Only whether the hit count is above zero
        /// matters, so its size of 16 does not change the result.
        /// </summary>
        [NonSerialized] public Collider[] wakeUpColliders = new Collider[16];

        //-- init logic component
        public override void Init(EntityID id,int tickID)
        {
            base.Init(id,tickID);
            rig = GetComponentInChildren<Rigidbody>();
            colliderList = new List<Collider>();
            // Only non-trigger colliders under the rig are kept, and these are the ones toggled on
            // vanish and retagged with the player color.
            var curColliders = rig.GetComponentsInChildren<Collider>();
            foreach(var curCollider in curColliders)
            {
                if(curCollider.isTrigger)
                {
                    continue;
                }
                colliderList.Add(curCollider);
            }
            limbChecker = GetComponentInChildren<CreatureLimbChecker>();
            collisionCollector = GetComponentInChildren<CollisionCollector>();
            wakeUpSenseBoxTriggerList = new List<BoxCollider>();
            // Both sensor groups are optional. A missing child leaves its list empty, so nothing
            // blocks waking up or nothing takes part in the projection checks.
            var wakeUpSensor = transform.Find("WakeUpSensor");
            if(wakeUpSensor)
            {
                wakeUpSenseBoxTriggerList.AddRange(wakeUpSensor.GetComponentsInChildren<BoxCollider>());
            }
            projectSenseBoxTriggerList = new List<BoxCollider>();
            var projectSensor = transform.Find("ProjectSensor");
            if(projectSensor)
            {
                projectSenseBoxTriggerList.AddRange(projectSensor.GetComponentsInChildren<BoxCollider>());
            }
            wakeUpCollideMask = LayerMask.GetMask("Creature");

            wakeUpAutoTag = startWakeUpAutoTag;
            // Init never starts in ASLEEP. A challenge platform waits in PRECHALLENGE with its
            // solid colliders off until StartChallenge, and any other platform starts AWAKE with
            // its colliders left enabled as found.
            state = challengeWaitTag ? ColorVanishObjectState.PRECHALLENGE : ColorVanishObjectState.AWAKE;
            if(state == ColorVanishObjectState.PRECHALLENGE)
            {
                colliderEnabledTag = false;
                foreach(var curCollider in colliderList)
                {
                    curCollider.enabled = false;
                }
            }
            else
            {
                colliderEnabledTag = true;
            }
        }

        /// <summary>
        /// simpleValue1 carries the state and simpleValue2 the tag index, matching the packing in
        /// CaptureState.
        /// </summary>
        public void ApplyState(INetState nstate, int tickID)
        {
            var curState = nstate as SimpleIntState2;
            state = (ColorVanishObjectState)curState.simpleValue1;
            var serverState = (ColorVanishObjectState)curState.simpleValue1;
            if(serverState != state)
            {
                state = serverState;
            }
            CurTagIndex = curState.simpleValue2;
        }
        /// <summary>
        /// Writes the state only when it differs. The tag index goes through CurTagIndex, so the
        /// authority retags colliders while other peers just store tagIndex.
        /// </summary>
        public override void RecvState(INetState instate, int remoteTick)
        {
            var curState = instate as SimpleIntState2;

            var serverState = (ColorVanishObjectState)curState.simpleValue1;
            if(serverState != state)
            {
                state = serverState;
            }
            CurTagIndex = curState.simpleValue2;
        }

        public INetState CaptureState(SnapShot frameSnap)
        {
            SimpleIntState2 curState = frameSnap.AllocStatus(Biped.StatusType.SimpleInt2) as SimpleIntState2;
            curState.simpleValue1 = (int)state;
            curState.simpleValue2 = CurTagIndex;
            return curState;
        }

        //-- logic update
        public override void Tick(int tickID)
        {
            if(gameAuthority)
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
            // StateFixedUpdate runs before TimeFixedUpdate, so a newly entered state's counter is
            // first incremented at the end of its entry tick and reads 1 on the next tick.
            StateFixedUpdate();
            LimbFixedUpdate();
            ColliderFixedUpdate();
            OverlapFixedUpdate();
            TimeFixedUpdate();
        }
        private void ClientTick()
        {
            // Clients do not decide transitions, but with the replicated state they still keep
            // colliders, the overlap flag and the counters in step locally.
            ColliderFixedUpdate();
            OverlapFixedUpdate();  
            TimeFixedUpdate();          
        }

        private void StateFixedUpdate()
        {
            // At most one transition per tick. The fixed indexes below rely on ASLEEP, APPEAR,
            // PREVANISH and VANISH converting to 0, 1, 3 and 4. Worked timing: if VANISH turns
            // into ASLEEP in tick t, the counter reads 120 in tick t+120 and APPEAR follows,
            // unless the previous tick's overlap check held it asleep, during which the counter
            // keeps growing.
            if(state == ColorVanishObjectState.ASLEEP)
            {
                if(wakeUpAutoTag && !wakeUpOverlapTag)
                {
                    if(stateActiveFrames[0] >= sleepFrame)
                    {
                        state = ColorVanishObjectState.APPEAR;
                        return;
                    }
                }
            }
            else if(state == ColorVanishObjectState.APPEAR)
            {
                if(stateActiveFrames[1] >= appearFrame)
                {
                    state = ColorVanishObjectState.AWAKE;
                    return;
                }
            }
            else if(state == ColorVanishObjectState.AWAKE)
            {
                int awakeErrorLimbMaxFrame = 0; 
                for(int i = 0; i < awakeErrorLimbActiveFrameList.Count; ++i)
                {
                    awakeErrorLimbMaxFrame = Mathf.Max(awakeErrorLimbMaxFrame,awakeErrorLimbActiveFrameList[i]);
                }
                // Any single wrong limb held for awakeErrorThresholdFrame (8) ticks starts the
                // platform's pre-vanish warning.
                if(awakeErrorLimbMaxFrame >= awakeErrorThresholdFrame)
                {
                    state = ColorVanishObjectState.PREVANISH;
                    return;
                }
            }
            else if(state == ColorVanishObjectState.PREVANISH)
            {
                if(stateActiveFrames[3] >= preVanishFrame)
                {
                    state = ColorVanishObjectState.VANISH;
                    return;
                }
            }
            else if(state == ColorVanishObjectState.VANISH)
            {
                if(stateActiveFrames[4] >= vanishFrame)
                {
                    state = ColorVanishObjectState.ASLEEP;
                    return;
                }
            }
            else if(challengeStartTag)
            {
                // Reached for any state not handled above, such as PRECHALLENGE. Once
                // StartChallenge sets challengeStartTag, the platform goes straight to AWAKE.
                state = ColorVanishObjectState.AWAKE;
                return;
            }
        }

        private void LimbFixedUpdate()
        {
            if(state == ColorVanishObjectState.PRECHALLENGE)
            {
                return;
            }
            // A platform tagged with a player color counts a foot of another tag as wrong, unless
            // that foot is inside an enabled projection box carrying the foot's own tag. Otherwise
            // a foot is wrong only inside an enabled projection box of a different tag, tested
            // with the box shrunk by projectSenseExtend.
            bool playerTag = rig.CompareTag("Player/Boy") || rig.CompareTag("Player/Girl");
            if(state == ColorVanishObjectState.AWAKE)
            {
                foreach(var curLimb in limbChecker.limbList)
                {
                    bool limbError = false;
                    if(playerTag && !rig.CompareTag(curLimb.footPart.tagName))
                    {
                        limbError = true;
                        foreach(var curBoxTrigger in projectSenseBoxTriggerList)
                        {
                            if(curBoxTrigger.enabled && curBoxTrigger.CompareTag(curLimb.footPart.tagName))
                            {
                                if (CheckSenseBox(curLimb.footPart.rigidbody.position,0f,curBoxTrigger))
                                {
                                    limbError = false;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (var curBoxTrigger in projectSenseBoxTriggerList)
                        {
                            if(curBoxTrigger.enabled && !curBoxTrigger.CompareTag(curLimb.footPart.tagName))
                            {
                                if(CheckSenseBox(curLimb.footPart.rigidbody.position,projectSenseExtend,curBoxTrigger))
                                {
                                    limbError = true;
                                    break;
                                }
                                
                            }
                        }
                    }

                    if(limbError)
                    {
                        awakeErrorLimbEnterList.Add(curLimb);
                    }
                    else
                    {
                        awakeValidLimbEnterList.Add(curLimb);
                    }
                }
                
                // Backward loops let RemoveAt drop entries without skipping the next index. A
                // tracked limb seen again gains an active tick. An unseen limb gains an inactive
                // tick and is dropped after the release count, and its active count survives
                // shorter gaps.
                for(int i = awakeValidLimbList.Count-1; i >= 0; --i)
                {
                    var curAwakeLimb = awakeValidLimbList[i];
                    if(awakeValidLimbEnterList.Contains(curAwakeLimb))
                    {
                        awakeValidLimbActiveFrameList[i] += 1;
                        awakeValidLimbInactiveFrameList[i] = 0;
                    }
                    else
                    {
                        awakeValidLimbInactiveFrameList[i] += 1;
                        if(awakeValidLimbInactiveFrameList[i] >= awakeValidReleaseFrame)
                        {
                            awakeValidLimbList.RemoveAt(i);
                            awakeValidLimbActiveFrameList.RemoveAt(i);
                            awakeValidLimbInactiveFrameList.RemoveAt(i);
                        }
                    }
                }
                foreach(var curTempLimb in awakeValidLimbEnterList)
                {
                    if(!awakeValidLimbList.Contains(curTempLimb))
                    {
                        awakeValidLimbList.Add(curTempLimb);
                        awakeValidLimbActiveFrameList.Add(0);
                        awakeValidLimbInactiveFrameList.Add(0);
                    }
                }
                awakeValidLimbEnterList.Clear();
                
                // Worked example: a wrong foot first seen in tick 1 is added with 0 and reaches 8
                // in tick 9, and StateFixedUpdate switches to PREVANISH in tick 10. A gap shorter
                // than awakeErrorReleaseFrame (16) ticks does not reset that count.
                for(int i = awakeErrorLimbList.Count-1; i >= 0; --i)
                {
                    var curAwakeErrorLimb = awakeErrorLimbList[i];
                    if(awakeErrorLimbEnterList.Contains(curAwakeErrorLimb))
                    {
                        awakeErrorLimbActiveFrameList[i] += 1;
                        awakeErrorLimbInactiveFrameList[i] = 0;
                    }
                    else
                    {
                        awakeErrorLimbInactiveFrameList[i] += 1;
                        if(awakeErrorLimbInactiveFrameList[i] >= awakeErrorReleaseFrame)
                        {
                            awakeErrorLimbList.RemoveAt(i);
                            awakeErrorLimbActiveFrameList.RemoveAt(i);
                            awakeErrorLimbInactiveFrameList.RemoveAt(i);
                        }
                    }
                }
                foreach(var curTempError in awakeErrorLimbEnterList)
                {
                    if(!awakeErrorLimbList.Contains(curTempError))
                    {
                        awakeErrorLimbList.Add(curTempError);
                        awakeErrorLimbActiveFrameList.Add(0);
                        awakeErrorLimbInactiveFrameList.Add(0);
                    }
                }
                awakeErrorLimbEnterList.Clear();
            }
            else
            {
                // Leaving AWAKE forgets every tracked limb, so each awake period starts counting
                // from zero.
                awakeValidLimbList.Clear();
                awakeValidLimbActiveFrameList.Clear();
                awakeValidLimbInactiveFrameList.Clear();
                awakeErrorLimbList.Clear();
                awakeErrorLimbActiveFrameList.Clear();
                awakeErrorLimbInactiveFrameList.Clear();
            }
        }
        private void ColliderFixedUpdate()
        {
            if(state == ColorVanishObjectState.PRECHALLENGE)
            {
                return;
            }
            // Colliders are enabled in APPEAR or AWAKE and disabled in VANISH, while PREVANISH and
            // ASLEEP leave them unchanged. colliderEnabledTag avoids touching every collider each
            // tick. A challenge platform starts with the flag false, so its first AWAKE tick turns
            // its colliders on.
            if(state == ColorVanishObjectState.APPEAR)
            {
                if(!colliderEnabledTag)
                {
                    colliderEnabledTag = true;
                    foreach(var curCollider in colliderList)
                    {
                        curCollider.enabled = true;
                    }
                }
            }
            else if(state == ColorVanishObjectState.AWAKE)
            {
                if(!colliderEnabledTag)
                {
                    colliderEnabledTag = true;
                    foreach(var curCollider in colliderList)
                    {
                        curCollider.enabled = true;
                    }
                }
            }
            else if(state == ColorVanishObjectState.VANISH)
            {
                if(colliderEnabledTag)
                {
                    colliderEnabledTag = false;
                    foreach(var curCollider in colliderList)
                    {
                        curCollider.enabled = false;
                    }
                }
            }
        }
        private void OverlapFixedUpdate()
        {
            if(state == ColorVanishObjectState.PRECHALLENGE)
            {
                return;
            }
            // Only an asleep platform checks its wake-up boxes. Any creature collider inside one
            // sets wakeUpOverlapTag, which StateFixedUpdate reads on the next tick to postpone
            // APPEAR.
            if(state == ColorVanishObjectState.ASLEEP)
            {
                wakeUpOverlapTag = false;
                foreach(var curOverlapBox in wakeUpSenseBoxTriggerList)
                {
                    // The full size is the collider size times the box transform's own localScale,
                    // and scale from parent transforms is not part of this product.
                    var curBoxLossyScale = new Vector3(curOverlapBox.size.x*curOverlapBox.transform.localScale.x,curOverlapBox.size.y*curOverlapBox.transform.localScale.y,curOverlapBox.size.z*curOverlapBox.transform.localScale.z);
                    // The center is the transform position plus the collider center converted by
                    // TransformVector. Half extents are passed, and triggers are ignored, so other
                    // sensors never count as hits.
                    int curHitCount = Physics.OverlapBoxNonAlloc(curOverlapBox.transform.position+curOverlapBox.transform.TransformVector(curOverlapBox.center),curBoxLossyScale*0.5f,wakeUpColliders,curOverlapBox.transform.rotation,wakeUpCollideMask,QueryTriggerInteraction.Ignore);
                    if(curHitCount > 0)
                    {
                        wakeUpOverlapTag = true;
                        break;
                    }
                }      
            }
            else
            {
                wakeUpOverlapTag = false;       
            }
        }
        private void TimeFixedUpdate()
        {
            // Example: in state 1, stateActiveFrames[1] goes from 3 to 4 while every other active
            // slot becomes 0, and stateInactiveFrames[1] becomes 0 while the others each grow by
            // 1.
            int curStateIndex = (int)state;
            for(int i = 0; i < stateInactiveFrames.Length; ++i)
            {
                if(curStateIndex == i)
                {
                    stateInactiveFrames[i] = 0;
                }
                else
                {
                    stateInactiveFrames[i]++;
                }
            }
            for(int i = 0; i < stateActiveFrames.Length; ++i)
            {
                if(curStateIndex == i)
                {
                    stateActiveFrames[i]++;
                }
                else
                {
                    stateActiveFrames[i] = 0;
                }
            }
        }

        /// <summary>
        /// Works in the box's local space, so InverseTransformPoint accounts for rotation and
        /// scale, and only center and size need applying. Example: size (2, 1, 2) with targetExtend
        /// -0.08 gives half extents (0.92, 0.42, 0.92), and points on the boundary count as inside.
        /// </summary>
        private bool CheckSenseBox(Vector3 targetPoint,float targetExtend,BoxCollider targatBoxCollider)
        {
            //逻辑检测覆盖范围
            var targetPos = targatBoxCollider.transform.InverseTransformPoint(targetPoint) - targatBoxCollider.center;
            var targetLocalScale = targatBoxCollider.size;
            targetLocalScale = targetLocalScale*0.5f + Vector3.one*targetExtend;
            //超出范围
            if(targetPos.x < -targetLocalScale.x || targetPos.x > targetLocalScale.x)
            {
                return false;
            }
            if(targetPos.y < -targetLocalScale.y || targetPos.y > targetLocalScale.y)
            {
                return false;
            }
            if(targetPos.z < -targetLocalScale.z || targetPos.z > targetLocalScale.z)
            {
                return false;
            }
            return true;
        }

        private int GetPlayerTagIndex()
        {
            return Creature.GetTagIndex(this.rig.gameObject);
        }

        /// <summary>
        /// While this is false, an asleep platform stays asleep, because the ASLEEP branch of
        /// StateFixedUpdate needs it to be true.
        /// </summary>
        public void SetWakeUpAutoTag(bool targetWakeUpAutoTag)
        {
            wakeUpAutoTag = targetWakeUpAutoTag;
        }

        private void SetPlayerTagByIndex(int targetPlayerTagIndex)
        {
            // targetPlayerTagIndex must be a valid Creature.TAGS index. The rig and every solid
            // collider get that tag, which GetPlayerTagIndex and LimbFixedUpdate later read.
            this.rig.tag = Creature.TAGS[targetPlayerTagIndex];
            foreach(var curCollider in colliderList)
            {
                curCollider.tag = Creature.TAGS[targetPlayerTagIndex];
            }
        }
        public void StartChallenge()
        {
            // Has an effect only on challenge platforms, and repeated calls do nothing once
            // challengeStartTag is set.
            if(!challengeWaitTag)
            {
                return;
            }
            if(challengeStartTag)
            {
                return;
            }
            challengeStartTag = true;
        }

    }
}
