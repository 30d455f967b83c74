/*
 * A platform that breaks and comes back, with its state kept in a three-entry HistoryProperty.
 * Break sets SLEEP and fires onBreak. Appear only sets PENNDING. Each Tick, while the state is
 * PENNDING, the platform tests its box collider's space for Creature-layer colliders. It switches
 * to APPEAR and fires onAppear only once that space is empty. Init must run before Tick, because
 * it caches the box collider and layer mask that the test uses.
 */
using System;
using UnityEngine;

namespace Biped
{
    [SelectionBase]
    public class BreakPlatform : EntityLogicComponent
    {
        public BreakPlatformState state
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

        public SwitchEvent onBreak = new SwitchEvent();
        public SwitchEvent onAppear = new SwitchEvent();

        public void Break()
        {
            state = BreakPlatformState.SLEEP;
            onBreak.Invoke(1);
        }

        public void Appear()
        {
            state = BreakPlatformState.PENNDING;
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            state = BreakPlatformState.APPEAR;
            boxCollider = GetComponentInChildren<BoxCollider>();
            wakeUpCollideMask = LayerMask.GetMask("Creature");
        }

        public override void Tick(int tickID)
        {
            base.Tick(tickID);
            if(state == BreakPlatformState.PENNDING)
            {
                // This is the full box size scaled by the collider transform's local scale, and
                // the query below halves it. For example, size (2,1,2) at scale (1,1,1) gives
                // query half extents of (1,0.5,1).
                Vector3 halfExtends = new Vector3(boxCollider.size.x* boxCollider.transform.localScale.x,
                    boxCollider.size.y* boxCollider.transform.localScale.y,
                    boxCollider.size.z* boxCollider.transform.localScale.z);
                // The box centre is the transform position plus the collider center turned into
                // world space. Hits are written into wakeUpColliders, so at most 16 are recorded,
                // and trigger colliders are not counted.
                int ret = Physics.OverlapBoxNonAlloc(boxCollider.transform.position + 
                    boxCollider.transform.TransformVector(boxCollider.center), halfExtends*0.5f,
                    wakeUpColliders, boxCollider.transform.rotation, wakeUpCollideMask, QueryTriggerInteraction.Ignore);
                // While any creature collider overlaps the box, the platform stays PENNDING and
                // the test repeats on every tick.
                if (ret<=0)
                {
                    state = BreakPlatformState.APPEAR;
                    onAppear.Invoke(1);
                }
            }
        }
        /// <summary>
        /// Starts as SLEEP with three history entries, and Init then sets APPEAR.
        /// </summary>
        public HistoryProperty<BreakPlatformState> stateHistoryProperty = new HistoryProperty<BreakPlatformState>(3, BreakPlatformState.SLEEP);
        public override EntityComponentType ComponentType
        {
            get
            {
                return EntityComponentType.ECT_BreakPlatform;
            }
        }
        [NonSerialized]
        public Collider[] wakeUpColliders = new Collider[16];
        [NonSerialized]
        public LayerMask wakeUpCollideMask;
        private BoxCollider boxCollider;
    }
}
