/*
 * Drives a physics seesaw on the authoritative side and sends sound-related values to clients.
 * Each server tick runs a fixed pipeline: it records whether anything other than static scenery
 * touches the seesaw, moves between PRECHALLENGE, RESET and TILT, and ramps a spring strength
 * toward a per-state target. It then applies torque pulling the rigidbody's up toward
 * torqueAlignDir, toggles panel gravity zones and friction by tilt angle, and gathers bump and
 * creature-contact data for sounds. Clients only resolve the two player creatures and switch the
 * panel colliders on. The steps share fields such as state, resetContactTick and
 * gravityZoneEnableTag, so their order in ServerTick matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Quaternion = UnityEngine.Quaternion;
using Rigidbody = UnityEngine.Rigidbody;
using Vector3 = UnityEngine.Vector3;

namespace Biped
{
    [SwitchSynchronizeClass]
    [StatusComponent(EntityComponentType.ECT_GoodSeesaw, StatusType.Seesaw)]
    [SelectionBase]
    public class GoodSeesaw : EntityLogicComponent, INetComponent
    {
        /// <summary>
        /// When set, Init aims the spring at startAlignAngle degrees from this object's up, instead
        /// of the rigidbody's current up.
        /// </summary>
        [Header("Basic")] 
        public bool startAlignDirectionTag = false;
        public float startAlignAngle = 0f;
        
        /// <summary>
        /// When set, the seesaw starts in PRECHALLENGE with its colliders off and does nothing
        /// until StartChallenge is called.
        /// </summary>
        [Header("Challenge")]
        public bool challengeWaitTag = false;

        #region ECS

        public override EntityComponentType ComponentType => EntityComponentType.ECT_GoodSeesaw;
        
        [NonSerialized] public Rigidbody rig;
        [NonSerialized] public CollisionCollector collisionCollector;
        [NonSerialized] public List<GoodSeesawPanel> panelList;
        [NonSerialized] public List<Creature> creatureList;
        
        public bool initializeTag = false;
        
        /// <summary>
        /// Holds the current state plus earlier values; SpringFixedUpdate reads Prev to detect a
        /// change between RESET and TILT.
        /// </summary>
        public HistoryProperty<GoodSeesawState> stateHistoryProperty = new HistoryProperty<GoodSeesawState>(3, GoodSeesawState.RESET);
        /// <summary>
        /// Per-state frame counters indexed by the state's integer value. Active counts consecutive
        /// ticks spent in that state, and inactive counts ticks since the state was left (0 while
        /// in it).
        /// </summary>
        [NonSerialized] public int[] stateActiveFrames = new int[3];
        [NonSerialized] public int[] stateInactiveFrames = new int[3];
        
        /// <summary>
        /// torqueSpringRuntime starts at 0 and moves torqueSpringStep per tick toward this target.
        /// For example, going from 0 to the 160 reset spring at step 2 takes 80 ticks.
        /// </summary>
        [NonSerialized] public float torqueSpringTarget = 0f;
        [NonSerialized] public float torqueSpringRuntime = 0f;
        [NonSerialized] public float torqueSpringStep = 2f;

        [Header("Spring Torque")] 
        public float torqueTiltSpring = 16f;
        public float torqueResetSpring = 160f;
        /// <summary>
        /// Direction the spring pulls the rigidbody's up toward; it is set in Init or by
        /// SetAlignDirectionByAngle.
        /// </summary>
        [NonSerialized] public Vector3 torqueAlignDir = Vector3.up;

        /// <summary>
        /// Tick of the latest contact with a collider that is not on the StaticScene layer; it
        /// drives the TILT timeout in StateFixedUpdate.
        /// </summary>
        [NonSerialized] public int resetContactTick = 0;
        [NonSerialized] public float maxAngularVelocity = 16;
        [NonSerialized] [Header("Balance")]
        public int resetFrame = 32;

        [NonSerialized] public bool gravityZoneEnableTag = true;
        [NonSerialized] public float gravityZoneAngle = 0f;
        /// <summary>
        /// Taken from Physics.gravity once, when the component is created.
        /// </summary>
        [NonSerialized] private Vector3 gravityDirection = Physics.gravity.normalized;
        /// <summary>
        /// Tilt in degrees from world-up beyond which the panel gravity zones switch off.
        /// </summary>
        [NonSerialized] [Header("Gravity Zone")]
        public float gravityZoneAngleThreshold = 40f;
        
        /// <summary>
        /// Friction values written into every panel's material, each moved by frictionStep per
        /// tick.
        /// </summary>
        [NonSerialized] public PhysicMaterialCombine frictionCombineRuntime;
        [NonSerialized] public float frictionStaticRuntime = 0.0f;
        [NonSerialized] public float frictionDynamicRuntime = 0.0f;
        [NonSerialized] [Header("Friction")]
        public float frictionStatic = 0.6f;
        [NonSerialized] public float frictionDynamic = 0.6f;
        [NonSerialized] public float frictionStep = 0.08f;
        
        [NonSerialized] public bool challengeStartTag = false;
        [NonSerialized] public bool colliderEnabledTag = false;

        [NonSerialized] public List<Creature> cliffCreatureList = new List<Creature>();

        /// <summary>
        /// Per-player-slot cliff flags indexed like creatureList; the Start and End tags are the
        /// copies that are synced and read by the effect.
        /// </summary>
        [NonSerialized] public bool[] creatureCliffTag = new bool[2];
        
        [NonSerialized] public bool[] creatureCliffTriggerStartTags = new bool[2];
        [NonSerialized] public bool[] creatureCliffTriggerEndTags = new bool[2];
        /// <summary>
        /// Minimum tilt ratio (tilt angle divided by 90°) at which a touching player counts as on a
        /// cliff; 0.2 is 18°.
        /// </summary>
        [NonSerialized] [Header("Cliff")]
        public float creatureCliffThreshold = 0.2f;

        /// <summary>
        /// Largest enterTick seen on any StaticScene collision. It only grows, and each increase
        /// leads to one bump sound in GoodSeesawEffect.
        /// </summary>
        [NonSerialized] public int bumpCollisionEnterTick = 0;
        [NonSerialized] public float rigAngularVelocityMag = 0f;
        
        /// <summary>
        /// Value from 0 to 100 derived from tilt beyond creatureCliffThreshold; it is shared by all
        /// players and sent to clients.
        /// </summary>
        [NonSerialized] public float creatureCliffRatio = 0f;

        public GoodSeesawState state { get => stateHistoryProperty.Value; set => stateHistoryProperty.Value = value; }

        /// <summary>
        /// Caches the physics parts, picks the align direction and starting state, and sets the
        /// panel colliders. Colliders are off while waiting for a challenge or on a client, and on
        /// otherwise. The spring target starts at the reset strength while torqueSpringRuntime
        /// stays 0, so the seesaw stiffens gradually from the first tick.
        /// </summary>
        public override void Init(EntityID id, int tickID) {
            base.Init(id, tickID);
            rig = GetComponentInChildren<Rigidbody>();
            // Puts the centre of mass at the rigidbody's origin, so the applied torque turns the
            // body about that point.
            rig.centerOfMass = Vector3.zero;
            rig.maxAngularVelocity = maxAngularVelocity;
            collisionCollector = GetComponentInChildren<CollisionCollector>();
            panelList = new List<GoodSeesawPanel>(GetComponentsInChildren<GoodSeesawPanel>());
            if (!startAlignDirectionTag)
            {
                torqueAlignDir = rig.transform.up;
            }
            else
            {
                SetAlignDirectionByAngle(startAlignAngle);
            }
            torqueSpringTarget = torqueResetSpring;
            state = challengeWaitTag ? GoodSeesawState.PRECHALLENGE : GoodSeesawState.RESET;
            // A client starts with colliders off and turns them on in its first ClientTick.
            if (state == GoodSeesawState.PRECHALLENGE || Game.isClient)
            {
                colliderEnabledTag = false;
                foreach (var panel in panelList)
                {
                    panel.col.enabled = false;
                }
            }
            else
            {
                colliderEnabledTag = true;
                foreach (var panel in panelList)
                {
                    panel.col.enabled = true;
                }
            }
        }

        /// <summary>
        /// The authority runs the simulation; other peers only set up creatures and colliders and
        /// take the rest from received state.
        /// </summary>
        public override void Tick(int tickID) {
            if (gameAuthority) {
                ServerTick();
            }
            else {
                ClientTick();
            }
        }
        
        #endregion ECS

        /// <summary>
        /// Order matters. ContactFixedUpdate sets resetContactTick before StateFixedUpdate compares
        /// it with the current tick. StateFixedUpdate runs before SpringFixedUpdate reads the new
        /// state. GravityZoneFixedUpdate updates gravityZoneEnableTag before FrictionFixedUpdate
        /// uses it.
        /// </summary>
        private void ServerTick() {
            InitializedFixedUpdate();
            ContactFixedUpdate();
            StateFixedUpdate();
            ColliderFixedUpdate();
            SpringFixedUpdate();
            TorqueFixedUpdate();
            GravityZoneFixedUpdate();
            FrictionFixedUpdate();
            TimeFixedUpdate();
            CollisionInfoFixedUpdate();
            AngularVelocityFixedUpdate();
            CreatureCliffSoundFixedUpdate();
        }

        private void ClientTick() {
            InitializedFixedUpdate();
            ClientColliderFixedUpdate();
        }
        
        /// <summary>
        /// Runs once, on the first tick rather than in Init, when the creature components can be
        /// iterated. Each player goes into slot creatureIdx % 2. A slot stays null if no player
        /// maps to it, and a later player with the same parity overwrites an earlier one.
        /// </summary>
        private void InitializedFixedUpdate() {
            if (initializeTag) {
                return;
            }
            initializeTag = true;
            creatureList = new List<Creature>(new Creature[2]);
            var components = ECS.Current.GetComponentIterator(EntityComponentType.ECT_Creature);
            while (components.MoveNext()) {
                var creature = components.Current as Creature;
                if (creature.IsPlayer) {
                    var idx = (int)creature.creatureIdx % 2;
                    creatureList[idx] = creature;
                }
            }
        }

        /// <summary>
        /// Any collision whose collider is still live and not on the StaticScene layer counts as
        /// contact, such as a creature standing on a panel; both loops stop at the first match.
        /// </summary>
        private void ContactFixedUpdate() {
            if (state == GoodSeesawState.PRECHALLENGE)
            {
                return;
            }
            var contactTag = false;
            foreach (var kvp in collisionCollector.collisionInfoDict) {
                foreach (var collisionInfo in kvp.Value) {
                    if (collisionInfo.collider == null) continue;
                    if (collisionInfo.collider.gameObject.layer == LayerMask.NameToLayer("StaticScene")) continue;
                    contactTag = true;
                    break;
                }
                if (contactTag) break;
            }
            if (contactTag) {
                resetContactTick = TimeCounter.TickID;
            }
        }

        /// <summary>
        /// RESET becomes TILT on a tick with contact. TILT returns to RESET once more than
        /// resetFrame ticks pass without contact: with the last contact at tick 100 and resetFrame
        /// 32, the state becomes RESET at tick 133. Any other state moves to RESET once
        /// StartChallenge has set challengeStartTag.
        /// </summary>
        private void StateFixedUpdate() {
            if (state == GoodSeesawState.TILT) {
                if (TimeCounter.TickID - resetContactTick > resetFrame) {
                    state = GoodSeesawState.RESET;
                }
            }
            else if (state == GoodSeesawState.RESET) {
                if (resetContactTick == TimeCounter.TickID) {
                    state = GoodSeesawState.TILT;
                }
            }
            else if (challengeStartTag)
            {
                state = GoodSeesawState.RESET;
            }
        }

        /// <summary>
        /// Turns the panel colliders on once, on the first tick after PRECHALLENGE has ended.
        /// </summary>
        private void ColliderFixedUpdate()
        {
            if (state == GoodSeesawState.PRECHALLENGE)
            {
                return;
            }
            if (!colliderEnabledTag)
            {
                colliderEnabledTag = true;
                foreach (var panel in panelList)
                {
                    panel.col.enabled = true;
                }
            }
        }
        
        /// <summary>
        /// Changes the target only when Prev shows the state has just changed: the soft
        /// torqueTiltSpring while tilting and the stiff torqueResetSpring while resetting. The
        /// runtime value then moves by torqueSpringStep, so going from 160 to 16 at step 2 takes 72
        /// ticks.
        /// </summary>
        private void SpringFixedUpdate() {
            if (state == GoodSeesawState.PRECHALLENGE)
            {
                return;
            }
            
            if (state == GoodSeesawState.TILT)
            {
                if (stateHistoryProperty.Prev == GoodSeesawState.RESET)
                {
                    torqueSpringTarget = torqueTiltSpring;
                }
            }
            else if (state == GoodSeesawState.RESET)
            {
                if (stateHistoryProperty.Prev == GoodSeesawState.TILT)
                {
                    torqueSpringTarget = torqueResetSpring;
                }
            }
            torqueSpringRuntime = Mathf.MoveTowards(torqueSpringRuntime, torqueSpringTarget, torqueSpringStep);
        }

        private void TorqueFixedUpdate() {
            if (state == GoodSeesawState.PRECHALLENGE)
            {
                return;
            }
            // Torque toward torqueAlignDir, scaled by the ramped spring and computed from the
            // current angular velocity with a predictTime of 0.05.
            var torque = PhysicsUtility.CalculateAlignmentDirection(rig.transform.up, torqueAlignDir, rig.angularVelocity, torqueSpringRuntime, predictTime: 0.05f);
            rig.AddTorque(torque, ForceMode.Force);
        }
        
        private void GravityZoneFixedUpdate() {
            if (state == GoodSeesawState.PRECHALLENGE)
            {
                return;
            }
            // Angle in degrees between the seesaw's up and world-up, the direction opposite to
            // gravity.
            gravityZoneAngle = Vector3.Angle(-gravityDirection, rig.transform.up);
            // Zones switch off above the threshold and back on below it; at exactly the threshold
            // the current setting is kept.
            if (gravityZoneEnableTag) {
                if (gravityZoneAngle > gravityZoneAngleThreshold) {
                    foreach (var panel in panelList) {
                        panel.gravityZone.gameObject.SetActive(false);
                    }
                    gravityZoneEnableTag = false;
                }
            }
            else {
                if (gravityZoneAngle < gravityZoneAngleThreshold) {
                    foreach (var panel in panelList) {
                        panel.gravityZone.gameObject.SetActive(true);
                    }
                    gravityZoneEnableTag = true;
                }
            }
        }

        /// <summary>
        /// With gravity zones on, friction moves toward the configured values and combines by
        /// average. With them off, it moves toward zero and combines by minimum, so the lower
        /// friction of the two touching materials applies. At step 0.08, going from 0 to 0.6 takes
        /// 8 ticks.
        /// </summary>
        private void FrictionFixedUpdate() {
            if (state == GoodSeesawState.PRECHALLENGE)
            {
                return;
            }
            if (gravityZoneEnableTag) {
                frictionCombineRuntime = PhysicMaterialCombine.Average;
                frictionStaticRuntime = Mathf.MoveTowards(frictionStaticRuntime, frictionStatic, frictionStep);
                frictionDynamicRuntime = Mathf.MoveTowards(frictionDynamicRuntime, frictionDynamic, frictionStep);
            }
            else {
                frictionCombineRuntime = PhysicMaterialCombine.Minimum;
                frictionStaticRuntime = Mathf.MoveTowards(frictionStaticRuntime, 0.0f, frictionStep);
                frictionDynamicRuntime = Mathf.MoveTowards(frictionDynamicRuntime, 0.0f, frictionStep);
            }
            foreach (var panel in panelList) {
                panel.col.material.frictionCombine = frictionCombineRuntime;
                panel.col.material.staticFriction = frictionStaticRuntime;
                panel.col.material.dynamicFriction = frictionDynamicRuntime;
            }
        }
        
        /// <summary>
        /// With a state value of 1, slot 1 of stateActiveFrames counts up and its inactive slot
        /// stays 0; the other slots reset active to 0 and count inactive up.
        /// </summary>
        private void TimeFixedUpdate() {
            for (int i = 0; i < stateInactiveFrames.Length; i++) {
                stateInactiveFrames[i] = (int)state == i ? 0 : stateInactiveFrames[i] + 1;
            }
            
            for (int i = 0; i < stateActiveFrames.Length; i++) {
                stateActiveFrames[i] = (int)state == i ? stateActiveFrames[i] + 1 : 0;
            }
        }

        /// <summary>
        /// Rebuilds the list of creatures touching the seesaw each tick, and raises
        /// bumpCollisionEnterTick to the newest StaticScene contact.
        /// </summary>
        private void CollisionInfoFixedUpdate()
        {
            cliffCreatureList.Clear();
            foreach (var kvp in collisionCollector.collisionInfoDict)
            {
                foreach (var collisionInfo in kvp.Value)
                {
                    if (collisionInfo.collider == null) continue;
                    if (collisionInfo.collider.gameObject.layer == LayerMask.NameToLayer("StaticScene"))
                    {
                        if (bumpCollisionEnterTick < collisionInfo.enterTick)
                        {
                            bumpCollisionEnterTick = collisionInfo.enterTick;
                        }
                    }
                    if (collisionInfo.collider.gameObject.layer == LayerMask.NameToLayer("Creature"))
                    {
                        // The Creature sits on a parent of the hit collider; a creature touching
                        // with several colliders is added once.
                        var creature = collisionInfo.collider.GetComponentInParent<Creature>();
                        if (creature != null && !cliffCreatureList.Contains(creature))
                        {
                            cliffCreatureList.Add(creature);
                        }
                    }
                }
            }
        }
        
        private void AngularVelocityFixedUpdate()
        {
            // Keeps the last value if the rigidbody is gone.
            if (!rig)
            {
                return;
            }
            rigAngularVelocityMag = rig.angularVelocity.magnitude;
        }
        
        /// <summary>
        /// A player slot is on a cliff when that player touches the seesaw and the tilt ratio
        /// exceeds creatureCliffThreshold. creatureCliffRatio keeps the largest mapped value: a 45°
        /// tilt gives a ratio of 0.5, then (0.5 - 0.2) / 0.8 = 0.375, so 37.5. Because the ratio
        /// depends only on tilt, every player on a cliff yields the same value. A null slot never
        /// matches cliffCreatureList, so it takes the off branch.
        /// </summary>
        private void CreatureCliffSoundFixedUpdate()
        {
            creatureCliffRatio = 0f;
            for (int i = 0; i < creatureList.Count; i++)
            {
                Creature cliffCreature = null;
                for (int j = 0; j < cliffCreatureList.Count; j++)
                {
                    if (creatureList[i] == cliffCreatureList[j])
                    {
                        cliffCreature = cliffCreatureList[j];
                        break;
                    }
                }
                if (cliffCreature != null && GetCliffyRatio() > creatureCliffThreshold)
                {
                    creatureCliffTag[i] = true;
                    creatureCliffTriggerStartTags[i] = true;
                    creatureCliffTriggerEndTags[i] = false;
                    creatureCliffRatio = Mathf.Max(creatureCliffRatio, Mathf.Clamp01((GetCliffyRatio() - creatureCliffThreshold) / (1f - creatureCliffThreshold)) * 100);
                }
                else
                {
                    creatureCliffTag[i] = false;
                    creatureCliffTriggerStartTags[i] = false;
                    creatureCliffTriggerEndTags[i] = true;
                    creatureCliffRatio = Mathf.Max(creatureCliffRatio, 0f);
                }
            }
        }

        /// <summary>
        /// Rotates the align direction in the plane of this object's own up and -right (not the
        /// rigidbody's): 0° gives up and 90° gives -right.
        /// </summary>
        public void SetAlignDirectionByAngle(float targetAngle)
        {
            float radians = targetAngle * Mathf.Deg2Rad;
            torqueAlignDir = Mathf.Cos(radians) * transform.up + Mathf.Sin(radians) * -transform.right;
        }

        /// <summary>
        /// Client side: enables the colliders on the first tick whatever the state, since clients
        /// do not run StateFixedUpdate.
        /// </summary>
        private void ClientColliderFixedUpdate()
        {
            if (!colliderEnabledTag)
            {
                colliderEnabledTag = true;
                foreach (var panel in panelList)
                {
                    panel.col.enabled = true;
                }
            }
        }

        /// <summary>
        /// Has an effect only when the seesaw waits for a challenge. Repeated calls do nothing, and
        /// StateFixedUpdate acts on the flag at the next server tick.
        /// </summary>
        public void StartChallenge()
        {
            if (!challengeWaitTag)
            {
                return;
            }
            if (challengeStartTag)
            {
                return;
            }
            challengeStartTag = true;
        }
        
        /// <summary>
        /// Tilt away from torqueAlignDir as a fraction of 90°: 18° gives 0.2, 90° gives 1, and
        /// upside down gives 2.
        /// </summary>
        private float GetCliffyRatio()
        {
            return Mathf.Acos(Vector3.Dot(rig.transform.up, torqueAlignDir)) * Mathf.Rad2Deg / 90;
        }

        #region Network

        /// <summary>
        /// Copies only the sound-related fields into a status allocated from the snapshot; state,
        /// spring and friction stay on the authority.
        /// </summary>
        public INetState CaptureState(SnapShot frameSnap) {
            GoodSeesawNetState goodSeesawNetState = frameSnap.AllocStatus(StatusType.Seesaw) as GoodSeesawNetState;
            goodSeesawNetState.bumpCollisionEnterTick = bumpCollisionEnterTick;
            goodSeesawNetState.rigAngularVelocityMag = rigAngularVelocityMag;
            goodSeesawNetState.creatureCliffRatio = creatureCliffRatio;
            for (int i = 0; i < 2; i++)
            {
                goodSeesawNetState.creatureCliffTriggerStartTags[i] = creatureCliffTriggerStartTags[i];
                goodSeesawNetState.creatureCliffTriggerEndTags[i] = creatureCliffTriggerEndTags[i];
            }
            return goodSeesawNetState;
        }

        /// <summary>
        /// Overwrites the local sound fields with the received values, in the same way as
        /// ApplyState.
        /// </summary>
        public override void RecvState(INetState targetNetState, int targetRemoteTick) {
            var goodSeesawNetState = targetNetState as GoodSeesawNetState;
            if (goodSeesawNetState.bumpCollisionEnterTick != bumpCollisionEnterTick)
            {
                bumpCollisionEnterTick = goodSeesawNetState.bumpCollisionEnterTick;
            }
            rigAngularVelocityMag = goodSeesawNetState.rigAngularVelocityMag;
            creatureCliffRatio = goodSeesawNetState.creatureCliffRatio;
            for (int i = 0; i < 2; i++)
            {
                creatureCliffTriggerStartTags[i] = goodSeesawNetState.creatureCliffTriggerStartTags[i];
                creatureCliffTriggerEndTags[i] = goodSeesawNetState.creatureCliffTriggerEndTags[i];
            }
        }

        public void ApplyState(INetState targetNetState, int targetRemoteTick) {
            var goodSeesawNetState = targetNetState as GoodSeesawNetState;
            if (goodSeesawNetState.bumpCollisionEnterTick != bumpCollisionEnterTick)
            {
                bumpCollisionEnterTick = goodSeesawNetState.bumpCollisionEnterTick;
            }
            rigAngularVelocityMag = goodSeesawNetState.rigAngularVelocityMag;
            creatureCliffRatio = goodSeesawNetState.creatureCliffRatio;
            for (int i = 0; i < 2; i++)
            {
                creatureCliffTriggerStartTags[i] = goodSeesawNetState.creatureCliffTriggerStartTags[i];
                creatureCliffTriggerEndTags[i] = goodSeesawNetState.creatureCliffTriggerEndTags[i];
            }
        }

        #endregion Network
    }
}
