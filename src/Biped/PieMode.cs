/*
 * Runs a game where creatures knock a pie around an arena and score when it strikes scoring
 * terrain, advanced once per tick through Tick. On start the pie gets a horizontal impulse in a
 * random direction. Contacts the pie reports go through a shared cooldown. A creature hit changes
 * the pie's material to that creature's side and pushes it along the contact normal. A terrain hit
 * adds that terrain's points to the side matching the pie's current material. Creatures strike
 * with a two-stick tap gesture that pulses a sphere on their core and fires an explosion simulator
 * that follows them. Pie speed is capped and both scores are written to UI text every tick.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Biped
{
    public class PieMode : LevelMode
    {
        public Pie pie;
        /// <summary>
        /// One entry per creature passed to AddPlayer. Every per-creature dictionary below is
        /// filled for it there and read by index each tick.
        /// </summary>
        public List<Creature> player = new List<Creature>();

        private Dictionary<Creature, GameObject> playerImpact = new Dictionary<Creature, GameObject>();

        /// <summary>
        /// TickID of each creature's last impact. It is preset to 0 in AddPlayer, so every player
        /// is present from the start.
        /// </summary>
        private Dictionary<Creature, int> playerCDRecord = new Dictionary<Creature, int>();

        /// <summary>
        /// Ticks after a handled pie contact during which further creature or terrain contacts are
        /// ignored.
        /// </summary>
        public int resolveSafeFrame = 60;
        public int cdFrame = 4;

        public float initialImpulseForce = 2f;
        public float hitImpulseForce = 3f;
        /// <summary>
        /// Hit impulses are added only while the pie's speed is below this value.
        /// </summary>
        public float hitImpulseThrehold = 10f;

        public float pieGroundHeight = 0.106f;

        private Dictionary<Creature, SphereCollider> playerCollider = new Dictionary<Creature, SphereCollider>();
        private Dictionary<Creature, TempExplosionSimulator> playerExplode = new Dictionary<Creature, TempExplosionSimulator>();
        public GameObject snowBallPrefab;

        private List<Collider> staticSceneCollider = new List<Collider>();

        public float playerMaxRadius = 2f;

        public float playerMinRadius = 0f;

        public float minPieSize = 1f;

        private float maxPieSize = 1f;

        private float originalYSize = 1f;

        private PieModeState state = PieModeState.Before_Play;
        private int[] pieModeStateFrame = new int[4];

        public Material blueMat;
        public Material redMat;

        /// <summary>
        /// Left at 0 here unless set in the scene. With 0, the first tick's counter of 1 already
        /// starts the contest.
        /// </summary>
        public int gameBeforePlayFrame;
        public int gameOutOfPlayFrame = 60;

        public float pieMaxSpeed = 5f;

        public Text scoreATxt;
        public Text scoreBTxt;

        private int scoreA = 0;
        private int scoreB = 0;

        int impulseDurationFrame = 30;
        int stayDurationFrame = 30;

        public TempExplosionSimulator explodeSimulator;
        public GameObject obstacleCollection;

        CollisionCollector collisionHandler;
        CollisionCollector wallCollisionHandler;

        private Dictionary<Creature, int[]> playerTapThreholdFrame = new Dictionary<Creature, int[]>();
        private int tapThreholdFrame = 25;

        Creature lastHitCreature;

        /// <summary>
        /// Counts down every tick and may go negative. A contact is handled only when it is at or
        /// below 0.
        /// </summary>
        int safeFrame = 0;

        private Collider lastCountScoreCollider;
        private int decalIndex;

        /// <summary>
        /// Finds the pie's collision collector and the obstacle colliders that impact spheres must
        /// pass through, and records the pie's starting X and Y scale. Returns false when the base
        /// setup fails.
        /// </summary>
        public override bool Initialize(Level l)
        {
            if (base.Initialize(l) == false)
            {
                return false;
            }
            collisionHandler = pie.GetComponentInChildren<CollisionCollector>();
            staticSceneCollider = new List<Collider>(obstacleCollection.GetComponentsInChildren<Collider>());
            maxPieSize = pie.transform.localScale.x;
            originalYSize = pie.transform.localScale.y;

            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELevelStart, OnLevelStart);

            return true;
        }

        void OnLevelStart(System.Object ev)
        {
        }

        /// <summary>
        /// Handles the pie's collected contacts. The first creature or scoring-terrain contact
        /// found while the cooldown has run out is handled and ends the method. If none qualifies,
        /// the pie is pushed along the normal of the last contact visited.
        /// </summary>
        public void UpdatePieCollision()
        {
            safeFrame--;
            var normalVec = Vector3.zero;
            if (collisionHandler.CollectCount > 0)
            {
                foreach (KeyValuePair<Collider, List<CollisionInfo>> kv in collisionHandler.collisionInfoDict)
                {
                    for (int i = 0; i < kv.Value.Count; i++)
                    {
                        normalVec = kv.Value[i].normal;
                        var creature = kv.Value[i].collider.GetComponentInParent<Creature>();
                        // A creature contact during the cooldown falls to the terrain check below,
                        // which then looks for PieScore on the creature's collider.
                        if (creature != null && safeFrame <= 0)
                        {
                            safeFrame = resolveSafeFrame;
                            lastHitCreature = creature;
                            creature.vibration.Vibrate(30, 0.5f, 30, 0.5f, VibrationPriority.MEDIUM);
                            var flash = pie.GetComponentInChildren<SimpleDisplayEmissionColorFlash>();

                            // A creature whose tag contains "Boy" turns the pie blue; any other
                            // creature turns it red. CountScore reads this choice back through the
                            // material name.
                            pie.GetComponentInChildren<MeshRenderer>().material = creature.tag.Contains("Boy") ? blueMat : redMat;
                            AddImpulse(normalVec);
                            flash.Flash();

                            return;
                        }
                        else
                        {
                            var terrain = kv.Value[i].collider.GetComponent<PieScore>();
                            if (terrain != null && safeFrame <= 0)
                            {
                                safeFrame = resolveSafeFrame;

                                // lastHitCreature stays null until some creature has hit the pie,
                                // so a terrain score before that vibrates no one.
                                if (lastHitCreature != null)
                                {
                                    lastHitCreature.vibration.Vibrate(30, 0.5f, 30, 0.5f, VibrationPriority.MEDIUM);
                                }
                                CountScore(terrain.score);
                                terrain.GetComponent<SimpleDisplayVibration>().SetVibrationFrameCountdown(60);

                                return;
                            }
                        }
                    }
                }
                AddImpulse(normalVec);
            }
        }

        /// <summary>
        /// Pushes the pie along the contact normal flattened to the ground plane. The normal is not
        /// rescaled after its Y is removed, so a normal of (0.6, 0.8, 0) gives an impulse of (1.8,
        /// 0, 0) with the default force of 3.
        /// </summary>
        private void AddImpulse(Vector3 normal)
        {
            var impulse = normal;
            impulse.y = 0f;
            if (pie.GetComponent<Rigidbody>().velocity.magnitude < hitImpulseThrehold)
            {
                pie.GetComponent<Rigidbody>().AddForce(impulse * hitImpulseForce, ForceMode.Impulse);
            }
        }

        /// <summary>
        /// Starts a creature's impact if the cdFrame cooldown has passed. It also fires the
        /// creature's explosion simulator for (int)(30 * 0.5) + 30 = 45 ticks, matching the time
        /// the sphere takes to grow and hold.
        /// </summary>
        private void AddImpact(Creature c)
        {
            int cd = 0;
            playerCDRecord.TryGetValue(c, out cd);
            if (TimeCounter.TickID - cd > cdFrame)
            {
                playerCDRecord[c] = TimeCounter.TickID;
                playerExplode[c].Explode((int)(impulseDurationFrame * 0.5f) + stayDurationFrame);
                GameObject fx = null;
                // The effect object exists only after a creature's first impact, so UpdateImpacts
                // checks for it before scaling.
                if (!playerImpact.ContainsKey(c))
                {
                    fx = GameObject.Instantiate(snowBallPrefab, c.core.corePart.transform);
                    fx.transform.localPosition = Vector3.zero;
                    playerImpact[c] = fx;
                }
            }
        }

        /// <summary>
        /// Points go to side A when the pie's material name contains "Blue" and to side B when it
        /// contains "PINK". The match is case-sensitive. A material matching neither, such as
        /// before any creature hit, scores nothing.
        /// </summary>
        private void CountScore(int score)
        {
            if (pie.GetComponentInChildren<MeshRenderer>().material.name.Contains("Blue"))
            {
                scoreA += score;
            }
            else if (pie.GetComponentInChildren<MeshRenderer>().material.name.Contains("PINK"))
            {
                scoreB += score;
            }
        }

        /// <summary>
        /// Same tick-counter state machine as the other modes: only the current state's counter
        /// grows and the others are held at 0.
        /// </summary>
        private void UpdateGameState()
        {
            for (int i = 0; i < pieModeStateFrame.Length; i++)
            {
                if (i == (int)state)
                {
                    pieModeStateFrame[i]++;
                }
                else
                {
                    pieModeStateFrame[i] = 0;
                }
            }
            if (state == PieModeState.Before_Play)
            {
                if (pieModeStateFrame[(int)PieModeState.Before_Play] >= gameBeforePlayFrame)
                {
                    StartContest();
                }
            }
            if (state == PieModeState.Out_Of_Play)
            {
                if (pieModeStateFrame[(int)PieModeState.Out_Of_Play] >= gameOutOfPlayFrame)
                {
                    RestartContest();
                }
            }
        }

        /// <summary>
        /// Rotates Vector3.left by a random yaw, giving a horizontal impulse of length
        /// initialImpulseForce (2 by default) in any direction.
        /// </summary>
        public void StartContest()
        {
            state = PieModeState.In_Play;
            pie.GetComponent<Rigidbody>().AddForce(Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.up) * Vector3.left * initialImpulseForce, ForceMode.Impulse);
        }

        public void RestartContest()
        {
            StartContest();
        }

        /// <summary>
        /// Caps the pie's speed while keeping its direction: at the default 5, a velocity of (6, 0,
        /// 8) becomes (3, 0, 4).
        /// </summary>
        public void UpdatePieState()
        {
            if (pie.GetComponent<Rigidbody>().velocity.magnitude > pieMaxSpeed)
            {
                pie.GetComponent<Rigidbody>().velocity = pie.GetComponent<Rigidbody>().velocity.normalized * pieMaxSpeed;
            }
        }

        /// <summary>
        /// Unlike the state checks, contact, player, speed, impact and UI updates run every tick
        /// whatever the state.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            UpdateGameState();
            UpdatePieCollision();
            UpdatePlayerState();
            UpdatePieState();
            UpdateImpacts();
            UpdateUI();
        }

        /// <summary>
        /// Sizes each sphere from the ticks since the creature's last impact, as a sine pulse:
        /// growing for 15 ticks, holding at full size for 30, then shrinking for 15. With the
        /// preset record of 0, t is large and the sphere stays at playerMinRadius.
        /// </summary>
        private void UpdateImpacts()
        {
            for (int i = 0; i < player.Count; i++)
            {
                if (playerCDRecord.ContainsKey(player[i]))
                {
                    var collider = playerCollider[player[i]];
                    var t = TimeCounter.TickID - playerCDRecord[player[i]];
                    float a = 0f;
                    if (t >= impulseDurationFrame * 0.5f && t <= stayDurationFrame + impulseDurationFrame * 0.5f)
                    {
                        a = 0.5f;
                    }
                    else if (t >= impulseDurationFrame * 0.5f)
                    {
                        a = Mathf.Clamp((t - stayDurationFrame) * 1f / impulseDurationFrame, 0f, 1f);
                    }
                    else
                    {
                        a = Mathf.Clamp(t * 1f / impulseDurationFrame, 0f, 1f);
                    }
                    collider.radius = playerMinRadius + Mathf.Sin(a * Mathf.PI) * (playerMaxRadius - playerMinRadius);

                    if (playerImpact.ContainsKey(player[i]))
                    {
                        playerImpact[player[i]].transform.localScale = new Vector3(collider.radius * 2, collider.radius * 2, collider.radius * 2);
                    }
                }

                // When the creature's collector reports that its own sphere has collided, the
                // record is reset to 0. That collapses the sphere from the next tick and lets the
                // cooldown pass at once (while TickID exceeds cdFrame). The collector's contacts
                // are then cleared.
                if (player[i].core.collisionCollector.IsSubPartCollided(playerCollider[player[i]]))
                {
                    playerCDRecord[player[i]] = 0;
                    player[i].core.collisionCollector.collisionInfoDict.Clear();
                }
            }
        }

        private bool IsInSingleStep(Creature p)
        {
            return IsLeftLimbStep(p) || IsRightLimbStep(p);
        }

        private bool HasAnyInput(CreatureLimbInput input)
        {
            for (int i = 1; i <= 3; i++)
            {
                if (input[i].stickMag != 0f)
                {
                    return true;
                }
            }
            return false;
        }
        private bool HasNoInput(CreatureLimbInput input)
        {
            return !HasAnyInput(input);
        }
        private bool IsLeftLimbStep(Creature p)
        {
            if (HasNoInput(p.input.leftLimb))
            {
                return p.input.leftLimb[0].stickMag != 0f;
            }
            return false;
        }
        private bool IsRightLimbStep(Creature p)
        {
            if (HasNoInput(p.input.rightLimb))
            {
                return p.input.rightLimb[0].stickMag != 0f;
            }
            return false;
        }

        /// <summary>
        /// Keeps each explosion simulator at its creature's core, then runs the tap gesture. A step
        /// on one limb while the other limb has input opens a 25-tick window. Releasing the
        /// matching stick in that window fires an impact.
        /// </summary>
        private void UpdatePlayerState()
        {
            for (int i = 0; i < player.Count; i++)
            {
                // Moved through its Rigidbody position every tick because the simulator is spawned
                // under this mode's transform, not under the creature.
                playerExplode[player[i]].GetComponent<Rigidbody>().position = player[i].core.corePart.transform.position;

                playerTapThreholdFrame[player[i]][0]--;
                playerTapThreholdFrame[player[i]][1]--;
                if (IsLeftLimbStep(player[i]) && HasAnyInput(player[i].input.rightLimb))
                {
                    // Re-armed on every tick the gesture holds. The other slot is set to 0, which
                    // still passes its >= 0 check later in this tick.
                    playerTapThreholdFrame[player[i]][0] = tapThreholdFrame;
                    playerTapThreholdFrame[player[i]][1] = 0;
                }

                if (IsRightLimbStep(player[i]) && HasAnyInput(player[i].input.leftLimb))
                {
                    playerTapThreholdFrame[player[i]][1] = tapThreholdFrame;
                    playerTapThreholdFrame[player[i]][0] = 0;
                }

                if (playerTapThreholdFrame[player[i]][0] >= 0)
                {
                    if(player[i].input.RightStick.magnitude == 0f)
                    {
                        // Zeroing the slot lets next tick's decrement close the window, so one
                        // release gives one impact attempt.
                        playerTapThreholdFrame[player[i]][0] = 0;
                        AddImpact(player[i]);
                    }
                }

                if (playerTapThreholdFrame[player[i]][1] >= 0)
                {
                    if (player[i].input.LeftStick.magnitude == 0f)
                    {
                        playerTapThreholdFrame[player[i]][1] = 0;
                        AddImpact(player[i]);
                    }
                }
            }
        }

        private void UpdateUI()
        {
            scoreATxt.text = scoreA.ToString();
            scoreBTxt.text = scoreB.ToString();
        }

        /// <summary>
        /// Stops sounds played on this object and unregisters the ELevelStart handler added in
        /// Initialize.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            MonoSingleton<SoundManager>.GetInstance().StopAll(gameObject);

            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELevelStart, OnLevelStart);
        }

        /// <summary>
        /// Registers a creature: tap countdowns, a preset impact record, a zero-radius sphere on
        /// its core and its own explosion simulator. Dictionary Add throws when the same creature
        /// is added twice.
        /// </summary>
        public override bool AddPlayer(Creature creature)
        {
            player.Add(creature);

            playerTapThreholdFrame.Add(creature, new int[2]);

            playerCDRecord.Add(creature, 0);
            var collider = creature.core.corePart.transform.gameObject.AddComponent<SphereCollider>();
            collider.radius = playerMinRadius;
            playerCollider.Add(creature, collider);
            //add explode

            playerExplode.Add(creature, EntitySpawnSystem.CreateEntity(explodeSimulator.gameObject, transform).gameObject.GetComponent<TempExplosionSimulator>());
            // The sphere and the explosion collider share a position, so they are made to ignore
            // each other and the creature's own core, leg and foot colliders.
            var explodeCollider = playerExplode[creature].GetComponent<SphereCollider>();
            Physics.IgnoreCollision(collider, explodeCollider);

            for (int i = 0; i < creature.core.corePart.colliderList.Count; i++)
            {
                Physics.IgnoreCollision(collider, creature.core.corePart.colliderList[i]);
                Physics.IgnoreCollision(explodeCollider, creature.core.corePart.colliderList[i]);
            }
            for (int i = 0; i < creature.ragdoll.leftLegPart.colliderList.Count; i++)
            {
                Physics.IgnoreCollision(collider, creature.ragdoll.leftLegPart.colliderList[i]);
                Physics.IgnoreCollision(explodeCollider, creature.ragdoll.leftLegPart.colliderList[i]);
            }
            for (int i = 0; i < creature.ragdoll.rightLegPart.colliderList.Count; i++)
            {
                Physics.IgnoreCollision(collider, creature.ragdoll.rightLegPart.colliderList[i]);
                Physics.IgnoreCollision(explodeCollider, creature.ragdoll.rightLegPart.colliderList[i]);
            }
            for (int i = 0; i < creature.ragdoll.leftFootPart.colliderList.Count; i++)
            {
                Physics.IgnoreCollision(collider, creature.ragdoll.leftFootPart.colliderList[i]);
                Physics.IgnoreCollision(explodeCollider, creature.ragdoll.leftFootPart.colliderList[i]);
            }
            for (int i = 0; i < creature.ragdoll.rightFootPart.colliderList.Count; i++)
            {
                Physics.IgnoreCollision(collider, creature.ragdoll.rightFootPart.colliderList[i]);
                Physics.IgnoreCollision(explodeCollider, creature.ragdoll.rightFootPart.colliderList[i]);
            }

            // Only the impact sphere ignores the obstacle colliders; the explosion collider still
            // collides with them.
            for (int i = 0; i < staticSceneCollider.Count; i++)
            {
                Physics.IgnoreCollision(collider, staticSceneCollider[i]);
            }

            var bodyBehaviour = creature.GetComponentInChildren<CreatureBodyBehaviour>();
            if (bodyBehaviour)
            {
                bodyBehaviour.headDirBehaviour = false;
                bodyBehaviour.legDirBehaviour = false;
            }
            var landDecal = creature.GetComponentInChildren<CreatureLandDecal>();
            if (landDecal)
            {
                landDecal.enabled = false;
            }

            return base.AddPlayer(creature);
        }
    }
}
