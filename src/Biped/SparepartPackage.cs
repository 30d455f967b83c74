/*
 * Pulls spare parts that enter its absorb trigger toward absorbTargetPoint with gravity off. A
 * second trigger counts the parts that arrive and stops sensing once enough have been gathered.
 * Both updates run only on the authority and only while the package is ACTIVE. The sense flag, the
 * state and an absorb sequence number are synced through a two-int snapshot; peers replay
 * onAbsorbEvent whenever the sequence changes and follow state changes through Activate and
 * Deactivate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace Biped
{

    [StatusComponent(EntityComponentType.ECT_SparepartPackage, StatusType.SimpleInt2)]
    public class SparepartPackage : EntityLogicComponent, INetComponent
    {
        /// <summary>
        /// Backs the state property; constructed with ACTIVE.
        /// </summary>
        public HistoryProperty<ESparepartPackageState> stateHistoryProperty = new HistoryProperty<ESparepartPackageState>(
            3, ESparepartPackageState.ACTIVE);

        public ESparepartPackageState state
        {
            get => stateHistoryProperty.Value;
            set => stateHistoryProperty.Value = value;
        }

        [Header("Absorb")]
        public float absorbPullForce = 24.0f;
        public float absorbAlignForce = 24.0f;
        public string envSound = "Play_SFX_Wood_Sucker";

        [NonSerialized]
        public List<Sparepart> absorbSparepartList = new List<Sparepart>();
        [NonSerialized]
        public TriggerCollector absorbTriggerCollector;

        /// <summary>
        /// Number of distinct sensed parts at which senseTag turns off.
        /// </summary>
        [Header("Sense")]
        public int senseSparepartCount = 3;

        /// <summary>
        /// While true, the sense trigger keeps collecting parts; Reset turns it back on.
        /// </summary>
        [NonSerialized]
        public bool senseTag = true;
        [NonSerialized]
        public TriggerCollector senseTriggerCollector;

        [Header("Event")]
        public UnityEvent onAbsorbEvent = new UnityEvent();
        /// <summary>
        /// Counts absorb events and travels in the low 16 bits of the synced value, so peers can
        /// detect new events.
        /// </summary>
        public int absorbSeq;

        public Transform absorbTargetPoint;
        /// <summary>
        /// Frame count passed to StartTargetMove for parts sent to absorbTargetPoint.
        /// </summary>
        public int absorbMoveFrame;
        [NonSerialized]
        public List<Sparepart> senseSparepartList = new List<Sparepart>();

        public void Awake()
        {
            SoundManager.Instance.PlaySoundEffect(envSound, gameObject);
        }

        public override EntityComponentType ComponentType => EntityComponentType.ECT_SparepartPackage;

        /// <summary>
        /// The absorb trigger must be the first TriggerCollector in child order and the sense
        /// trigger the second.
        /// </summary>
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            absorbTriggerCollector = GetComponentsInChildren<TriggerCollector>()[0];
            senseTriggerCollector = GetComponentsInChildren<TriggerCollector>()[1];
        }

        public override void Tick(int tickID)
        {
            if (this.gameAuthority)
            {
                AbsorbFixedUpdate();
                SenseFixedUpdate();
            }
        }

        public override void RecvState(INetState state, int remoteTickID)
        {
            ApplyState(state, remoteTickID);
        }


        /// <summary>
        /// Unpacks simpleValue2 as state &lt;&lt; 16 | absorbSeq; a state value of 1 and sequence 5
        /// arrive as 65541, giving st 1 and q 5. A changed sequence fires onAbsorbEvent once,
        /// however many increments it covers. A state change goes through Activate or Deactivate,
        /// so Deactivate's cleanup also runs on peers.
        /// </summary>
        public void ApplyState(INetState state, int tickID)
        {
            var g = state as SimpleIntState2;

            this.senseTag = g.simpleValue1 > 0;
            int st = g.simpleValue2 >> (8 * 2);
            int q = g.simpleValue2 & 0x0000ffff;
            if (q != this.absorbSeq)
            {
                this.absorbSeq = q;
                this.onAbsorbEvent.Invoke();
            }
            if ((int)this.state != st)
            {
                if (st == (int)ESparepartPackageState.ACTIVE)
                {
                    Activate();
                }
                else
                {
                    Deactivate();
                }
            }
        }

        public INetState CaptureState(SnapShot frameSnap)
        {
            var g = frameSnap.AllocStatus(StatusType.SimpleInt2) as SimpleIntState2;
            g.simpleValue1 = this.senseTag ? 1 : 0;

            // The state goes in the upper bits and absorbSeq in the lower 16, matching the shift
            // and mask in ApplyState.
            int absorbPart = (int)this.state << (8 * 2);
            int totalAndDropAcc = absorbPart | this.absorbSeq;

            g.simpleValue2 = totalAndDropAcc;

            return g;
        }

        void SenseFixedUpdate()
        {
            if (this.state == ESparepartPackageState.ACTIVE)
            {
                if (this.senseTag)
                {
                    // Only non-trigger colliders count, and each part is added once; sensed parts
                    // have their target move stopped.
                    foreach (TriggerCollector.TriggerColliderData data in this.senseTriggerCollector.currentTriggerInfoList)
                    {
                        if (!data.triggerCol.isTrigger)
                        {
                            // sense sparepart
                            Sparepart spr = data.triggerCol.GetComponentInParent<Sparepart>();
                            if (spr && !this.senseSparepartList.Contains(spr))
                            {
                                spr.StopTargetMove();
                                this.senseSparepartList.Add(spr);
                            }
                        }
                    }
                    if (this.senseSparepartList.Count >= this.senseSparepartCount)
                    {
                        this.senseTag = false;
                    }
                }
            }
        }

        /// <summary>
        /// Gravity is restored on last tick's absorbed parts before the list is rebuilt, so a part
        /// that has left the trigger falls normally again.
        /// </summary>
        void AbsorbFixedUpdate()
        {
            foreach (var sparepart in absorbSparepartList)
            {
                sparepart.rig.useGravity = true;
            }
            this.absorbSparepartList.Clear();
            if (this.state == ESparepartPackageState.ACTIVE)
            {
                foreach (TriggerCollector.TriggerColliderData data in this.absorbTriggerCollector.currentTriggerInfoList)
                {
                    if (!data.triggerCol.isTrigger)
                    {
                        // absorb sparepart
                        Sparepart spr = data.triggerCol.GetComponentInParent<Sparepart>();
                        if (spr && !absorbSparepartList.Contains(spr))
                        {
                            // A part held by limbs is freed by destroying each attach joint, and
                            // its velocity is zeroed before it is pulled.
                            if (spr.attachMat.limbList.Count > 0)
                            {
                                foreach (var limb in spr.attachMat.limbList)
                                {
                                    GameObject.DestroyImmediate(limb.attach.attachJoint);
                                }
                                spr.rig.velocity = Vector3.zero;
                            }

                            spr.rig.useGravity = false;
                            this.absorbSparepartList.Add(spr);
                        }
                    }
                }
            }

            // A move starts, absorbSeq increments and onAbsorbEvent fires only for parts whose
            // targetPos differs from the target point's current position.
            foreach (var sparepart in absorbSparepartList)
            {
                if (onAbsorbEvent != null)
                {
                    if (sparepart.targetPos != absorbTargetPoint.position)
                    {
                        Logger.LogInfo("onAbsorbEvent invoke ", this.gameObject);
                        absorbSeq++;
                        this.onAbsorbEvent.Invoke();
                        sparepart.StartTargetMove(absorbTargetPoint.position, absorbMoveFrame);
                    }
                }
            }
        }
        /// <summary>
        /// Re-arms sensing only after it has stopped, killing every sensed part and clearing the
        /// list.
        /// </summary>
        public void Reset()
        {
            if (!this.senseTag)
            {
                this.senseTag = true;
                for (int i = 0; i < this.senseSparepartList.Count; i++)
                {
                    this.senseSparepartList[i].status.Die();
                }
                this.senseSparepartList.Clear();
            }
        }

        /// <summary>
        /// Changes only INACTIVE to ACTIVE; any other state is left as it is.
        /// </summary>
        public void Activate()
        {
            if (this.state == ESparepartPackageState.INACTIVE)
            {
                this.state = ESparepartPackageState.ACTIVE;
            }
        }

        /// <summary>
        /// Leaving ACTIVE kills all sensed parts and clears the list; calling this while not ACTIVE
        /// does nothing.
        /// </summary>
        public void Deactivate()
        {
            if (this.state == ESparepartPackageState.ACTIVE)
            {
                this.state = ESparepartPackageState.INACTIVE;

                for (int i = 0; i < this.senseSparepartList.Count; i++)
                {
                    this.senseSparepartList[i].status.Die();
                }
                this.senseSparepartList.Clear();
            }
        }
    }
}
