/*
 * Drives per-foot ground visuals for a two-legged creature. It sizes a ground-normal helper under
 * each foot from that foot's downward raycast distance, turns footprint indentation on or off, and
 * plays skate, landing and footstep particle effects that match the surface material under the
 * feet. Init builds every particle system up front: one per material for skate and landing, and
 * one per material per foot for footsteps. Each is parented under this object, and the material
 * variants start stopped. Tick is skipped once the creature is dead; it first swaps the active
 * effects when a foot's contact material changes, then plays landing or footstep bursts. Render
 * updates sizes and indentation every frame and emits skate particles.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureFootPrint : CreatureBehaviourComponent
    {
        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_CreatureFootPrint; }
        }

        /// <summary>
        /// Two entries, indexed by limb 0 and 1; Init replaces the array and fills each entry with
        /// a component added to that foot's rig.
        /// </summary>
        private NormalInfoVirtualObject[] footNormalInfos = new NormalInfoVirtualObject[2];

        private CreatureLandRaycast landRaycast;
        /// <summary>
        /// Multiplier on the curve output in Render; with a curve value of 1, a foot's normal-info
        /// size becomes 2 by 2.
        /// </summary>
        public float maxGroundSize = 2;
        /// <summary>
        /// Raycast distance that maps to the end of distanceSizeCurve; Render divides by it, so
        /// keep it nonzero.
        /// </summary>
        public float maxDistance = 0.5f;
        public AnimationCurve distanceSizeCurve;
        /// <summary>
        /// Init overwrites this array with the IndentObject found on each foot rig, so values set
        /// in the inspector are replaced.
        /// </summary>
        [Header("Indent")]
        public IndentObject[] indentObjects;
        [Header("SakteEffect")]
        public GameObject runEffectPrefab;
        public GameObject runEffectPrefab_MUD;
        public GameObject runEffectPrefab_STEEL;
        public GameObject runEffectPrefab_SAND;
        public GameObject runEffectPrefab_GLASS;
        public GameObject runEffectPrefab_WOOD;
        public GameObject runEffectPrefab_SNOW;
        public GameObject runEffectPrefab_STONE;

        public int maxEmitCount;
        public AnimationCurve countOverSpeed;
        /// <summary>
        /// Speed at which countOverSpeed is sampled at 1; higher speeds clamp there. It divides the
        /// speed, so keep it nonzero.
        /// </summary>
        public float speedThrehold;
        /// <summary>
        /// Slot order matches the prefab list above; a slot stays null when its prefab is unset.
        /// </summary>
        private ParticleSystem[] runEffects = new ParticleSystem[8];
        /// <summary>
        /// Skate effect currently in use; FootEffectUpdate switches it to match the latest foot
        /// material.
        /// </summary>
        private ParticleSystem runEffect;

        [Header("Fall Down Effect")]
        public GameObject landEffectPrefab;
        public GameObject landEffectPrefab_MUD;
        public GameObject landEffectPrefab_STEEL;
        public GameObject landEffectPrefab_SAND;
        public GameObject landEffectPrefab_GLASS;
        public GameObject landEffectPrefab_WOOD;
        public GameObject landEffectPrefab_SNOW;
        public GameObject landEffectPrefab_STONE;
    
        /// <summary>
        /// Minimum drop, in world units, from the highest airborne foot midpoint to the landing
        /// point before the landing effect plays.
        /// </summary>
        public float landEffectMinHeight = 2.0f;
        /// <summary>
        /// Landing effect currently in use; it uses the same slot layout and switching as
        /// runEffect.
        /// </summary>
        private ParticleSystem landEffect;
        private ParticleSystem[] landEffects = new ParticleSystem[8];

        [Header("Walk Foot Effect")]
        public GameObject footLandEffectPrefab;
        /// <summary>
        /// Per-foot footstep effect currently in use, pointing into one of the per-material arrays
        /// below.
        /// </summary>
        private ParticleSystem[] walkEffects = new ParticleSystem[2];
        public GameObject footLandEffectPrefab_MUD;
        private ParticleSystem[] footLandEffects_MUD = new ParticleSystem[2];
        public GameObject footLandEffectPrefab_STEEL;
        private ParticleSystem[] footLandEffects_STEEL = new ParticleSystem[2];
        public GameObject footLandEffectPrefab_SAND;
        private ParticleSystem[] footLandEffects_SAND = new ParticleSystem[2];
        public GameObject footLandEffectPrefab_GLASS;
        private ParticleSystem[] footLandEffects_GLASS = new ParticleSystem[2];
        public GameObject footLandEffectPrefab_WOOD;
        private ParticleSystem[] footLandEffects_WOOD = new ParticleSystem[2];
        public GameObject footLandEffectPrefab_SNOW;
        private ParticleSystem[] footLandEffects_SNOW = new ParticleSystem[2];
        public GameObject footLandEffectPrefab_STONE;
        private ParticleSystem[] footLandEffects_STONE = new ParticleSystem[2];
        /// <summary>
        /// Per-foot fallback footstep effects built from footLandEffectPrefab.
        /// </summary>
        private ParticleSystem[] footLandEffects_ALL = new ParticleSystem[2];
        /// <summary>
        /// Last material seen per foot; a change triggers the effect swap in FootEffectUpdate.
        /// </summary>
        private BipedMaterialState[] footMaterialState = new BipedMaterialState[2];

        /// <summary>
        /// While airborne, holds the highest foot-midpoint height reached; while grounded, holds
        /// the current height. LandEffectTick compares the two.
        /// </summary>
        private float lastLandPosY;

        /// <summary>
        /// Maps a material to its runEffects slot. GRASS reads slot 4, which Init fills from the
        /// _GLASS prefab, while GLASS and any other unlisted state fall to slot 0. The result is
        /// null when that slot's prefab was unset, and FootEffectUpdate then falls back to slot 0.
        /// </summary>
        public ParticleSystem GetSkateEffect(BipedMaterialState state)
        {
            switch(state)
            {
                case BipedMaterialState.GRASS:
                    return runEffects[4];
                case BipedMaterialState.MUD:
                    return runEffects[1];
                case BipedMaterialState.SAND:
                    return runEffects[3];
                case BipedMaterialState.ALL:
                    return runEffects[0];
                case BipedMaterialState.STEEL:
                    return runEffects[2];
                case BipedMaterialState.WOODS:
                    return runEffects[5];
                case BipedMaterialState.SNOW:
                    return runEffects[6];
                case BipedMaterialState.STONE:
                    return runEffects[7];
                default:
                    return runEffects[0];
            }
        }

        /// <summary>
        /// Same material-to-slot mapping as GetSkateEffect, applied to landEffects.
        /// </summary>
        public ParticleSystem GetLandEffect(BipedMaterialState state)
        {
            switch (state)
            {
                case BipedMaterialState.GRASS:
                    return landEffects[4];
                case BipedMaterialState.MUD:
                    return landEffects[1];
                case BipedMaterialState.SAND:
                    return landEffects[3];
                case BipedMaterialState.ALL:
                    return landEffects[0];
                case BipedMaterialState.STEEL:
                    return landEffects[2];
                case BipedMaterialState.WOODS:
                    return landEffects[5];
                case BipedMaterialState.SNOW:
                    return landEffects[6];
                case BipedMaterialState.STONE:
                    return landEffects[7];
                default:
                    return landEffects[0];
            }
        }

        /// <summary>
        /// Footstep lookup for one foot; limb must be 0 or 1. GRASS reads the array built from the
        /// _GLASS prefab, and unlisted states use the fallback array. Returns null for materials
        /// whose prefab was unset.
        /// </summary>
        public ParticleSystem GetFootWalkEffect(BipedMaterialState state,int limb) {
            switch (state) {
                case BipedMaterialState.GRASS:
                    return footLandEffects_GLASS[limb];
                case BipedMaterialState.MUD:
                    return footLandEffects_MUD[limb];
                case BipedMaterialState.SAND:
                    return footLandEffects_SAND[limb];
                case BipedMaterialState.ALL:
                    return footLandEffects_ALL[limb];
                case BipedMaterialState.STEEL:
                    return footLandEffects_STEEL[limb];
                case BipedMaterialState.WOODS:
                    return footLandEffects_WOOD[limb];
                case BipedMaterialState.SNOW:
                    return footLandEffects_SNOW[limb];
                case BipedMaterialState.STONE:
                    return footLandEffects_STONE[limb];
                default:
                    return footLandEffects_ALL[limb];
            }
        }

        /// <summary>
        /// Requires creature.limbs to hold at least two limbs with foot rigs, and
        /// creature.landRaycast to be set before Render runs.
        /// </summary>
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            footNormalInfos = new NormalInfoVirtualObject[2];

            indentObjects = new IndentObject[2];
            landRaycast = creature.landRaycast;

            for (int i = 0; i < 2; i++)
            {
                // Adds a new component each time Init runs rather than reusing an existing one.
                footNormalInfos[i] = creature.limbs[i].footRig.gameObject.AddComponent<NormalInfoVirtualObject>();
                indentObjects[i] = creature.limbs[i].footRig.gameObject.GetComponent<IndentObject>();
            }

            if (runEffectPrefab != null)
            {
                // The base instance keeps whatever play state the prefab has, while each material
                // variant is stopped right away so only the active effect runs.
                runEffects[0] = GameObject.Instantiate(runEffectPrefab).GetComponent<ParticleSystem>();
                runEffects[0].transform.parent = transform;

                if (runEffectPrefab_MUD)
                {
                    runEffects[1] = GameObject.Instantiate(runEffectPrefab_MUD).GetComponent<ParticleSystem>();
                    runEffects[1].transform.parent = transform;
                    runEffects[1].Stop();
                }
                if (runEffectPrefab_STEEL)
                {
                    runEffects[2] = GameObject.Instantiate(runEffectPrefab_STEEL).GetComponent<ParticleSystem>();
                    runEffects[2].transform.parent = transform;
                    runEffects[2].Stop();
                }
                if (runEffectPrefab_SAND)
                {
                    runEffects[3] = GameObject.Instantiate(runEffectPrefab_SAND).GetComponent<ParticleSystem>();
                    runEffects[3].transform.parent = transform;
                    runEffects[3].Stop();
                }
                if (runEffectPrefab_GLASS)
                {
                    runEffects[4] = GameObject.Instantiate(runEffectPrefab_GLASS).GetComponent<ParticleSystem>();
                    runEffects[4].transform.parent = transform;
                    runEffects[4].Stop();
                }
                if (runEffectPrefab_WOOD) {
                    runEffects[5] = GameObject.Instantiate(runEffectPrefab_WOOD).GetComponent<ParticleSystem>();
                    runEffects[5].transform.parent = transform;
                    runEffects[5].Stop();
                }
                if (runEffectPrefab_SNOW) {
                    runEffects[6] = GameObject.Instantiate(runEffectPrefab_SNOW).GetComponent<ParticleSystem>();
                    runEffects[6].transform.parent = transform;
                    runEffects[6].Stop();
                }
                if (runEffectPrefab_STONE) {
                    runEffects[7] = GameObject.Instantiate(runEffectPrefab_STONE).GetComponent<ParticleSystem>();
                    runEffects[7].transform.parent = transform;
                    runEffects[7].Stop();
                }

                // Starts on the base effect; FootEffectUpdate swaps it when the material changes.
                runEffect = runEffects[0];
            }

            // Landing effects follow the same pattern and slot order as the skate effects.
            if (landEffectPrefab != null)
            {
                landEffects[0] = GameObject.Instantiate(landEffectPrefab).GetComponent<ParticleSystem>();
                landEffects[0].transform.parent = transform;

                if (landEffectPrefab_MUD)
                {
                    landEffects[1] = GameObject.Instantiate(landEffectPrefab_MUD).GetComponent<ParticleSystem>();
                    landEffects[1].transform.parent = transform;
                    landEffects[1].Stop();
                }

                if (landEffectPrefab_STEEL)
                {
                    landEffects[2] = GameObject.Instantiate(landEffectPrefab_STEEL).GetComponent<ParticleSystem>();
                    landEffects[2].transform.parent = transform;
                    landEffects[2].Stop();
                }

                if (landEffectPrefab_SAND)
                {
                    landEffects[3] = GameObject.Instantiate(landEffectPrefab_SAND).GetComponent<ParticleSystem>();
                    landEffects[3].transform.parent = transform;
                    landEffects[3].Stop();
                }

                if (landEffectPrefab_GLASS)
                {
                    landEffects[4] = GameObject.Instantiate(landEffectPrefab_GLASS).GetComponent<ParticleSystem>();
                    landEffects[4].transform.parent = transform;
                    landEffects[4].Stop();
                }
                if (landEffectPrefab_WOOD) {
                    landEffects[5] = GameObject.Instantiate(landEffectPrefab_WOOD).GetComponent<ParticleSystem>();
                    landEffects[5].transform.parent = transform;
                    landEffects[5].Stop();
                }
                if (landEffectPrefab_SNOW) {
                    landEffects[6] = GameObject.Instantiate(landEffectPrefab_SNOW).GetComponent<ParticleSystem>();
                    landEffects[6].transform.parent = transform;
                    landEffects[6].Stop();
                }
                if (landEffectPrefab_STONE) {
                    landEffects[7] = GameObject.Instantiate(landEffectPrefab_STONE).GetComponent<ParticleSystem>();
                    landEffects[7].transform.parent = transform;
                    landEffects[7].Stop();
                }

                landEffect = landEffects[0];
            }

            if (footLandEffectPrefab != null) {
                // Each foot gets its own instance of every footstep variant, so both feet can play
                // at their own positions in the same tick.
                for (int i = 0; i < 2; i++) {
                    // Matches the starting walkEffects choice, so FootEffectUpdate swaps only once
                    // a foot reports a different material.
                    footMaterialState[i] = BipedMaterialState.ALL;
                    footLandEffects_ALL[i] = GameObject.Instantiate(footLandEffectPrefab).GetComponent<ParticleSystem>();
                    footLandEffects_ALL[i].transform.parent = transform;



                    if (footLandEffectPrefab_MUD) {
                        footLandEffects_MUD[i] = GameObject.Instantiate(footLandEffectPrefab_MUD).GetComponent<ParticleSystem>();
                        footLandEffects_MUD[i].transform.parent = transform;
                        footLandEffects_MUD[i].Stop();
                    }

                    if (footLandEffectPrefab_STEEL) {
                        footLandEffects_STEEL[i] = GameObject.Instantiate(footLandEffectPrefab_STEEL).GetComponent<ParticleSystem>();
                        footLandEffects_STEEL[i].transform.parent = transform;
                        footLandEffects_STEEL[i].Stop();
                    }

                    if (footLandEffectPrefab_GLASS) {
                        footLandEffects_GLASS[i] = GameObject.Instantiate(footLandEffectPrefab_GLASS).GetComponent<ParticleSystem>();
                        footLandEffects_GLASS[i].transform.parent = transform;
                        footLandEffects_GLASS[i].Stop();
                    }

                    if (footLandEffectPrefab_SAND) {
                        footLandEffects_SAND[i] = GameObject.Instantiate(footLandEffectPrefab_SAND).GetComponent<ParticleSystem>();
                        footLandEffects_SAND[i].transform.parent = transform;
                        footLandEffects_SAND[i].Stop();
                    }
                    if (footLandEffectPrefab_WOOD) {
                        footLandEffects_WOOD[i] = GameObject.Instantiate(footLandEffectPrefab_WOOD).GetComponent<ParticleSystem>();
                        footLandEffects_WOOD[i].transform.parent = transform;
                        footLandEffects_WOOD[i].Stop();
                    }
                    if (footLandEffectPrefab_SNOW) {
                        footLandEffects_SNOW[i] = GameObject.Instantiate(footLandEffectPrefab_SNOW).GetComponent<ParticleSystem>();
                        footLandEffects_SNOW[i].transform.parent = transform;
                        footLandEffects_SNOW[i].Stop();
                    }
                    if (footLandEffectPrefab_STONE) {
                        footLandEffects_STONE[i] = GameObject.Instantiate(footLandEffectPrefab_STONE).GetComponent<ParticleSystem>();
                        footLandEffects_STONE[i].transform.parent = transform;
                        footLandEffects_STONE[i].Stop();
                    }
                    walkEffects[i] = footLandEffects_ALL[i];
                }

            }
        }

        /// <summary>
        /// Emits only while both feet touch PlayerWalk ground and the synced body state is SQUAT.
        /// </summary>
        public void SkateEffectRender()
        {
            // Null when runEffectPrefab was unset.
            if (runEffect == null)
                return;

            if (creature.limbs[0].groundChecker.contactType == External.CollisionMask.Type.PlayerWalk &&
                creature.limbs[1].groundChecker.contactType == External.CollisionMask.Type.PlayerWalk &&
                creature.motion.body.syncStateInt == (int)CreatureGoodMotionState.SQUAT)
            {
                // Centres the emitter between the two feet.
                runEffect.transform.position = (creature.limbs[0].footPart.transform.position + creature.limbs[1].footPart.transform.position) / 2;
                // Example: a velocity magnitude of 3 with speedThrehold 6 gives ratio 0.5; if
                // countOverSpeed(0.5) is 0.4 and maxEmitCount is 10, emitCount truncates 4.0 to 4.
                // Speeds at or above the threshold clamp to ratio 1.
                float speedRatio = Mathf.Min(creature.ragdoll.localRagdoll.Velocity.magnitude / speedThrehold, 1.0f);
                int emitCount = (int)(countOverSpeed.Evaluate(speedRatio) * maxEmitCount);
                // Orientation follows velocity only when particles are emitted; otherwise the
                // previous facing is kept.
                if (emitCount > 0)
                    runEffect.transform.forward = (creature.ragdoll.localRagdoll.Velocity).normalized;

                // Emits once per Render call, so the particle count applies per frame rather than
                // per second.
                runEffect.Emit(emitCount);
            }
        }

        /// <summary>
        /// Called from Tick after FootEffectUpdate, so landEffect and walkEffects already match the
        /// current materials.
        /// </summary>
        public void LandEffectTick()
        {
            bool isPlay = false;
            if (landEffect != null)
            {
                //计算跳跃高度，落地时播放落地特效
                if (!creature.limbs[0].groundChecker.IsLand() && !creature.limbs[1].groundChecker.IsLand())
                {
                    Vector3 playerPos = (creature.limbs[0].footPart.transform.position + creature.limbs[1].footPart.transform.position) / 2;

                    // Only rises, so it records the peak of the jump rather than the current
                    // height.
                    if (playerPos.y > lastLandPosY)
                    {
                        lastLandPosY = playerPos.y;
                    }
                }
                else
                {
                    // Runs on every grounded tick, including the first one after a jump; either
                    // foot reporting land counts as grounded.
                    landEffect.transform.position = (creature.limbs[0].footPart.transform.position + creature.limbs[1].footPart.transform.position) / 2;
                    float playerPosy = landEffect.transform.position.y;
                    // Example: a peak of 5.5 and a landing height of 3.0 give a drop of 2.5, above
                    // the default 2.0, so the effect plays; a 1.5 drop does not.
                    if (lastLandPosY - playerPosy > landEffectMinHeight)
                    {
                        landEffect.Play();
                        isPlay = true;
                    }
                    // Resets the reference to ground height on each grounded tick, so the next
                    // jump measures from where it took off.
                    lastLandPosY = landEffect.transform.position.y;
                }
            }
            //没有播放时需要单独播脚步特效
            if(!isPlay) {
                // Each foot plays its footstep at its own position; a landing effect played this
                // tick suppresses both.
                for (int i = 0; i < 2; i++) {
                    if (creature.limbs[i].groundChecker.JustLand() && walkEffects[i] != null) {
                        walkEffects[i].transform.position = creature.limbs[i].footPart.transform.position;
                        walkEffects[i].Play();
                    }
                }
            }
        }


        /// <summary>
        /// Runs every rendered frame, unlike Tick, and is not skipped on death; indentation is
        /// turned off below instead.
        /// </summary>
        public override void Render(float deltaTime, float mix)
        {
            for (int i = 0; i < 2; i++)
            {
                // Example: a raycast distance of 0.25 with maxDistance 0.5 gives ratio 0.5; if
                // distanceSizeCurve(0.5) is 0.8, size is 0.8 × 2 = 1.6 on both axes.
                float distanceRatio = Mathf.Clamp(landRaycast.limbs[i].landRaycastHit.distance / maxDistance, 0, 1);
                float size = distanceSizeCurve.Evaluate(distanceRatio) * maxGroundSize;
                if (footNormalInfos[i] != null)
                    footNormalInfos[i].size = Vector2.one * size;

                if (indentObjects[i] != null)
                {
                    // Indentation draws only on PlayerWalk contact away from glass, and only while
                    // the creature is alive.
                    if (creature.limbs[i].groundChecker.contactType == External.CollisionMask.Type.PlayerWalk && !IsGlassMat(creature.limbs[i])) {
                        indentObjects[i].needDraw = !creature.creatureStatus.isDead;
                    }
                    else {
                        indentObjects[i].needDraw = false;
                    }
                }
            }

            // Skate particles are emitted here rather than in Tick, so they follow the rendered
            // foot positions.
            SkateEffectRender();
        }

        private bool IsGlassMat(CreatureLimb limb) {
            return limb.groundChecker.contactBipedMaterialState == BipedMaterialState.GLASS;
        }

        /// <summary>
        /// Stops all tick-driven effects once the creature is dead. Material swaps run before
        /// LandEffectTick so the matching effect plays.
        /// </summary>
        public override void Tick(int tickID)
        {
            if (creature.creatureStatus.isDead)
                return;
            FootEffectUpdate();
            LandEffectTick();
        }

        /// <summary>
        /// For each foot whose material changed since the last tick, stops the old effects and
        /// picks new ones, falling back to the base entries when a material has no instance.
        /// </summary>
        public void FootEffectUpdate() {
            for (int i = 0; i < 2; i++) {
                if (creature.limbs[i].groundChecker.contactBipedMaterialState != footMaterialState[i]) {
                    footMaterialState[i] = creature.limbs[i].groundChecker.contactBipedMaterialState;
                    // Unity's object-to-bool conversion treats destroyed objects as false, as well
                    // as null.
                    if (walkEffects[i]) {
                        walkEffects[i].Stop();
                    }
                    ParticleSystem footWalkEffect = GetFootWalkEffect(creature.limbs[i].groundChecker.contactBipedMaterialState, i);
                    if (footWalkEffect) {
                        walkEffects[i] = footWalkEffect;
                    }
                    else {
                        walkEffects[i] = footLandEffects_ALL[i];
                    }
                    // runEffect and landEffect are shared by both feet, so when both feet change
                    // in the same tick, the second foot's material wins.
                    if (runEffect) {
                        runEffect.Stop();
                    }
                    ParticleSystem skateEffect = GetSkateEffect(footMaterialState[i]);
                    if (skateEffect) {
                        runEffect = skateEffect;
                    }
                    else {
                        runEffect = runEffects[0];
                    }
                    if (landEffect) {
                        landEffect.Stop();
                    }
                    ParticleSystem landEffectState = GetLandEffect(footMaterialState[i]);
                    if (landEffectState) {
                        landEffect = landEffectState;
                    }
                    else {
                        landEffect = landEffects[0];
                    }

                }
            }
        }
    }
}
