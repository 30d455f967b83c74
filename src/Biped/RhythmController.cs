/*
 * Drives rhythm mode for one creature. Init stores the mode, creature, centre and beat list, and
 * makes each beat point back to this controller. Tick runs once per fixed step: it samples the
 * body position, updates the spotlight, score and beat states, maintains the foot trails, and
 * pushes the creature off walls and away from the other creature, in that order. Render runs once
 * per frame: it interpolates positionRuntime between the last two sampled positions, smooths the
 * ground normal, then renders each beat. Beats change the combo count through Combo.
 */
using PelbeRa.Decals;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Biped
{
    public class RhythmController : MonoBehaviour
    {
        public List<RhythmBeat> beatList = new List<RhythmBeat>();
        public RhythmMode rhythm;

        [NonSerialized]
        public Vector3 positionRuntime = Vector3.zero;
        [NonSerialized]
        public Vector3 positionTarget = Vector3.zero;
        [NonSerialized]
        public Vector3 positionLast = Vector3.zero;
        [NonSerialized]
        public Vector3 directionUp = Vector3.zero;

        public Light spotLight;

        public TempCounter scoreCounter;
        public Creature creature;

        [NonSerialized]
        public TrailRenderer[] activeTrails;
        [NonSerialized]
        public List<TrailRenderer>[] inactiveTrailLists;
        public RhythmCenter center;

        public int combo = 0;

        [NonSerialized]
        public RhythmBeatEvaluationType beatEvaluation = RhythmBeatEvaluationType.NONE;

        [NonSerialized]
        public int startScore = 0;
        [NonSerialized]
        public int currentBeat = 0;

        public void Init(RhythmMode r, Creature c, RhythmCenter cnt, List<RhythmBeat> bts)
        {
            rhythm = r;
            creature = c;
            center = cnt;
            // There are two slots, one per foot: index 0 matches creature.limbs[0] (named L) and
            // index 1 matches limbs[1] (named R).
            activeTrails = new TrailRenderer[2];
            inactiveTrailLists = new List<TrailRenderer>[2] { new List<TrailRenderer>(), new List<TrailRenderer>() };
            beatList = bts;
            InitBeats();
        }

        private void InitBeats()
        {
            for (int i = 0; i < beatList.Count; ++i)
                beatList[i].controller = this;
        }

        /// <summary>
        /// A success adds one to the combo and a failure resets it to 0.
        /// </summary>
        public void Combo(bool flag)
        {
            if(flag)
            {
                ++combo;

                int comboResult = combo;
            }
            else
            {
                combo = 0;
            }
        }

        public void Tick(int tickID)
        {
            // 위치 갱신
            UpdatePosition();

            // 상태 갱신
            UpdateState(tickID);

            // 발 트레일 갱신
            UpdateTrail(tickID);

            // 점프 갱신
            UpdateBounce(tickID);

            // 생물 간 밀기
            UpdateCreatureBounce(tickID);
        }

        public void UpdateCreatureBounce(int tickID)
        {
            // The push grows as the two creatures get closer. With a playerDistance of 2, a gap of
            // 1 gives a ratio of 0.5, and with a playerBounceRatio of 2 the boost is 2^1 = 2. The
            // force is then scaled by horizontal speed / 5, clamped to 1, so a standing creature
            // gets no push. It points away from the other creature.
            Creature otherCreature = rhythm.GetOtherCreature(creature);
            if (otherCreature)
            {
                Vector3 vec = otherCreature.ragdoll.corePart.rigidbody.position - creature.ragdoll.corePart.rigidbody.position;
                if (vec.magnitude < rhythm.playerDistance)
                {
                    float ratio = Mathf.Clamp01(Mathf.Abs(rhythm.playerDistance - vec.magnitude) / rhythm.playerDistance);
                    float boost = Mathf.Pow(2.0f, rhythm.playerBounceRatio * ratio);
                    float force = boost * rhythm.playerBounceForce;

                    Vector3 vv = creature.ragdoll.corePart.rigidbody.velocity;
                    vv.y = 0.0f;
                    vv = vv / 5.0f;

                    creature.localRagdoll.AddGroupForce(0, -vec.normalized * force * Mathf.Clamp01(vv.magnitude), ForceMode.Force);
                }
            }
        }


        /// <summary>
        /// Returns the frame gap from beat `from` to the next later beat of the given type, or -1
        /// if there is none. For example, inputs at frames 300 and 360 give 60. `from` must be a
        /// valid index.
        /// </summary>
        public int GetNextBeatTime(int from, RhythmBeatTargetType type)
        {
            int nextBeatFrame = -1;

            for (int i = from + 1; i < beatList.Count; ++i)
                if (beatList[i].targetType == type)
                {
                    nextBeatFrame = beatList[i].inputFrame - beatList[from].inputFrame;
                    break;
                }

            return nextBeatFrame;
        }

        public void UpdatePosition()
        {
            Rigidbody center = creature.ragdoll.corePart.rigidbody;

            positionLast = positionTarget;
            // The sampled height is capped at 6, so the decals and light do not follow high jumps.
            positionTarget = new Vector3(center.transform.position.x, Mathf.Min(center.transform.position.y, 6.0f), center.transform.position.z);
        }

        public void UpdateBounce(int tickID)
        {
            if (creature)
            {
                Vector3 position = creature.ragdoll.corePart.position;
                Vector3 velocity = creature.ragdoll.corePart.velocity;

                // The ray runs horizontally from the body toward the world origin, only as far as
                // the origin, and counts trigger colliders on wallLayer. No hit means no wall
                // force and no speed cap.
                Vector3 forwardVector = -position;
                forwardVector.y = 0.0f;
                forwardVector = forwardVector.normalized;

                velocity.y = 0.0f;

                RaycastHit hResult;
                if (Physics.Raycast(position, forwardVector, out hResult, position.magnitude, rhythm.wallLayer, QueryTriggerInteraction.Collide))
                {
                    Vector3 positionDelta = position - hResult.point;
                    positionDelta.y = 0.0f;

                    // The force follows a quarter sine of the distance to the hit point. It is
                    // wallBounceMinForce at distance 0 and reaches wallBounceForce at wallDistance
                    // or beyond, never dropping below the minimum.
                    float ratio = Mathf.Clamp01(Mathf.Abs(positionDelta.magnitude) / rhythm.wallDistance);
                    float forceFAxis = Mathf.Max(rhythm.wallBounceMinForce, Mathf.Sin(ratio * Mathf.PI * 0.5f) * rhythm.wallBounceForce);

                    // The cross product with down gives a horizontal direction along the wall. It
                    // is flipped when it points more than 90 degrees away from the reflected
                    // velocity, so the tangent push follows the creature's sliding direction.
                    Vector3 newForwardNormalized = Vector3.Cross(-hResult.normal.normalized, Vector3.down);
                    Vector3 newForceF = Vector3.Reflect(velocity, -hResult.normal.normalized);
                    float angle = Mathf.Acos(Vector3.Dot(newForceF.normalized, newForwardNormalized));
                    newForwardNormalized = angle < Mathf.PI * 0.5f ? newForwardNormalized : -newForwardNormalized;

                    creature.localRagdoll.AddGroupForce(0, -hResult.normal * forceFAxis + newForwardNormalized.normalized * rhythm.wallTangentForce, ForceMode.Force);
                    
                    // Speed is clamped to playerMaxVelocity only on ticks when the wall ray hits.
                    if(creature.localRagdoll.Velocity.magnitude > rhythm.playerMaxVelocity)
                        creature.localRagdoll.Velocity = creature.localRagdoll.Velocity.normalized * rhythm.playerMaxVelocity;
                }
            }
        }

        public void UpdateTrail(int tickID)
        {
            if (creature)
            {
                ActiveTrailUpdate();
                InactiveTrailUpdate();
            }
        }

        private void ActiveTrailUpdate()
        {
            for (int i = 0; i < 2; ++i)
            {
                // While a foot is landed its trail follows the foot. When the foot lifts, the
                // trail is retired to the inactive list, so the next landing starts a new trail
                // object.
                if (creature.limbs[i].groundChecker.contactType == GroundCheckerContactType.LAND)
                {
                    if (activeTrails[i] == null)
                    {
                        GameObject tObj = Instantiate(rhythm.trailPrefab, creature.limbs[i].footRig.transform.position + rhythm.trailOffset, Quaternion.identity);
                        tObj.name = "Trail " + (i == 0 ? "L" : "R");
                        activeTrails[i] = tObj.GetComponent<TrailRenderer>();
                    }

                    Vector3 hitPos = creature.limbs[i].footRig.transform.position + rhythm.trailOffset;

                    activeTrails[i].transform.position = hitPos;
                }
                else
                {
                    if (activeTrails[i] != null)
                    {
                        inactiveTrailLists[i].Add(activeTrails[i]);
                        activeTrails[i] = null;
                    }
                }
            }
        }

        private void InactiveTrailUpdate()
        {
            for (int i = 0; i < 2; ++i)
            {
                for (int j = 0; j < inactiveTrailLists[i].Count; ++j)
                {
                    // Retired trails shorten by timeFade on each tick. Those that reach 0 are
                    // destroyed, then removed after the loop so indices do not shift
                    // mid-iteration. Unity defers Destroy, so the time check in RemoveAll still
                    // works.
                    inactiveTrailLists[i][j].time = Mathf.Max(0.0f, inactiveTrailLists[i][j].time - rhythm.timeFade);
                    if (inactiveTrailLists[i][j].time <= 0.0f)
                        Destroy(inactiveTrailLists[i][j].gameObject);
                }

                inactiveTrailLists[i].RemoveAll((iT) => { return iT.time <= 0.0f; });
            }
        }

        public void Render(float deltaTime, float mix)
        {
            // mix blends the two latest fixed-step samples. For example, a mix of 0.25 places the
            // decals a quarter of the way from positionLast to positionTarget.
            positionRuntime = Vector3.Lerp(positionLast, positionTarget, mix);

            RaycastHit hResult;
            // directionUp moves 30% toward the Default-layer ground normal on each render. If the
            // ray misses within 100 units, the previous normal is kept.
            if (Physics.Raycast(positionRuntime, Vector3.down, out hResult, 100.0f, (1 << LayerMask.NameToLayer("Default"))))
            {
                directionUp = Vector3.Slerp(directionUp, hResult.normal, 0.3f);
            }

            for (int i = 0; i < beatList.Count; ++i)
                beatList[i].Render();
        }

        public void UpdateState(int tickID)
        {
            // The spotlight follows the body at a height of 20, closing 20% of the gap on each
            // tick.
            Vector3 targetLightPosition = new Vector3(creature.ragdoll.corePart.rigidbody.transform.position.x, 20.0f, creature.ragdoll.corePart.rigidbody.transform.position.z);
            if (spotLight)
            {
                spotLight.transform.position = Vector3.Lerp(spotLight.transform.position, targetLightPosition, 0.2f);
            }

            if (scoreCounter != null)
            {
                // The score counter is reset to startScore whenever it differs.
                if (startScore != scoreCounter.count)
                {
                    scoreCounter.Set(startScore);
                }
            }

            // Beat counters advance after the other updates in this method, once per tick.
            for (int i = 0; i < beatList.Count; ++i)
                beatList[i].UpdateState();
        }
    }
}
