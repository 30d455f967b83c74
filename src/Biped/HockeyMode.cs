/*
 * Runs a two-goal ball game between ragdoll creatures, advanced once per tick through Tick. A
 * tick-counted state machine waits gameBeforePlayFrame ticks and then plays until a gate trigger
 * collects the ball. It then damps the ball for gameOutOfPlayFrame ticks and puts the ball and
 * players back at their start. During play, a two-stick tap gesture pulses a sphere collider
 * around a creature's core that can strike other bodies such as the ball, and the ball's attach
 * material is retagged as creatures grab it so control passes between them. Initialize must run
 * before AddPlayer, and ELevelStart must fire before play so the ball's attach material is cached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class HockeyMode : LevelMode
    {
        public HockeyBall ball;

        /// <summary>
        /// Order matters: RestartContest sends player i to the level's bornPoint[i], so list
        /// positions must line up with born points.
        /// </summary>
        public List<Creature> player = new List<Creature>();

        public TriggerCollector triggerA;
        public TriggerCollector triggerB;
        
        public GameObject wall;
        public GameObject ground;

        public GameObject gateA;
        public GameObject gateB;

        public PhysicMaterial ballPhyMat;

        private CreatureAttachMaterial ballAttachMat;
         
        /// <summary>
        /// Incremented by UpdateGateState, by one per in-play tick for each gate whose trigger
        /// reports collected objects.
        /// </summary>
        [HideInInspector] public int playerAScore = 0;
        [HideInInspector] public int playerBScore = 0;

        /// <summary>
        /// Ticks a creature must hold the ball before its attach tag is set back to the Reach tag.
        /// </summary>
        public int ballControlSafeFrame = 60;
        public int gameBeforePlayFrame = 60 * 3;
        public int gameOutOfPlayFrame = 60 * 3;

        private HockeyModeState state = HockeyModeState.Before_Play;
        /// <summary>
        /// Tick counters indexed by the HockeyModeState value. Only the current state's entry
        /// counts up and all others are held at 0, so an entry tells how long the mode has been in
        /// that state.
        /// </summary>
        private int[] hockeyModeStateFrame = new int[4];

        private Dictionary<Creature, SphereCollider> playerCollider = new Dictionary<Creature, SphereCollider>();
        private Dictionary<Creature, GameObject> playerImpact = new Dictionary<Creature, GameObject>();
        /// <summary>
        /// TickID of each creature's last accepted impact. It is absent until the first impact, and
        /// only creatures with an entry are animated by UpdateImpacts.
        /// </summary>
        private Dictionary<Creature, int> playerCDRecord = new Dictionary<Creature, int>();
        /// <summary>
        /// Two countdowns per creature: slot 0 for a left-limb step and slot 1 for a right-limb
        /// step. A slot at 0 or above means that gesture's window is open.
        /// </summary>
        private Dictionary<Creature, int[]> playerTapThreholdFrame = new Dictionary<Creature, int[]>();
        private List<Collider> staticSceneCollider = new List<Collider>();

        /// <summary>
        /// An impact is accepted only when more than this many ticks have passed since the last
        /// one, so with 4 the earliest repeat comes 5 ticks later.
        /// </summary>
        public int cdFrame = 4;
        private int impulseDurationFrame = 30;
        private int stayDurationFrame = 30;

        public GameObject snowBallPrefab;

        public float playerMaxRadius = 1f;

        public float playerMinRadius = 0f;

        private int tapThreholdFrame = 25;

        /// <summary>
        /// Collects the wall, ground and both gates' colliders so AddPlayer can make each impact
        /// sphere pass through them. Returns false without this when the base setup fails.
        /// </summary>
        public override bool Initialize(Level l)
        {
            if (base.Initialize(l) == false)
            {
                return false;
            }

            staticSceneCollider.Add(wall.GetComponent<Collider>());
            staticSceneCollider.Add(ground.GetComponent<Collider>());
            staticSceneCollider.AddRange(gateA.GetComponents<Collider>());
            staticSceneCollider.AddRange(gateB.GetComponents<Collider>());

            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELevelStart, OnLevelStart);

            return true;
        }

        /// <summary>
        /// Caches the ball's attach material, which the ball-control methods read on every in-play
        /// tick.
        /// </summary>
        void OnLevelStart(System.Object ev)
        {
            ballAttachMat = ball.GetComponent<CreatureAttachMaterial>();
        }

        /// <summary>
        /// Starts a creature's impact pulse, subject to the cdFrame cooldown measured in TickID
        /// ticks.
        /// </summary>
        private void AddImpact(Creature c)
        {
            int cd = 0;
            // A creature with no record reads 0, so its first impact passes the cooldown once
            // TickID exceeds cdFrame.
            playerCDRecord.TryGetValue(c, out cd);
            if (TimeCounter.TickID - cd > cdFrame)
            {
                playerCDRecord[c] = TimeCounter.TickID;
                GameObject fx = null;
                // The effect object is made once per creature and kept. Later impacts only restart
                // the timer, and UpdateImpacts resizes this same object.
                if (!playerImpact.ContainsKey(c))
                {
                    fx = GameObject.Instantiate(snowBallPrefab, c.core.corePart.transform);
                    fx.transform.localPosition = Vector3.zero;
                    playerImpact[c] = fx;
                }
            }
        }

        /// <summary>
        /// Stops the sounds played on this object and unregisters the ELevelStart handler that
        /// Initialize added.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            MonoSingleton<SoundManager>.GetInstance().StopAll(gameObject);

            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELevelStart, OnLevelStart);
        }

        /// <summary>
        /// Sets a creature up for this mode and hands it to the base class. Adding the same
        /// creature twice makes the dictionary Add throw after it is already in the list.
        /// </summary>
        public override bool AddPlayer(Creature creature)
        {
            player.Add(creature);

            playerTapThreholdFrame.Add(creature, new int[2]);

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

            // The impact sphere starts at playerMinRadius (0 by default), so it has no reach until
            // UpdateImpacts grows it.
            var collider = creature.core.corePart.transform.gameObject.AddComponent<SphereCollider>();
            collider.radius = playerMinRadius;

            // The sphere sits inside the creature's core, so it must ignore the creature's own
            // core, leg and foot colliders or it would push against its own body.
            for (int i = 0; i < creature.core.corePart.colliderList.Count; i++)
            {
                Physics.IgnoreCollision(collider, creature.core.corePart.colliderList[i]);
            }
            for (int i = 0; i < creature.ragdoll.leftLegPart.colliderList.Count; i++)
            {
                Physics.IgnoreCollision(collider, creature.ragdoll.leftLegPart.colliderList[i]);
            }
            for (int i = 0; i < creature.ragdoll.rightLegPart.colliderList.Count; i++)
            {
                Physics.IgnoreCollision(collider, creature.ragdoll.rightLegPart.colliderList[i]);
            }
            for (int i = 0; i < creature.ragdoll.leftFootPart.colliderList.Count; i++)
            {
                Physics.IgnoreCollision(collider, creature.ragdoll.leftFootPart.colliderList[i]);
            }
            for (int i = 0; i < creature.ragdoll.rightFootPart.colliderList.Count; i++)
            {
                Physics.IgnoreCollision(collider, creature.ragdoll.rightFootPart.colliderList[i]);
            }

            // Relies on Initialize having filled this list; otherwise the sphere would also
            // collide with the wall, ground and gates.
            for (int i = 0; i < staticSceneCollider.Count; i++)
            {
                Physics.IgnoreCollision(collider, staticSceneCollider[i]);
            }

            collider.material = ballPhyMat;
            playerCollider.Add(creature, collider);

            return base.AddPlayer(creature);
        }

        /// <summary>
        /// State changes come first so a contest that starts this tick is played this tick. Player,
        /// ball and gate updates run only in In_Play.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            UpdateGameState();
            if (state == HockeyModeState.In_Play)
            {
                UpdatePlayerState();
                UpdateBallState();
                UpdateGateState();
            }
            // Runs in every state, so a pulse started just before a goal still finishes and
            // shrinks.
            UpdateImpacts();
        }

        /// <summary>
        /// Sets each impact sphere's radius from the ticks since that creature's last impact. It
        /// grows over the first half of impulseDurationFrame, holds at full size for
        /// stayDurationFrame, then shrinks.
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
                    // With 30 and 30: at t = 5, a = 5/30 and sin(a*pi) = 0.5, so the default
                    // radius is 0.5. For t from 15 to 45 the radius is at its maximum. At t = 60,
                    // a = 1 and the radius is back at playerMinRadius, where it stays.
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

                    // The effect is scaled to the sphere's diameter. A creature with a record
                    // always has an effect, because AddImpact creates both in the same branch.
                    playerImpact[player[i]].transform.localScale = new Vector3(collider.radius * 2, collider.radius * 2, collider.radius * 2);
                }
            }
        }

        private bool IsInSingleStep(Creature p)
        {
            return IsLeftLimbStep(p) || IsRightLimbStep(p);
        }

        /// <summary>
        /// True when any of slots 1 to 3 of the limb has a nonzero stick magnitude. Slot 0 is left
        /// out so that it can mark a step.
        /// </summary>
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
        /// <summary>
        /// A step means only slot 0 of the left limb is active and slots 1 to 3 are idle.
        /// </summary>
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
        /// Detects the tap gesture: one limb stepping while the other limb has input opens a window
        /// of tapThreholdFrame ticks. Releasing the matching stick within that window fires an
        /// impact.
        /// </summary>
        private void UpdatePlayerState()
        {
            for (int i = 0; i < player.Count; i++)
            {
                // Both windows lose a tick first. Because the arrays start at 0, an idle slot sits
                // below 0 from the first tick on.
                playerTapThreholdFrame[player[i]][0]--;
                playerTapThreholdFrame[player[i]][1]--;
                if (IsLeftLimbStep(player[i]) && HasAnyInput(player[i].input.rightLimb))
                {
                    // Re-armed on every tick the gesture holds, so the 25-tick window counts from
                    // the last tick it was seen. The other slot is set to 0, which still passes
                    // its >= 0 check later in this same tick.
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
                    if (player[i].input.RightStick.magnitude == 0f)
                    {
                        // Zeroing the slot means next tick's decrement closes the window, so one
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

        /// <summary>
        /// Advances the tick counters, then starts play after gameBeforePlayFrame ticks in
        /// Before_Play. In Out_Of_Play it restarts after gameOutOfPlayFrame ticks and damps the
        /// ball until then.
        /// </summary>
        private void UpdateGameState()
        {
            for (int i = 0; i < hockeyModeStateFrame.Length; i++)
            {
                if (i == (int)state)
                {
                    hockeyModeStateFrame[i]++;
                }
                else
                {
                    hockeyModeStateFrame[i] = 0;
                }
            }
            if (state == HockeyModeState.Before_Play)
            {
                if (hockeyModeStateFrame[(int)HockeyModeState.Before_Play] >= gameBeforePlayFrame)
                {
                    StartContest();
                }
            }
            if (state == HockeyModeState.Out_Of_Play)
            {
                if (hockeyModeStateFrame[(int)HockeyModeState.Out_Of_Play] >= gameOutOfPlayFrame)
                {
                    RestartContest();
                }
                else
                {
                    // Keeps 95% of the ball's velocity per tick; after 20 ticks about 36% is left.
                    DampBallSpeed();
                }
            }
        }

        private void DampBallSpeed()
        {
            ball.GetComponent<Rigidbody>().velocity *= 0.95f;
        }

        private void StartContest()
        {
            state = HockeyModeState.In_Play;
            EnableBallState();
        }

        /// <summary>
        /// Puts the ball at (0, 0.5, 0) with no velocity and moves every player to its born point
        /// with its ragdoll stopped. It then goes straight back to In_Play.
        /// </summary>
        private void RestartContest()
        {
            ball.GetComponent<Rigidbody>().position = new Vector3(0f, 0.5f, 0f);
            ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
            var bornPoint = GetComponentInParent<Level>().bornPoint;
            for (int i = 0; i < player.Count; i++)
            {
                player[i].MoveToPosition(bornPoint[i].position, bornPoint[i].rotation);
                player[i].localRagdoll.Velocity = Vector3.zero;
            }
            StartContest();
        }

        /// <summary>
        /// Drops any control record so no creature owns the ball after a goal, and sets the attach
        /// material's type.
        /// </summary>
        private void ResetBallState()
        {
            ball.inControl = false;
            ball.controlBy = null;
            ball.inControlFrame = 0;
            ball.outControlFrame = 0;
            ballAttachMat.type = CreatureAttachMaterialType.EnableBitForAttach_1;
        }

        private void EnableBallState()
        {
            ballAttachMat.tag = "ForceZone/Attach/Reach";
        }

        /// <summary>
        /// Adds a point for each gate whose trigger has collected something. Either gate moves the
        /// mode to Out_Of_Play, which stops these checks until the restart.
        /// </summary>
        private void UpdateGateState()
        {
            if (triggerA.CollectCount > 0)
            {
                playerAScore += 1;
            }
            if (triggerB.CollectCount > 0)
            {
                playerBScore += 1;
            }

            if (triggerB.CollectCount > 0 || triggerA.CollectCount > 0)
            {
                Debug.Log("Score!!!!!!!");
                state = HockeyModeState.Out_Of_Play;

                ResetBallState();
            }
        }

        /// <summary>
        /// While no creature holds the ball, the first creature in the attach list takes control.
        /// With nothing attached, the tag is kept at the Reach tag.
        /// </summary>
        private void UpdateBallOutControlState()
        {
            if (!ball.inControl)
            {
                ball.outControlFrame++;
                ball.inControlFrame = 0;
            }
            else
            {
                return;
            }
            if (ballAttachMat.limbCount > 0)
            {
                SetBallInControl(ballAttachMat.limbList[0].creature);
            }
            else
            {
                ballAttachMat.tag = "ForceZone/Attach/Reach";
            }
        }

        /// <summary>
        /// While held, counts the hold. The holder loses the ball when nothing is attached. Once 2
        /// or more limbs are attached, the first one that belongs to a different creature takes the
        /// ball over.
        /// </summary>
        private void UpdateBallInControlState()
        {
            if (ball.inControl)
            {
                ball.inControlFrame++;
                ball.outControlFrame = 0;
            }
            else
            {
                return;
            }
            //Debug if any creature detached
            if (ballAttachMat.limbCount == 0)
            {
                ball.inControl = false;
                ball.controlBy = null;
            }
            else
            {
                //By the same player
                if (ball.inControlFrame >= ballControlSafeFrame)
                {
                    ballAttachMat.tag = "ForceZone/Attach/Reach";
                }
                if (ballAttachMat.limbCount >= 2)
                {
                    for (int i = 0; i < ballAttachMat.limbCount; i++)
                    {
                        var c = ballAttachMat.limbList[i].creature;
                        if (c != ball.controlBy)
                        {
                            SetBallInControl(c);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes c the holder and restarts the hold count. The attach tag becomes the Boy tag when
        /// c's tag contains "Boy" and the Girl tag otherwise.
        /// </summary>
        private void SetBallInControl(Creature c)
        {
            ball.inControl = true;
            ball.controlBy = c;
            ball.inControlFrame = 0;
            if (ball.controlBy.tag.Contains("Boy"))
            {
                ballAttachMat.tag = "ForceZone/Attach/Boy";
            }
            else
            {
                ballAttachMat.tag = "ForceZone/Attach/Girl";
            }
        }

        /// <summary>
        /// Runs the held check before the free check, so a ball released this tick is handled as
        /// free in the same tick and can be grabbed again at once.
        /// </summary>
        private void UpdateBallState()
        {
            UpdateBallInControlState();
            UpdateBallOutControlState();
        }
    }
}
