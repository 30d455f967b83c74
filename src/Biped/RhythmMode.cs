/*
 * Runs a rhythm level mode in which each added creature gets a RhythmController and its own clone
 * of a hidden "Center" object, and is fed a beat list built from either a fixed clip-and-beat
 * table or a RhythmBeatData asset. Each tick first advances every controller and shows the lowest
 * combo among them, then advances a frame-counted state machine from PREPARATION through PREWARM,
 * START and ENDDELAY to END. AddPlayer clones centerObj, which only OnLevelStart assigns, so the
 * level-start event that Initialize registers has to fire before any player is added. Dispose
 * stops this object's sounds and unregisters that handler, and Render passes interpolation on to
 * controllers and centers.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Biped
{
    public class RhythmMode : LevelMode
    {
        /// <summary>
        /// When true, GetBeats ignores beatInfo and builds beats from TheBlueDanubeTest; when
        /// false, it reads beatInfo.
        /// </summary>
        public bool clipMode = true;
        public GameObject normalBeatPrefab;
        public GameObject spinBeatPrefab;
        public GameObject holdingBeatPrefab;
        [HideInInspector]
        public List<Creature> player = new List<Creature>();
        public float alphaStep = 0.1f;
        public float volumeStep = 0.1f;
        public float wallDistance = 5;

        public float wallBounceForce = 5;
        public float wallBounceMinForce = 1;
        public float wallTangentForce = 1;
        public float playerMaxVelocity = 10;

        public float playerDistance = 1.2f;
        public float playerBounceRatio = 1;
        public float playerBounceForce = 5;

        [HideInInspector]
        public List<RhythmController> controllers = new List<RhythmController>();

        [HideInInspector]
        public List<RhythmCenter> center = new List<RhythmCenter>();

        public TempTimeCounter timeCounter;
        public TempCounter countDownCounter;
        public TempCounter comboCounter;

        public VirtualCameraBehaviour spinCameraControl;

        public LayerMask wallLayer;

        /// <summary>
        /// Groups positioned and shown by ShowCollect once the START phase ends; entries with no
        /// group are skipped.
        /// </summary>
        public List<RhythmCollectInfo> collectList = new List<RhythmCollectInfo>();
        [HideInInspector]
        public List<RhythmClip> clipList = new List<RhythmClip>();
        [HideInInspector]
        public RhythmEffect effect;
        [HideInInspector]
        public RhythmGroove groove;
        [HideInInspector]
        List<RhythmBeat> beatList = new List<RhythmBeat>();
        GameObject centerObj;
        int collectIndex;

        public RhythmBeatData beatInfo;
        public bool sectorIgnoreTap = false;
        public List<ParticleSystem> pedalParticleSystemList = new List<ParticleSystem>();

        /// <summary>
        /// Returns false without registering anything when the base initialisation fails.
        /// </summary>
        public override bool Initialize(Level l)
        {
            if (!base.Initialize(l))
                return false;

            // With more than one player prefab but a single born point, one prefab is removed at
            // random; Random.Range on ints excludes its upper bound, so any index can be picked.
            // For example, 2 prefabs become 1, while 3 prefabs become 2, since only one is
            // removed.
            if (GetComponentInParent<Level>().playerPrefab.Count > 1 && GetComponentInParent<Level>().bornPoint.Count == 1)
            {
                GetComponentInParent<Level>().playerPrefab.RemoveAt(UnityEngine.Random.Range(0, GetComponentInParent<Level>().playerPrefab.Count));
            }

            // The same delegate is removed in Dispose, so it must stay the method group
            // OnLevelStart for the removal to match.
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELevelStart, OnLevelStart);

            return true;
        }

        /// <summary>
        /// Prepares per-level state: the effect component, a fresh groove, and the "Center" child
        /// used as the template for per-player centers. transform.Find returns null if no child has
        /// that name, and the .gameObject access then throws.
        /// </summary>
        void OnLevelStart(object ev)
        {
            effect = GetComponent<RhythmEffect>();
            groove = new RhythmGroove();
            centerObj = transform.Find("Center").gameObject;
            // The template is hidden so that only the clones made in AddPlayer appear.
            centerObj.gameObject.SetActive(false);

            // Pedal particles start with zero emission.
            StopParticle();
        }

        /// <summary>
        /// Shared phase for the whole contest, advanced only by UpdateState; NonSerialized keeps it
        /// out of saved scene data.
        /// </summary>
        [NonSerialized]
        public RhythmControllerState celebrationRhythmControllerState;
        /// <summary>
        /// Tick counts for the PREWARM and ENDDELAY phases. The countdowns only move while
        /// positive, so a value of 0 or below leaves the mode stuck in that phase.
        /// </summary>
        public int prewarmFrame = 60;
        public int enddelayFrame = 12;

        [NonSerialized]
        public int prewarmFrameCountdown = 0;
        [NonSerialized]
        public int enddelayFrameCountdown = 0;

        /// <summary>
        /// Sets every pedal system's emission rate to 100 per second; StopParticle undoes this by
        /// setting it to zero.
        /// </summary>
        void StartParticle()
        {
            for (int i = 0; i < pedalParticleSystemList.Count; i++)
            {
                ParticleSystem.EmissionModule em = pedalParticleSystemList[i].emission;
                em.rateOverTime = 100;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            // Stops every sound started on this GameObject, including the BGM and applause played
            // by this class.
            MonoSingleton<SoundManager>.GetInstance().StopAll(gameObject);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELevelStart, OnLevelStart);
        }

        /// <summary>
        /// Entries that are null or destroyed fail Unity's object truth test and are skipped.
        /// </summary>
        void StopParticle()
        {
            for (int i = 0; i < pedalParticleSystemList.Count; i++)
            {
                if (pedalParticleSystemList[i])
                {
                    ParticleSystem.EmissionModule em = pedalParticleSystemList[i].emission;
                    em.rateOverTime = 0;
                }
            }
        }

        /// <summary>
        /// Reused holder that GetPlayerInfo overwrites and returns on every call.
        /// </summary>
        RhythmPlayerInfo info;
        /// <summary>
        /// An index outside the controllers list gives score 0, combo 0, beat -1 and evaluation
        /// NONE. The score comes from the controller's startScore, which UpdateState resets to 0
        /// when PREWARM begins.
        /// </summary>
        public RhythmPlayerInfo GetPlayerInfo(int index = 0)
        {
            if (index >= 0 && index < controllers.Count)
            {
                info.score = controllers[index].startScore;
                info.combo = controllers[index].combo;
                info.beat = controllers[index].currentBeat;
                info.evaluationType = controllers[index].beatEvaluation;
            }
            else
            {
                info.score = 0;
                info.combo = 0;
                info.beat = -1;
                info.evaluationType = RhythmBeatEvaluationType.NONE;
            }

            return info;
        }

        public override bool AddPlayer(Creature creature)
        {
            player.Add(creature);

            // Head and leg direction behaviours and the landing decal are turned off for creatures
            // in this mode.
            CreatureBodyBehaviour body = creature.GetComponentInChildren<CreatureBodyBehaviour>();
            if (body)
            {
                body.headDirBehaviour = false;
                body.legDirBehaviour = false;
            }

            CreatureLandDecal decal = creature.GetComponentInChildren<CreatureLandDecal>();
            if (decal)
                decal.enabled = false;

            // A new RhythmController is attached to the creature's own GameObject.
            RhythmController c = creature.gameObject.AddComponent<RhythmController>();

            // Each player gets an active copy of the hidden center template under the same parent;
            // it is paired with the creature and controller and appended to center.
            GameObject co = GameObject.Instantiate(centerObj, centerObj.transform.parent);
            co.gameObject.SetActive(true);
            center.Add(new RhythmCenter(this, creature, co, c));
            // Init receives the center just added and a freshly built beat list, so each
            // controller gets its own list.
            c.Init(this, creature, center[center.Count - 1], GetBeats());
            // controllers.Count is read before this controller is appended, so it equals the new
            // player's index, and the modulo cycles through the available lights and counters. For
            // example, with 2 spot lights the third player (index 2) gets spotLights[0]. Both
            // lists must be non-empty, because an int modulo by zero throws.
            c.spotLight = spotLights[controllers.Count % spotLights.Count];
            c.scoreCounter = scoreUI[controllers.Count % scoreUI.Count];
            c.spotLight.gameObject.SetActive(true);
            c.scoreCounter.gameObject.SetActive(true);

            // Appended only after the light and counter have been chosen from the previous count.
            controllers.Add(c);

            return base.AddPlayer(creature);
        }

        /// <summary>
        /// Builds a new list on every call. Clip mode uses the fixed table. Otherwise only beatInfo
        /// entries marked use are registered, always with 0 for the fifth argument. With clipMode
        /// off and beatInfo null, the result is empty.
        /// </summary>
        public List<RhythmBeat> GetBeats()
        {
            beatList = new List<RhythmBeat>();

            if (clipMode)
                TheBlueDanubeTest();
            else if (beatInfo != null)
            {
                for (int i = 0; i < beatInfo.beats.Count; i++)
                {
                    if (beatInfo.beats[i].use)
                        RegisterBeatInfo(beatInfo.beats[i].clipIndex, beatInfo.beats[i].type, beatInfo.beats[i].beatInClip, beatInfo.beats[i].countdown, 0, beatInfo.beats[i].startDegree, beatInfo.beats[i].endDegree);
                }
            }

            return beatList;
        }

        /// <summary>
        /// Reads beatInfo.soundEventName even in clip mode, so beatInfo has to be assigned for the
        /// BGM to start. Setting groove.startTag marks the contest as running until ENDDELAY
        /// finishes.
        /// </summary>
        public void StartContest()
        {
            MonoSingleton<SoundManager>.GetInstance().PlayBgm(beatInfo.soundEventName, gameObject);
            groove.startTag = true;
        }

        /// <summary>
        /// Called on every PREWARM tick; it only hides the countdown display.
        /// </summary>
        public void PrewarmContest()
        {
            countDownCounter.gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns the next creature in player order, wrapping at the end. For example, with 2
        /// players, index 1 gives (1+1+2)%2 = 0. With one player, the next index equals its own, so
        /// null is returned. A creature that is not in the list gives IndexOf -1 and therefore
        /// player[0].
        /// </summary>
        public Creature GetOtherCreature(Creature c)
        {
            int index = player.IndexOf(c);
            int otherIndex = (index + 1 + player.Count) % player.Count;

            if (otherIndex == index)
                return null;

            return player[otherIndex];
        }

        /// <summary>
        /// Tick id at which START began; groove.startFrame counts ticks from it.
        /// </summary>
        int baseTick = 0;

        /// <summary>
        /// Uses the global TickID rather than deltaTime, so all timing in this mode is counted in
        /// ticks. Controllers advance before the state machine.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            UpdateController(TimeCounter.TickID);
            UpdateState(TimeCounter.TickID);
        }

        /// <summary>
        /// Places every collect group at 0.65 times the players' mean core position, which pulls
        /// the groups toward the world origin. For example, cores at (2,0,0) and (4,0,0) average to
        /// (3,0,0), and the groups go to (1.95,0,0).
        /// </summary>
        void ShowCollect()
        {
            groove.coinShowup = true;

            Vector3 pos = Vector3.zero;

            for (int i = 0; i < controllers.Count; i++)
            {
                pos += controllers[i].creature.ragdoll.corePart.transform.position;
            }

            pos /= controllers.Count;

            for (int i = 0; i < collectList.Count; i++)
            {
                if (collectList[i].group)
                {
                    collectList[i].group.transform.position = pos * 0.65f;
                    collectList[i].group.Show();
                }
            }
        }

        /// <summary>
        /// Forwards the render interpolation to every controller and then to every center.
        /// </summary>
        public override void Render(float deltaTime, float mix)
        {
            base.Render(deltaTime, mix);

            for (int i = 0; i < controllers.Count; i++)
            {
                controllers[i].Render(deltaTime, mix);
            }

            for (int i = 0; i < center.Count; i++)
            {
                center[i].Render();
            }
        }

        /// <summary>
        /// Tracks the smallest combo across players. Each combo is read before that controller's
        /// Tick, so the display shows the previous tick's values. For example, combos 3 and 5 show
        /// 3 with the counter visible, and any player at 1 or below hides it. With no controllers,
        /// comboMin stays int.MaxValue and the counter is left alone.
        /// </summary>
        void UpdateController(int tickID)
        {
            int comboMin = int.MaxValue;

            for (int i = 0; i < controllers.Count; i++)
            {
                comboMin = controllers[i].combo < comboMin ? controllers[i].combo : comboMin;

                controllers[i].Tick(tickID);
            }

            if (comboCounter && comboMin != int.MaxValue)
            {
                if (comboMin > 1 && !comboCounter.gameObject.activeInHierarchy)
                    comboCounter.gameObject.SetActive(true);
                else if (comboCounter.gameObject.activeInHierarchy && comboMin <= 1)
                    comboCounter.gameObject.SetActive(false);

                comboCounter.Set(comboMin);
            }
        }

        /// <summary>
        /// Frame-driven contest phases. END has no case, so once reached nothing further changes
        /// here.
        /// </summary>
        void UpdateState(int tickID)
        {
            switch (celebrationRhythmControllerState)
            {
                case RhythmControllerState.PREPARATION:
                    // Shows whole seconds remaining as the phase length in seconds minus the
                    // floored elapsed time. For example, a phase of 3 seconds with 1.4 seconds
                    // elapsed shows 3 - 1 = 2.
                    if (countDownCounter)
                        countDownCounter.Set(timeLoop.phaseTickCount / TimeCounter.FramePreSecond - Mathf.FloorToInt(timeLoop.GetTime(tickID)));

                    // When the loop phase ends, the groove frame and every player's startScore are
                    // reset, and the prewarm countdown is armed.
                    if (timeLoop.IsEnd(tickID))
                    {
                        celebrationRhythmControllerState = RhythmControllerState.PREWARM;
                        groove.startFrame = 0;

                        for (int i = 0; i < controllers.Count; i++)
                        {
                            controllers[i].startScore = 0;
                        }
                        prewarmFrameCountdown = prewarmFrame;
                    }
                    break;
                case RhythmControllerState.PREWARM:
                    PrewarmContest();
                    // Decrements once per tick. On reaching zero, the current tick is stored as
                    // baseTick before StartContest, so song time starts at frame 0.
                    if (prewarmFrameCountdown > 0)
                    {
                        prewarmFrameCountdown--;

                        if (prewarmFrameCountdown == 0)
                        {
                            celebrationRhythmControllerState = RhythmControllerState.START;
                            baseTick = tickID;
                            StartContest();
                        }
                    }
                    break;
                case RhythmControllerState.START:
                    // Elapsed ticks since START; the time display converts them to seconds using
                    // FixedDeltaTime.
                    groove.startFrame = tickID - baseTick;

                    if (timeCounter)
                        timeCounter.time = groove.startFrame * TimeCounter.FixedDeltaTime;

                    // Ends 120 ticks after the input frame of the last element in beatList. Only
                    // that element is checked, so the beat registered last must also be the
                    // latest. An empty beatList makes this index throw.
                    if (groove.startFrame > beatList[beatList.Count - 1].inputFrame + 120)
                    {
                        // The collect groups appear and applause starts at the same moment
                        // ENDDELAY begins.
                        celebrationRhythmControllerState = RhythmControllerState.ENDDELAY;
                        enddelayFrameCountdown = enddelayFrame;
                        ShowCollect();
                        MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(effect.applauseStartClip, gameObject);
                    }
                    break;
                case RhythmControllerState.ENDDELAY:
                    // After enddelayFrame ticks, the closing applause plays and groove.startTag is
                    // cleared, ending the contest.
                    if (enddelayFrameCountdown > 0)
                    {
                        enddelayFrameCountdown--;

                        if (enddelayFrameCountdown == 0)
                        {
                            celebrationRhythmControllerState = RhythmControllerState.END;
                            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(effect.applauseEndClip, gameObject);
                            groove.startTag = false;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Registers 13 clips, each from two ascending times and a count, and then beats whose
        /// first argument is a clip index into clipList. NORMAL beats with differing start and end
        /// degrees become holding beats. For example, the clip 5 beat with 20 and 140 gives |120| %
        /// 360 ≠ 0 and so a holding beat, while those with 0 and 0 stay normal beats.
        /// </summary>
        void TheBlueDanubeTest()
        {
            RegisterClipInfo(4.7f, 10.1f, 4);
            RegisterClipInfo(10.1f, 14.6f, 4);
            RegisterClipInfo(14.7f, 23.4f, 8);
            RegisterClipInfo(23.4f, 31.6f, 8);
            RegisterClipInfo(31.6f, 39.4f, 8);
            RegisterClipInfo(39.4f, 47f, 8);
            RegisterClipInfo(47f, 54.6f, 8);
            RegisterClipInfo(54.6f, 62.5f, 8);
            RegisterClipInfo(62.5f, 70.3f, 8);
            RegisterClipInfo(70.3f, 78.5f, 8);
            RegisterClipInfo(78.5f, 86.5f, 8);
            RegisterClipInfo(86.5f, 94.4f, 8);
            RegisterClipInfo(94.4f, 102.3f, 8);

            RegisterBeatInfo(0, RhythmBeatTargetType.NORMAL, 0, 2, 0, 0, 0);

            RegisterBeatInfo(1, RhythmBeatTargetType.NORMAL, 0, 2, 0, 0, 0);

            RegisterBeatInfo(2, RhythmBeatTargetType.NORMAL, 0, 2, 0, 0, 0);
            RegisterBeatInfo(2, RhythmBeatTargetType.NORMAL, 4, 2, 0, 0, 0);

            RegisterBeatInfo(3, RhythmBeatTargetType.NORMAL, 0, 2, 0, 0, 0);
            RegisterBeatInfo(3, RhythmBeatTargetType.NORMAL, 4, 2, 0, 0, 0);

            RegisterBeatInfo(4, RhythmBeatTargetType.NORMAL, 0, 2, 0, 0, 0);
            RegisterBeatInfo(4, RhythmBeatTargetType.NORMAL, 2, 2, 0, 0, 0);
            RegisterBeatInfo(4, RhythmBeatTargetType.SPIN, 5.7f, 4, 0, 0, 0);

            RegisterBeatInfo(5, RhythmBeatTargetType.NORMAL, 0,         1.5f,   0, 20, 140);
            RegisterBeatInfo(5, RhythmBeatTargetType.NORMAL, 0.33333f,  1.5f,   0, 0, 120);
            RegisterBeatInfo(5, RhythmBeatTargetType.NORMAL, 0.66666f,  1.5f,   0, 340, 100);
            RegisterBeatInfo(5, RhythmBeatTargetType.NORMAL, 2,         1.5f,   0, 260, 20);
            RegisterBeatInfo(5, RhythmBeatTargetType.NORMAL, 2.333333f, 1.5f,   0, 240, 0);
            RegisterBeatInfo(5, RhythmBeatTargetType.NORMAL, 2.666666f, 1.5f,   0, 220, 340);
            RegisterBeatInfo(5, RhythmBeatTargetType.NORMAL, 4,         2,      0, 0, 0);
            RegisterBeatInfo(5, RhythmBeatTargetType.NORMAL, 6,         2,      0, 0, 0);

            RegisterBeatInfo(6, RhythmBeatTargetType.NORMAL, 0,         1.5f,   0, 340, 100);
            RegisterBeatInfo(6, RhythmBeatTargetType.NORMAL, 0.33333f,  1.5f,   0, 320, 80);
            RegisterBeatInfo(6, RhythmBeatTargetType.NORMAL, 0.66666f,  1.5f,   0, 300, 60);
            RegisterBeatInfo(6, RhythmBeatTargetType.NORMAL, 2,         1.5f,   0, 220, 340);
            RegisterBeatInfo(6, RhythmBeatTargetType.NORMAL, 2.333333f, 1.5f,   0, 200, 320);
            RegisterBeatInfo(6, RhythmBeatTargetType.NORMAL, 2.666666f, 1.5f,   0, 180, 300);
            RegisterBeatInfo(6, RhythmBeatTargetType.NORMAL, 4,         2,      0, 0, 0);
            RegisterBeatInfo(6, RhythmBeatTargetType.NORMAL, 5,         2,      0, 0, 0);
            RegisterBeatInfo(6, RhythmBeatTargetType.NORMAL, 6,         2,      0, 0, 0);
            RegisterBeatInfo(6, RhythmBeatTargetType.NORMAL, 7,         2,      0, 0, 0);

            RegisterBeatInfo(7, RhythmBeatTargetType.SPIN, 2, 4, 0, 0, 0);
            RegisterBeatInfo(7, RhythmBeatTargetType.SPIN, 6, 4, 0, 0, 0);
            RegisterBeatInfo(8, RhythmBeatTargetType.SPIN, 2, 4, 0, 0, 0);
            RegisterBeatInfo(8, RhythmBeatTargetType.NORMAL, 4, 2, 0, 0, 0);
            RegisterBeatInfo(8, RhythmBeatTargetType.NORMAL, 5, 2, 0, 0, 0);
            RegisterBeatInfo(8, RhythmBeatTargetType.NORMAL, 6, 2, 0, 0, 0);
            RegisterBeatInfo(8, RhythmBeatTargetType.NORMAL, 7, 2, 0, 0, 0);

            RegisterBeatInfo(9, RhythmBeatTargetType.NORMAL, 4, 2, 0, 0, 0);

            RegisterBeatInfo(10, RhythmBeatTargetType.NORMAL, 0, 2, 0, 0, 0);
            RegisterBeatInfo(10, RhythmBeatTargetType.SPIN, 5.7f, 4, 0, 0, 0);

            RegisterBeatInfo(11, RhythmBeatTargetType.NORMAL, 0, 2, 0, 0, 0);
            RegisterBeatInfo(11, RhythmBeatTargetType.NORMAL, 1, 2, 0, 0, 0);
            RegisterBeatInfo(11, RhythmBeatTargetType.NORMAL, 2, 2, 0, 0, 0);
            RegisterBeatInfo(11, RhythmBeatTargetType.NORMAL, 4, 2, 0, 0, 0);
            RegisterBeatInfo(11, RhythmBeatTargetType.NORMAL, 5, 2, 0, 0, 0);
            RegisterBeatInfo(11, RhythmBeatTargetType.NORMAL, 6, 2, 0, 0, 0);

            RegisterBeatInfo(12, RhythmBeatTargetType.NORMAL, 0, 2, 0, 0, 0);
            RegisterBeatInfo(12, RhythmBeatTargetType.NORMAL, 1, 2, 0, 0, 0);
            RegisterBeatInfo(12, RhythmBeatTargetType.NORMAL, 2, 2, 0, 0, 0);
            RegisterBeatInfo(12, RhythmBeatTargetType.SPIN, 5.7f, 4, 0, 0, 0);
        }

        /// <summary>
        /// Alternative fixed table with 11 clips. Its beats use clip indices 0 to 4 and 6 to 10, so
        /// clip 5 has no beats.
        /// </summary>
        void BeepBeepIAmASheepTest()
        {
            RegisterClipInfo(2.735f, 17.935f, 16);
            RegisterClipInfo(17.96f, 25.56f, 8);
            RegisterClipInfo(25.575f, 40.775f, 16);
            RegisterClipInfo(40.81f, 56.01f, 16);
            RegisterClipInfo(56.04f, 71.24f, 16);
            RegisterClipInfo(71.3f, 75.1f, 4);
            RegisterClipInfo(75.1f, 82.7f, 8);
            RegisterClipInfo(82.7f, 97.9f, 16);
            RegisterClipInfo(97.95f, 113.15f, 16);
            RegisterClipInfo(113.2f, 128.4f, 16);
            RegisterClipInfo(128.425f, 136.025f, 8);


            RegisterBeatInfo(0, RhythmBeatTargetType.NORMAL, 0, 2, 0, 0, 0);
            RegisterBeatInfo(0, RhythmBeatTargetType.NORMAL, 4, 2, 0, 0, 0);
            RegisterBeatInfo(0, RhythmBeatTargetType.NORMAL, 8, 2, 0, 0, 0);
            RegisterBeatInfo(0, RhythmBeatTargetType.NORMAL, 8.5f, 2, 0, 0, 0);
            RegisterBeatInfo(0, RhythmBeatTargetType.NORMAL, 12, 2, 0, 0, 0);
            RegisterBeatInfo(0, RhythmBeatTargetType.NORMAL, 12.5f, 2, 0, 0, 0);

            RegisterBeatInfo(1, RhythmBeatTargetType.NORMAL, 0, 2, 0, 0, 0);
            RegisterBeatInfo(1, RhythmBeatTargetType.NORMAL, 4, 2, 0, 0, 0);
            RegisterBeatInfo(1, RhythmBeatTargetType.SPIN, 6.95f, 4, 0, 0, 0);

            RegisterBeatInfo(2, RhythmBeatTargetType.NORMAL, 0, 2, 0, 0, 0);
            RegisterBeatInfo(2, RhythmBeatTargetType.NORMAL, 2, 2, 0, 0, 0);
            RegisterBeatInfo(2, RhythmBeatTargetType.NORMAL, 4, 2, 0, 0, 0);
            RegisterBeatInfo(2, RhythmBeatTargetType.NORMAL, 6, 2, 0, 0, 0);
            RegisterBeatInfo(2, RhythmBeatTargetType.NORMAL, 8, 2, 0, 0, 0);
            RegisterBeatInfo(2, RhythmBeatTargetType.NORMAL, 10, 2, 0, 0, 0);
            RegisterBeatInfo(2, RhythmBeatTargetType.NORMAL, 12, 2, 0, 0, 0);
            RegisterBeatInfo(2, RhythmBeatTargetType.NORMAL, 14, 2, 0, 0, 0);

            RegisterBeatInfo(3, RhythmBeatTargetType.NORMAL, 0, 2, 0, 0, 0);
            RegisterBeatInfo(3, RhythmBeatTargetType.NORMAL, 4, 2, 0, 0, 0);
            RegisterBeatInfo(3, RhythmBeatTargetType.NORMAL, 8, 2, 0, 0, 0);
            RegisterBeatInfo(3, RhythmBeatTargetType.NORMAL, 8.5f, 2, 0, 0, 0);
            RegisterBeatInfo(3, RhythmBeatTargetType.NORMAL, 12, 2, 0, 0, 0);
            RegisterBeatInfo(3, RhythmBeatTargetType.NORMAL, 12.5f, 2, 0, 0, 0);

            RegisterBeatInfo(4, RhythmBeatTargetType.NORMAL, 0, 2, 0, 0, 0);
            RegisterBeatInfo(4, RhythmBeatTargetType.NORMAL, 2.5f, 2, 0, 0, 0);
            RegisterBeatInfo(4, RhythmBeatTargetType.NORMAL, 3.5f, 2, 0, 0, 0);
            RegisterBeatInfo(4, RhythmBeatTargetType.NORMAL, 4, 2, 0, 0, 0);
            RegisterBeatInfo(4, RhythmBeatTargetType.NORMAL, 6.96f, 1, 0, 0, 0);
            RegisterBeatInfo(4, RhythmBeatTargetType.NORMAL, 8, 2, 0, 0, 0);
            RegisterBeatInfo(4, RhythmBeatTargetType.NORMAL, 10.5f, 2, 0, 0, 0);
            RegisterBeatInfo(4, RhythmBeatTargetType.NORMAL, 11.5f, 2, 0, 0, 0);
            RegisterBeatInfo(4, RhythmBeatTargetType.NORMAL, 12, 2, 0, 0, 0);
            RegisterBeatInfo(4, RhythmBeatTargetType.SPIN, 16, 6, 0, 0, 0);

            RegisterBeatInfo(6, RhythmBeatTargetType.NORMAL, 0, 2, 0, 0, 0);
            RegisterBeatInfo(6, RhythmBeatTargetType.NORMAL, 4, 2, 0, 0, 0);
            RegisterBeatInfo(6, RhythmBeatTargetType.SPIN, 6.95f, 4, 0, 0, 0);

            RegisterBeatInfo(7, RhythmBeatTargetType.NORMAL, 0, 2, 0, 0, 0);
            RegisterBeatInfo(7, RhythmBeatTargetType.NORMAL, 2, 2, 0, 0, 0);
            RegisterBeatInfo(7, RhythmBeatTargetType.NORMAL, 4, 2, 0, 0, 0);
            RegisterBeatInfo(7, RhythmBeatTargetType.NORMAL, 6, 2, 0, 0, 0);
            RegisterBeatInfo(7, RhythmBeatTargetType.NORMAL, 8, 2, 0, 0, 0);
            RegisterBeatInfo(7, RhythmBeatTargetType.NORMAL, 10, 2, 0, 0, 0);
            RegisterBeatInfo(7, RhythmBeatTargetType.NORMAL, 12, 2, 0, 0, 0);
            RegisterBeatInfo(7, RhythmBeatTargetType.NORMAL, 14, 2, 0, 0, 0);

            RegisterBeatInfo(8, RhythmBeatTargetType.NORMAL, 0, 2, 0, 0, 0);
            RegisterBeatInfo(8, RhythmBeatTargetType.NORMAL, 4, 2, 0, 0, 0);
            RegisterBeatInfo(8, RhythmBeatTargetType.NORMAL, 8, 2, 0, 0, 0);
            RegisterBeatInfo(8, RhythmBeatTargetType.NORMAL, 8.5f, 2, 0, 0, 0);
            RegisterBeatInfo(8, RhythmBeatTargetType.NORMAL, 12, 2, 0, 0, 0);
            RegisterBeatInfo(8, RhythmBeatTargetType.NORMAL, 12.5f, 2, 0, 0, 0);

            RegisterBeatInfo(9, RhythmBeatTargetType.NORMAL, 0, 2, 0, 0, 0);
            RegisterBeatInfo(9, RhythmBeatTargetType.NORMAL, 2.5f, 2, 0, 0, 0);
            RegisterBeatInfo(9, RhythmBeatTargetType.NORMAL, 3.5f, 2, 0, 0, 0);
            RegisterBeatInfo(9, RhythmBeatTargetType.NORMAL, 4, 2, 0, 0, 0);
            RegisterBeatInfo(9, RhythmBeatTargetType.NORMAL, 6.96f, 1, 0, 0, 0);
            RegisterBeatInfo(9, RhythmBeatTargetType.NORMAL, 8, 2, 0, 0, 0);
            RegisterBeatInfo(9, RhythmBeatTargetType.NORMAL, 10.5f, 2, 0, 0, 0);
            RegisterBeatInfo(9, RhythmBeatTargetType.NORMAL, 11.5f, 2, 0, 0, 0);
            RegisterBeatInfo(9, RhythmBeatTargetType.NORMAL, 12, 2, 0, 0, 0);
            RegisterBeatInfo(9, RhythmBeatTargetType.SPIN, 16, 6, 0, 0, 0);

            RegisterBeatInfo(10, RhythmBeatTargetType.NORMAL, 4, 2, 0, 0, 0);
            RegisterBeatInfo(10, RhythmBeatTargetType.NORMAL, 4.5f, 2, 0, 0, 0);
        }

        /// <summary>
        /// A clip's index is its position in clipList, which is the number a beat passes as its
        /// first argument. clipList is never cleared here, so each clip-mode GetBeats call, one per
        /// AddPlayer, appends another full set of clips after the existing ones.
        /// </summary>
        void RegisterClipInfo(float sT, float eT, int bC)
        {
            clipList.Add(new RhythmClip(this, sT, eT, bC));
        }

        /// <summary>
        /// Each beat's index is its position in the list being built. Every non-NORMAL type becomes
        /// a spin beat. A NORMAL beat becomes a normal beat only when its start and end degrees are
        /// equal modulo 360, and otherwise a holding beat. For example, 0 and 360 gives 360 % 360 =
        /// 0 and a normal beat, while 340 and 100 gives 240 and a holding beat.
        /// </summary>
        void RegisterBeatInfo(int sCI, RhythmBeatTargetType bTM, float bI, float bC, float bh = 0, int sd = 0, int ed = 0)
        {
            int index = beatList.Count;

            if (bTM == RhythmBeatTargetType.NORMAL)
            {
                if (Mathf.Abs(ed - sd) % 360 == 0)
                {
                    beatList.Add(new RhythmNormalBeat(this, sCI, index, bTM, bI, bC, bh, sd, ed));
                }
                else
                {
                    beatList.Add(new RhythmHoldingBeat(this, sCI, index,bTM, bI, bC, bh, sd, ed));
                }
            }
            else
            {
                beatList.Add(new RhythmSpinBeat(this, sCI, index, bTM, bI, bC, bh, sd, ed));
            }
        }

        /// <summary>
        /// Cycled through by AddPlayer using the player index; each list must hold at least one
        /// entry.
        /// </summary>
        public List<Light> spotLights = new List<Light>();
        public List<TempCounter> scoreUI = new List<TempCounter>();

        /// <summary>
        /// Source of the PREPARATION countdown and of the signal that ends that phase.
        /// </summary>
        public TimeLooper timeLoop;

        public GameObject trailPrefab;
        public Vector3 trailOffset = new Vector3(0, -0.072f, 0);
        public float timeFade = 0.001f;
    }
}
