/*
 * Runs a production line of spare parts on the authoritative side and mirrors its progress to
 * other peers. At startup it spawns anchorCount × segmentCount parts as kinematic children, and
 * Init then kills them so they begin as dead parts. Each authoritative Tick first advances the
 * current anchor's state machine and then updates the per-state frame counters that the next
 * tick's LOAD timing reads. In that machine, ASSEMBLE gathers segmentCount dead parts into a
 * locked row, LOAD slides the row forward, and SAW waits for the saw to release the part at the
 * generator. Only the anchor at sawAnchorIndex is driven, and the index advances cyclically after
 * an anchor's last part is released.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Biped
{
    [StatusComponent(EntityComponentType.ECT_SparepartGenerator, StatusType.SparepartGenerator)]
    public class SparepartGenerator : EntityLogicComponent, INetComponent
    {
        [Header("Basic")]
        public int anchorCount = 3;
        /// <summary>
        /// Parts spawned per anchor, and the number of dead parts ASSEMBLE needs before it forms a
        /// row.
        /// </summary>
        public int segmentCount = 4;
        /// <summary>
        /// Forward impulse given to the part released when the saw enters RECOVER.
        /// </summary>
        public float sawDropImpulse = 4.0f;
        [NonSerialized]
        public int sawLoadFrame = 48;
        [NonSerialized]
        public float sawAnchorMoveStep = 0.02f;

        [Header("Assemble")]
        public bool assembleStartTag = true;
        [NonSerialized]
        public float assembleOffsetZ = 4.8f;

        [Header("Saw")]
        public Saw saw;

        [Header("Filter")]
        public List<Collider> filterColliderList = new List<Collider>();

        [Header("Reference")]
        public GameObject sparepartPrefab;
        public GameObject anchorPrefab;

        [NonSerialized]
        public List<SparepartAnchor> anchorList = new List<SparepartAnchor>();

        [NonSerialized]
        public List<Sparepart> freeSparepartList = new List<Sparepart>();

        [NonSerialized]
        public List<Sparepart> deadSparepartList = new List<Sparepart>();

        [NonSerialized]
        public int sawAnchorIndex;
        [NonSerialized]
        public int sawAnchorMoveFrameCountdown;
        [NonSerialized]
        public bool assembleTag = true;

        /// <summary>
        /// Cached synced flags that the getters return on peers without gameAuthority.
        /// </summary>
        bool isSparepartMoving_;

        bool isSparepartAssembleing_;

        bool isSawing_;

        /// <summary>
        /// Number of most recent saw drop-accumulation samples that isSawIng inspects.
        /// </summary>
        public int sawingFrame = 20;
        /// <summary>
        /// A sample must exceed this for isSawIng to count the saw as cutting.
        /// </summary>
        public float sawingDelta = 0.01f;

        public override EntityComponentType ComponentType => EntityComponentType.ECT_SparepartGenerator;

        /// <summary>
        /// Spawns segmentCount parts per anchor at assembleOffsetZ behind the generator and parents
        /// them here so Init's GetComponentsInChildren finds them. Each part is kinematic, has
        /// auto-respawn off, and ignores collisions between its Body/Collider child and every
        /// collider in filterColliderList. With the defaults of 3 anchors and 4 segments this
        /// creates 12 parts.
        /// </summary>
        public void Awake()
        {
            for (int i = 0; i < this.anchorCount; i++)
            {
                GameObject anchorObj = UnityEngine.Object.Instantiate(this.anchorPrefab, this.transform);
                anchorObj.transform.position = this.transform.position;
                anchorObj.transform.rotation = this.transform.rotation;

                SparepartAnchor anchor = new SparepartAnchor(anchorObj);
                this.anchorList.Add(anchor);
                for (int j = 0; j < this.segmentCount; j++)
                {
                    Vector3 pos = this.transform.position + this.transform.forward * (-this.assembleOffsetZ);
                    Component obj = EntitySpawnSystem.CreateEntity(this.sparepartPrefab, pos, this.transform.rotation);
                    obj.transform.parent = this.transform;
                    var sparepart = obj.GetComponent<Sparepart>();
                    sparepart.rig.isKinematic = true;
                    sparepart.status.autoRespawnTag = false;
                    
                    Collider movingCol = obj.transform.Find("Body").Find("Collider").GetComponent<Collider>();
                    foreach (var filterCol in this.filterColliderList)
                    {
                        Physics.IgnoreCollision(movingCol, filterCol, true);
                    }
                }
            }
        }

        /// <summary>
        /// Links every child part to this generator and kills it, so parts enter play dead and come
        /// back only through a Respawn call.
        /// </summary>
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            var list = GetComponentsInChildren<Sparepart>();
            foreach (var sparepart in list)
            {
                sparepart.generator = this;
                sparepart.status.Die();
            }
            this.assembleTag = this.assembleStartTag;
        }

        /// <summary>
        /// Copies the snapshot: the current anchor index, that single anchor's state (other
        /// anchors' states are not carried), and the three flags that non-authoritative getters
        /// return.
        /// </summary>
        public override void RecvState(INetState state, int remoteTickID)
        {
            var g = state as SparepartGeneratorState;
            this.sawAnchorIndex = g.SawAnchor;
            this.anchorList[this.sawAnchorIndex].state = (SparepartAnchorState)g.AnchorState;
            this.isSawing_ = g.isSawing > 0;
            this.isSparepartAssembleing_ = g.isSparepartAssembleing > 0;
            this.isSparepartMoving_ = g.isSparepartMoving > 0;
        }

        public void ApplyState(INetState state, int tickID)
        {
            RecvState(state, tickID);
        }

        /// <summary>
        /// Packs the fields RecvState reads; the flags go through the getters, so on the authority
        /// they reflect live conditions rather than the cached fields.
        /// </summary>
        public INetState CaptureState(SnapShot frameSnap)
        {
            var g = frameSnap.AllocStatus(StatusType.SparepartGenerator) as SparepartGeneratorState;
            g.SawAnchor = sawAnchorIndex;
            g.AnchorState = (int)this.anchorList[sawAnchorIndex].state;
            g.isSparepartAssembleing = this.isSparepartAssembleing ? 1 : 0;
            g.isSawing = this.isSawIng ? 1 : 0;
            g.isSparepartMoving = this.isSparepartMoving() ? 1 : 0;
            return g;
        }

        /// <summary>
        /// Only the authority simulates. The state machine runs before the frame counters, so a
        /// state entered this tick ends the tick with an active count of 1.
        /// </summary>
        public override void Tick(int tickID)
        {
            if (this.gameAuthority)
            {
                SparepartFixedUpdate();
                TimeFixedUpdate();
            }
        }

        /// <summary>
        /// On the authority, true during the first sawLoadFrame ticks of LOAD, the wait before the
        /// row slides, and false otherwise.
        /// </summary>
        public bool isSparepartMoving()
        {
            if (this.gameAuthority)
            {
                return this.anchorList.Count > 0
                    && this.anchorList[sawAnchorIndex] != null
                    && this.anchorList[sawAnchorIndex].state == SparepartAnchorState.LOAD
                    && this.anchorList[sawAnchorIndex].stateActiveFrames[(int)SparepartAnchorState.LOAD] <= sawLoadFrame;
            }
            else
            {
                return this.isSparepartMoving_;
            }
        }

        /// <summary>
        /// On the authority, true whenever the current anchor is in ASSEMBLE, whether or not enough
        /// dead parts exist yet.
        /// </summary>
        public bool isSparepartAssembleing
        {
            get
            {
                if (this.gameAuthority)
                {
                    return this.anchorList.Count > 0
                        && this.anchorList[sawAnchorIndex] != null
                        && this.anchorList[sawAnchorIndex].state == SparepartAnchorState.ASSEMBLE;
                }
                else
                {
                    return this.isSparepartAssembleing_;
                }
            }
            set
            {
                this.isSparepartAssembleing_ = value;
            }
        }

        /// <summary>
        /// On the authority, true only when the anchor is in SAW, the saw is in GRAB, the anchor
        /// still holds more than one part, and at least one of the last sawingFrame
        /// drop-accumulation samples exceeds sawingDelta. With sawingFrame 20, one sample above
        /// 0.01 among the last 20 entries is enough, or among fewer if the history is shorter.
        /// </summary>
        public bool isSawIng
        {
            get
            {
                if (this.gameAuthority)
                {
                    if (this.anchorList.Count > 0
                    && this.anchorList[sawAnchorIndex].state == SparepartAnchorState.SAW
                    && this.saw.state == SawState.GRAB)
                    {
                        for (int i = 0; i < this.sawingFrame && i < this.saw.dropAccumulationHistory.Count; i++)
                        {
                            if (this.saw.dropAccumulationHistory.PrevValue(i) > this.sawingDelta)
                            {
                                return this.anchorList[sawAnchorIndex].state == SparepartAnchorState.SAW
                                    && this.anchorList[sawAnchorIndex].sparepartList.Count > 1;
                            }
                        }
                    }
                    return false;
                }
                else
                {
                    return this.isSawing_;
                }
            }
            set
            {
                this.isSawing_ = value;
            }
        }

        /// <summary>
        /// Moves dead parts from the free list into the dead pool, then advances the current anchor
        /// by one step of its ASSEMBLE → LOAD → SAW → LOAD cycle.
        /// </summary>
        void SparepartFixedUpdate()
        {
            // Iterates backwards so RemoveAt does not shift entries not yet visited.
            for (int i = this.freeSparepartList.Count - 1; i >= 0; i--)
            {
                if (this.freeSparepartList[i].liveType == EntityLiveType.DEAD)
                {
                    this.deadSparepartList.Add(this.freeSparepartList[i]);
                    this.freeSparepartList.RemoveAt(i);
                }
            }

            if (this.anchorList[sawAnchorIndex].state == SparepartAnchorState.ASSEMBLE)
            {
                int count = this.deadSparepartList.Count;
                if (this.assembleTag && count >= this.segmentCount)
                {
                    // Takes the last segmentCount dead parts, highest index first, so
                    // sparepartList[0] sits assembleOffsetZ behind the generator and each later
                    // entry one Sparepart.SIZE.z further back. With count 6 and segmentCount 4,
                    // indices 5, 4, 3 and 2 land 0, 1, 2 and 3 sizes beyond assembleOffsetZ.
                    // Walking down from the end keeps the remaining indices valid as parts are
                    // removed.
                    for (int i = this.deadSparepartList.Count - 1; i >= count - this.segmentCount; i--)
                    {
                        Sparepart spr = this.deadSparepartList[i];
                        spr.rig.transform.position = this.transform.position - this.transform.forward * (Sparepart.SIZE.z * (count - 1 - i) + this.assembleOffsetZ);
                        spr.rig.transform.rotation = this.transform.rotation;
                        this.anchorList[sawAnchorIndex].sparepartList.Add(spr);
                        this.deadSparepartList.Remove(spr);
                    }
                    // Every part in the anchor's list is locked and brought back to life before
                    // LOAD begins.
                    foreach (var sparepart in this.anchorList[sawAnchorIndex].sparepartList)
                    {
                        sparepart.Lock();
                        sparepart.status.Respawn();
                    }
                    this.anchorList[sawAnchorIndex].state = SparepartAnchorState.LOAD;
                }
            }
            else if (this.anchorList[sawAnchorIndex].state == SparepartAnchorState.LOAD)
            {
                int count = this.anchorList[sawAnchorIndex].sparepartList.Count;
                bool arriveTag = false;
                // Movement starts only after sawLoadFrame ticks in LOAD; until then arriveTag
                // stays false.
                if (this.anchorList[sawAnchorIndex].stateActiveFrames[(int)SparepartAnchorState.LOAD] > sawLoadFrame)
                {
                    // The target for sparepartList[0] is (count − 1) sizes behind the generator.
                    // Because entry i is laid out i sizes ahead of entry 0, the last entry lands
                    // on the generator's position. For count 4, entry 0 aims for 3 sizes back and
                    // entry 3 for 0.
                    Vector3 targetPos = this.transform.position - this.transform.forward * (Sparepart.SIZE.z * (count - 1));
                    Vector3 cur = Vector3.MoveTowards(anchorList[sawAnchorIndex].sparepartList[0].rig.position, targetPos, sawAnchorMoveStep);

                    // Arrival is judged from the position before this tick's move, so the row
                    // counts as arrived once it starts a tick within one step of the target.
                    arriveTag = Vector3.Distance(anchorList[sawAnchorIndex].sparepartList[0].rig.position, targetPos) < sawAnchorMoveStep;

                    for (int i = 0; i < count; i++)
                    {
                        // The whole row is rebuilt from the moved front entry each tick, which
                        // also reverses the spacing laid down in ASSEMBLE, where later entries sat
                        // behind entry 0.
                        this.anchorList[sawAnchorIndex].sparepartList[i].rig.MovePosition(cur + this.transform.forward * i * Sparepart.SIZE.z);
                    }
                }

                if (arriveTag)
                {
                    // With more than one part left, the saw is freed and the anchor enters SAW
                    // once the saw reports FREE or GRAB.
                    if (count > 1)
                    {
                        if (this.saw.state != SawState.FREE)
                        {
                            this.saw.Free();
                        }

                        if (this.saw.state == SawState.FREE || this.saw.state == SawState.GRAB)
                        {
                            this.anchorList[sawAnchorIndex].state = SparepartAnchorState.SAW;
                        }
                    }
                    else
                    {
                        // With one part left, that part is unlocked and dropped from the anchor
                        // instead of being sawn. The anchor returns to ASSEMBLE and the next
                        // anchor becomes current; with 3 anchors, index 2 wraps to 0.
                        Sparepart spr = this.anchorList[sawAnchorIndex].sparepartList[count - 1];
                        spr.Unlock();
                        this.anchorList[sawAnchorIndex].sparepartList.Remove(spr);
                        this.anchorList[sawAnchorIndex].state = SparepartAnchorState.ASSEMBLE;

                        sawAnchorIndex = (++sawAnchorIndex) % this.anchorCount;
                    }
                }
            }
            else
            {
                // Acts only on the tick the saw first enters RECOVER, so one part is released per
                // saw cycle. The last entry, the one at the generator's position, is unlocked,
                // pushed forward and removed, and LOAD restarts its wait from zero.
                if (this.saw.state == SawState.RECOVER && this.saw.stateHistoryProperty.Prev != SawState.RECOVER)
                {
                    int count = this.anchorList[sawAnchorIndex].sparepartList.Count;
                    Sparepart spr = this.anchorList[sawAnchorIndex].sparepartList[count - 1];
                    spr.Unlock();
                    spr.rig.AddForce(this.transform.forward * sawDropImpulse, ForceMode.Impulse);
                    this.anchorList[sawAnchorIndex].sparepartList.Remove(spr);
                    this.anchorList[sawAnchorIndex].state = SparepartAnchorState.LOAD;
                }
            }
        }

        /// <summary>
        /// For each anchor, the slot matching its current state counts consecutive ticks in that
        /// state and every other slot is zeroed, while the inactive array does the reverse. An
        /// anchor that entered LOAD three ticks ago has stateActiveFrames[LOAD] = 3 and
        /// stateInactiveFrames[LOAD] = 0. The array index is the enum value cast to int.
        /// </summary>
        void TimeFixedUpdate()
        {
            foreach (var anchor in this.anchorList)
            {
                for (int j = 0; j < anchor.stateInactiveFrames.Length; j++)
                {
                    anchor.stateInactiveFrames[j] = anchor.state == (SparepartAnchorState)j ? 0 : anchor.stateInactiveFrames[j] + 1;
                }
                for (int j = 0; j < anchor.stateActiveFrames.Length; j++)
                {
                    anchor.stateActiveFrames[j] = anchor.state == (SparepartAnchorState)j ? anchor.stateActiveFrames[j] + 1 : 0;
                }
            }
        }

        /// <summary>
        /// Gates only whether ASSEMBLE may form a new row; an anchor already in LOAD or SAW keeps
        /// going.
        /// </summary>
        public void SetSparepartAssembleTag(bool sGT)
        {
            this.assembleTag = sGT;
        }
    }

    /// <summary>
    /// Holds one anchor's state and its ordered row of locked parts; the last entry is the next one
    /// released.
    /// </summary>
    public class SparepartAnchor
    {
        /// <summary>
        /// The state property reads and writes through this history property, constructed with
        /// ASSEMBLE as its value argument.
        /// </summary>
        public HistoryProperty<SparepartAnchorState> stateHistoryProperty = new HistoryProperty<SparepartAnchorState>(3, SparepartAnchorState.ASSEMBLE);
        public SparepartAnchorState state
        {
            get => this.stateHistoryProperty.Value;
            set => this.stateHistoryProperty.Value = value;
        }
        

        public List<Sparepart> sparepartList;

        [NonSerialized]
        public int[] stateActiveFrames = new int[3];
        [NonSerialized]
        public int[] stateInactiveFrames = new int[3];

        public SparepartAnchor(GameObject targetAnchorObj)
        {
            this.sparepartList = new List<Sparepart>();
        }
    }
}
