using Biped;
using Biped.GameCmd;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class GameplayJobsTests
{
    public GameplayJobsTests(BootedGame game) { }

    // What the level's dialog prefabs hold (the prefabs themselves are art data, not shipped).
    static void DialogPrefab<T>(string name) where T : Component
    {
        var prefab = Resources.Load<GameObject>("Prefab/UI/Dialog/" + name);
        if (!prefab.GetComponent<T>())
            prefab.AddComponent<T>();
    }

    internal static Level BuildLevel()
    {
        foreach (var left in Object.FindObjectsOfType<Level>()) // a failed test's level
            Destroy(left);
        DialogPrefab<OverlayBubbleDialogHandler>("DialogCanvas");
        DialogPrefab<HintBubbleDialogHandler>("DialogCanvas");
        DialogPrefab<IconBubbleDialog>("IconBubbleDialog");
        DialogPrefab<ObjectBubbleDialog>("ObjectBubbleDialog");
        DialogPrefab<ChatBubbleDialog>("ExpressBubbleDialog");
        DialogPrefab<LimbHintBubbleDialog>("LimbHintDialog");
        DialogPrefab<LimbCountBubbleDialog>("LimbCountBubbleDialog");
        DialogPrefab<CheckMarkBubbleDialog>("CheckMarkBubbleDialog");
        LevelLoadingState.targetState = EGameState.LocalGame; // as when the game loads a local level
        SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Clear(); // its room holds only the test's players
        var shelf = new GameObject("scene");
        shelf.SetActive(false);
        var root = new GameObject("Biped.Level");
        root.transform.SetParent(shelf.transform);
        var level = root.AddComponent<Level>();
        root.AddComponent<CreatureRegister>();
        var camera = new GameObject("PlayerCamera");
        camera.transform.SetParent(root.transform);
        camera.AddComponent<Camera>();
        camera.AddComponent<AllRoundCamera>();
        root.AddComponent<CameraConfig>().playerCameraPrefab = camera;
        return level;
    }

    internal static T Child<T>(Level level, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(level.transform);
        go.AddComponent<Entity>();
        return go.AddComponent<T>();
    }

    internal static void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
            EngineHost.RunFrame(1f / 60f);
    }

    internal static void Start(Level level)
    {
        var shelf = level.transform.parent;
        level.transform.SetParent(null);
        shelf.gameObject.SetActive(true);
    }

    internal static void Destroy(Level level)
    {
        Object.Destroy(level.gameObject);
        Run(1);
    }

    // The level's fixed tick drives a timer switch, whose event counts a counter up until the
    // counter's switch matches.
    [Fact]
    public void LevelTickDrivesATimerSwitchIntoACounterMatch()
    {
        var level = BuildLevel();
        var timer = Child<TimerSwitch>(level, "timer");
        var counter = Child<Counter>(level, "counter");
        counter.maxCount = 10;
        var match = counter.gameObject.AddComponent<CounterSwitch>();
        match.referenceCount = 2;
        timer.intervalFrame = 5;
        timer.eventList.Add(new SwitchEvent());
        timer.eventList[0].AddListener(n => counter.Increment(1));
        int matchedAt = 0;
        match.matchEvent.AddListener(n => matchedAt = TimeCounter.TickID);
        Start(level);

        Run(20);

        Assert.True(TimeCounter.TickID > 12, "the level ticked " + TimeCounter.TickID);
        Assert.Equal(1, match.matchSeq);
        Assert.Equal(2 + (TimeCounter.TickID - 10) / 5, counter.count);
        Assert.InRange(matchedAt, 10, 11);
        Destroy(level);
    }

    // A switch's Do starts a platform's looper; each tick moves its kinematic body along the curve.
    [Fact]
    public void PlatformMovesToItsEndOffsetAfterDo()
    {
        var level = BuildLevel();
        var platform = Child<MoveablePlatform>(level, "platform");
        var body = platform.gameObject.AddComponent<Rigidbody>();
        platform.endOffset = new Vector3(3, 0, 0);
        JsonUtility.FromJsonOverwrite("{\"m_Keys\":[{\"time\":0,\"value\":0,\"outTangent\":1},{\"time\":1,\"value\":1,\"inTangent\":1}]}", platform.moveCurve);
        platform.timeLooper = new TimeLooper { loopType = LooperType.LT_STOP, phaseTickCount = 30, phaseRatio = 1 };
        Start(level);
        Run(2);

        platform.Do();
        Run(16);
        Assert.True(platform.isMoving);
        Assert.InRange(body.position.x, 0.5f, 2.5f);
        Run(30);

        Assert.False(platform.isMoving);
        Assert.Equal(new Vector3(3, 0, 0), body.position);
        Destroy(level);
    }

    // An object on a spline moves along it each tick toward its destination locator, facing along the curve.
    [Fact]
    public void SplineMoveObjectStopsAtItsLocatorsAlongTheCurve()
    {
        var level = BuildLevel();
        var mover = Child<SplineMoveObject>(level, "mover");
        var spline = mover.gameObject.AddComponent<Spline>(); // a symmetric arc from (0,0,0) to (2,0,0) bulging toward +z
        spline.nodes.Add(new SplineNode { position = Vector3.zero, direction = new Vector3(0, 0, 1) });
        spline.nodes.Add(new SplineNode { position = new Vector3(2, 0, 0), direction = new Vector3(2, 0, -1) });
        mover.rig = Part<Rigidbody>(level, "carried");
        mover.rotateTag = true;
        foreach (float ratio in new[] { 0f, 0.5f, 1f })
            mover.locatorList.Add(new SplineMoveLocator { ratio = ratio, frame = 10 });
        mover.startLocatorDestinationIndex = 1;
        Start(level);

        Run(20);
        Assert.True(Vector3.Distance(new Vector3(1, 0, 0.75f), mover.rig.position) < 1e-3f, mover.rig.position.ToString());
        Assert.True(Vector3.Distance(Vector3.right, mover.rig.rotation * Vector3.forward) < 1e-3f);
        mover.SetLocatorDestinationIndex(2);
        Run(20);
        Assert.True(Vector3.Distance(new Vector3(2, 0, 0), mover.rig.position) < 1e-3f, mover.rig.position.ToString());
        Destroy(level);
    }

    // A per-frame mover on a looping route that pauses after each segment: at 30 frames a second two ticks pass
    // between its frames, and it still halts where its first segment ends.
    [Fact]
    public void SimpleMoveObjectPausesAtTheEndOfEachSegment()
    {
        var level = BuildLevel();
        var mover = Child<SimpleMoveObject>(level, "mover");
        mover.moveFixedUpdateTag = false;
        mover.aoiRange = 50;
        mover.transList.Add(Part<Transform>(level, "carried"));
        var route = mover.moveRoute = mover.gameObject.AddComponent<SimpleMoveRoute>();
        route.structureType = SimpleMoveRouteStructureType.LOOP;
        route.motionType = SimpleMoveRouteMotionType.PERSEGMENT;
        var a = Part<SimpleMoveTransform>(level, "a");
        var b = Part<SimpleMoveTransform>(level, "b");
        b.transform.position = new Vector3(4, 0, 0);
        var linear = Part<SimpleMoveTransition>(level, "linear");
        JsonUtility.FromJsonOverwrite("{\"m_Keys\":[{\"time\":0,\"value\":0,\"outTangent\":1},{\"time\":1,\"value\":1,\"inTangent\":1}]}", linear.translateCurve);
        route.segmentList.Add(new SimpleMoveRouteSegment { frame = 4, startTransform = a, endTransform = b, transition = linear, translateTag = true });
        route.segmentList.Add(new SimpleMoveRouteSegment { frame = 4, startTransform = b, endTransform = a, transition = linear, translateTag = true });
        Start(level);

        for (int i = 0; i < 10; i++)
            EngineHost.RunFrame(1f / 30f);
        Assert.Equal(new Vector3(4, 0, 0), mover.transList[0].position);
        Assert.False(mover.movePendingUpdateTag);
        Destroy(level);
    }

    // The console's challenge command starts the challenge of its group and later ends it; the challenge
    // area system scores and records it. The marker on an end zone turns active only when it ends.
    [Fact]
    public void ChallengeCommandStartsAndEndsAChallengeThatIsScored()
    {
        var level = BuildLevel();
        var challenge = Child<Challenge>(level, "challenge");
        challenge.groupID = 7;
        var endZone = Child<ChallengeArea>(level, "end zone");
        endZone.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        endZone.challengeAreaType = ChallengeAreaType.Challenge_End_Area;
        var marker = new GameObject("marker");
        marker.transform.SetParent(endZone.transform);
        var animator = marker.AddComponent<Animator>();
        animator.runtimeAnimatorController = new RuntimeAnimatorController { states = {
            new AnimatorState { name = "init", trigger = "init" }, new AnimatorState { name = "active", trigger = "active" } } };
        var decal = marker.AddComponent<PelbeRa.Decals.Sliced9Projection>();
        var display = marker.AddComponent<ChallengeAreaDisplay>();
        display.challenge = challenge;
        display.initTrigger = "init";
        display.activeTrigger = "active";
        display.completeDelay.time = 1;
        Start(level);
        Run(2);

        SimpleSingleton<GameCommandSystem>.Instance.ExecuteGameCommand("challenge 7 0");
        Run(30);
        Assert.Equal(ChallengeState.CS_START, challenge.state);
        Assert.InRange(challenge.fProcessTime, 0.4f, 0.6f);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("init"));
        SimpleSingleton<GameCommandSystem>.Instance.ExecuteGameCommand("challenge 7 1");

        var areas = (ChallengeAreaSystem)ECS.Current.GetEntitySystem(EntitySystemType.EST_ChallengeAreaSystem);
        Assert.Equal(ChallengeState.CS_COMPLETE, challenge.state);
        Assert.Equal(100f, challenge.fScore);
        Assert.Equal(100, areas.CalcAverageScore());
        Run(1);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("active"));
        Assert.True(decal.ColorUpdate); // until the complete delay has passed
        Destroy(level);
    }

    // A body's trigger collector enters a plane zone; the force controller system turns its gravity
    // toward the zone's floor, and back to world gravity when it leaves.
    [Fact]
    public void ForceZoneEnteredTurnsTheBodysGravity()
    {
        var level = BuildLevel();
        var control = Child<ForceController>(level, "ball");
        control.rigidbodyList.Add(control.gameObject.AddComponent<Rigidbody>());
        var sense = Part<SphereCollider>(control, "sense").gameObject;
        sense.GetComponent<Collider>().isTrigger = true;
        control.triggerCollectorList.Add(sense.AddComponent<TriggerCollector>());
        var wall = Part<Transform>(level, "wall").gameObject;
        wall.transform.rotation = Quaternion.Euler(0, 0, 90); // its up is -x: it pulls toward +x
        var zoneTrigger = wall.AddComponent<BoxCollider>();
        zoneTrigger.isTrigger = true;
        var zone = wall.AddComponent<ForcePlaneZone>();
        zone.colliderFilterTag = false;
        Start(level);
        Run(2);

        sense.SendMessage("OnTriggerEnter", zoneTrigger);
        Run(4); // the zones are sensed every 4th tick
        Assert.Same(zone, control.zone);
        Assert.True(Vector3.Distance(new Vector3(9.81f, 0, 0), control.force) < 1e-3f, control.force.ToString());

        sense.SendMessage("OnTriggerExit", zoneTrigger);
        Run(4);
        Assert.Null(control.zone);
        Assert.Equal(new Vector3(0, -9.81f, 0), control.force);
        Destroy(level);
    }

    // A creature as its prefab holds it: the root's parts, and a ragdoll of five named bodies jointed together.
    static GameObject CreaturePrefab(Transform shelf)
    {
        var root = new GameObject("Creature");
        root.transform.SetParent(shelf);
        foreach (var type in new[] { typeof(Entity), typeof(Creature), typeof(CreatureRagdoll), typeof(CreatureSkeleton),
            typeof(CreatureInput), typeof(CreatureStatus), typeof(CreatureRespawn), typeof(InputVibration), typeof(ForceController),
            typeof(CreatureGoodMotion), typeof(CreatureGoodAttach), typeof(CreatureSensor), typeof(CreatureHit),
            typeof(CreatureHitReceiver), typeof(CreatureAvatar) })
            root.AddComponent(type);
        root.GetComponent<Creature>().playerType = PlayerType.PT_Player;
        var gravity = root.GetComponent<ForceController>();
        var ragdoll = Part<Entity>(root.transform, "Ragdoll").gameObject;
        ragdoll.AddComponent<Ragdoll>();
        ragdoll.AddComponent<Skeleton>();
        Rigidbody core = null, leg = null;
        foreach (string name in new[] { "CoreBody", "LeftLeg", "LeftFoot", "RightLeg", "RightFoot" })
        {
            var part = Part<Entity>(ragdoll.transform, name).gameObject;
            part.layer = LayerMask.NameToLayer("Creature");
            var body = part.AddComponent<Rigidbody>();
            part.AddComponent<BoxCollider>();
            part.AddComponent<CollisionCollector>();
            Part<Transform>(part.transform, "Graphics");
            gravity.rigidbodyList.Add(body);
            if (name == "CoreBody")
            {
                core = body;
                part.AddComponent<AreaSensor>();
                part.AddComponent<ItemCollector>();
                continue;
            }
            part.AddComponent<ConfigurableJoint>().connectedBody = name.EndsWith("Leg") ? core : leg;
            if (name.EndsWith("Leg"))
                leg = body;
            else
            {
                part.AddComponent<GroundChecker>();
                part.AddComponent<ForceController>();
            }
        }
        return root;
    }

    // Starts a level whose room holds one player; returns that player once it registered.
    static Creature StartWithPlayer(Level level, bool aiInput = false, bool local = false)
    {
        return StartWithPlayers(level, 1, aiInput, local)[0];
    }

    internal static System.Collections.Generic.List<Creature> StartWithPlayers(Level level, int count, bool aiInput = false, bool local = false, bool goodAI = false, bool creatureUI = false, bool simpleAI = false)
    {
        for (int i = 0; i < count; i++) // one prefab per player, as the boy and the girl
        {
            level.playerPrefab.Add(CreaturePrefab(level.transform.parent));
            if (aiInput)
                level.playerPrefab[i].AddComponent<CreatureAIInput>();
        }
        if (goodAI)
            level.playerPrefab[0].AddComponent<CreatureGoodInputAI>();
        if (creatureUI)
            level.playerPrefab[0].AddComponent<CreatureUI>();
        if (simpleAI) // the simple AI on a default motion, as an NPC's prefab holds it, and a dog on a universal motion
        {
            var prefab = level.playerPrefab[0];
            foreach (var type in new[] { typeof(CreatureDefaultMotion), typeof(CreatureSimpleAI), typeof(CreatureUniversalMotion), typeof(Dog) })
                prefab.AddComponent(type);
            prefab.GetComponent<CreatureUniversalMotion>().moveUnit = prefab.transform;
            var unit = prefab.AddComponent<CreatureDefaultMotionUnifiedUnit>(); // one unit for every pair of limb states
            var row = new CreatureDefaultMotionUnitMatrix.CreatureDefaultMotionUnitRow { columns = new CreatureDefaultMotionUnit[] { unit, unit, unit, unit } };
            prefab.GetComponent<CreatureDefaultMotion>().unitMatrix = new CreatureDefaultMotionUnitMatrix { rows = new[] { row, row, row, row } };
        }
        var born = new GameObject("born");
        born.transform.position = new Vector3(5, 1, 0);
        level.bornPoint.Add(born.transform);
        var players = SimpleSingleton<GameRoomInfo>.Instance.creatureInfos;
        for (uint i = 1; i <= count; i++)
            players.Add(new CreatureInfo(local ? LobbySystem.Instance.LocalUID() : 0, "p" + i, 0) { creatureIdx = i });
        try
        {
            Start(level);
            Run(3);
        }
        finally { players.Clear(); }
        Assert.Equal(count, Register.players.Count);
        return Register.players;
    }

    static CreatureRegister Register => (CreatureRegister)ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CreatureRegister);

    // The level spawns the room's players from its prefab at the born point; they register on the
    // first tick and get the level's camera, whose view turns a stick pushed up into a step away from it.
    [Fact]
    public void PlayerIsSpawnedAtTheBornPointAndRegistered()
    {
        var level = BuildLevel();
        var creature = StartWithPlayer(level);
        Assert.Equal(1u, creature.creatureIdx);
        Assert.Equal(new Vector3(5, 1, 0), creature.transform.position);
        Assert.Contains(creature, level.creatures);
        Assert.Same(level.GetComponent<CameraConfig>().playerCameraPrefab, creature.attachedCamera.gameObject);
        Run(1);
        Assert.True(Vector3.Distance(Vector3.forward, creature.motion.body.inputStickCamRotation * Vector3.up) < 1e-3f);
        Destroy(level);
    }

    // A player who joins on the tick another leaves (the same number of entities) is registered too.
    [Fact]
    public void PlayerJoiningAsAnotherLeavesIsRegistered()
    {
        var level = BuildLevel();
        var leaving = StartWithPlayers(level, 2)[1];
        foreach (var entity in leaving.GetComponentsInChildren<Entity>())
            ECS.Current.DestroyEntity(entity.entityID);
        var spawn = (EntitySpawnSystem)ECS.Current.GetEntitySystem(EntitySystemType.EST_SpawnSystem);
        spawn.SpawnPlayer(new CreatureInfo(0, "p3", 0) { creatureIdx = 3 }, 0, level.playerPrefab[0]);
        Run(2);
        Assert.Contains(Register.players, p => p.creatureIdx == 3);
        Destroy(level);
    }

    // In a per-player camera mode each player gets a camera of its own, and the screen is split between them.
    [Fact]
    public void EachPlayerGetsItsOwnCameraInPerPlayerMode()
    {
        var level = BuildLevel();
        level.GetComponent<CameraConfig>().cameraMode = CameraMode.CM_1_1;
        var players = StartWithPlayers(level, 2);
        Assert.NotSame(players[0].attachedCamera, players[1].attachedCamera);
        Assert.Equal(new Rect(0, 0, 0.5f, 1), players[0].attachedCamera.thisCamera.rect);
        Assert.Equal(new Rect(0.5f, 0, 0.5f, 1), players[1].attachedCamera.thisCamera.rect);
        foreach (var player in players)
            Object.Destroy(player.attachedCamera.gameObject);
        Destroy(level);
    }

    // A level loaded at a save point spawns the room's players there, two players with one born point too.
    [Fact]
    public void PlayersLoadedAtASavePointSpawnThere()
    {
        var level = BuildLevel();
        var save = AreaChild<SavePointArea>(level, new Vector3(2, 0, 0)).GetComponent<SavePointArea>();
        save.uniqueIdx = save.subLv = 1;
        SaveLoadSystem.TargetLoadIndx = 1;
        System.Collections.Generic.List<Creature> pair;
        try { pair = StartWithPlayers(level, 2); }
        finally { SaveLoadSystem.TargetLoadIndx = 0; }
        Assert.Equal(new Vector3(2, 0, 0), pair[1].transform.position);
        Destroy(level);
    }

    static Collider AreaChild<T>(Level level, Vector3 at) where T : Area
    {
        var area = Child<T>(level, typeof(T).Name);
        area.transform.position = at;
        var trigger = area.GetComponent<Collider>(); // added as the area requires one
        trigger.isTrigger = true;
        return trigger;
    }

    // A player who reached a checkpoint and then falls into a dead area dies, is counted, and
    // respawns at the checkpoint.
    [Fact]
    public void PlayerDyingInADeadAreaRespawnsAtTheCheckpoint()
    {
        var level = BuildLevel();
        var checkpoint = AreaChild<CheckPointArea>(level, new Vector3(10, 0, 0));
        var point = checkpoint.GetComponent<CheckPointArea>();
        point.subLv = point.triggerCreatureCount = 1;
        point.pointType = CheckPointType.BIRTH_POINT;
        var pit = AreaChild<DeadArea>(level, new Vector3(20, -5, 0));
        var creature = StartWithPlayer(level);
        var core = creature.core.coreSensor.GetComponent<TriggerCollector>();

        core.gameObject.SendMessage("OnTriggerEnter", checkpoint);
        Run(10);
        core.gameObject.SendMessage("OnTriggerExit", checkpoint);
        core.gameObject.SendMessage("OnTriggerEnter", pit);
        Run(15);
        Assert.Equal(EntityLiveType.DEAD, creature.creatureStatus.liveType);
        Assert.Equal(1, Register.curDeadCnt);

        core.gameObject.SendMessage("OnTriggerExit", pit);
        Run(130);
        Assert.Equal(EntityLiveType.NORMAL, creature.creatureStatus.liveType);
        Assert.True(Vector3.Distance(new Vector3(10, 0, 0), creature.core.corePart.rigidbody.position) < 1f, creature.core.corePart.rigidbody.position.ToString());
        Destroy(level);
    }

    // Sticks written on the creature's AI input reach its input each tick, and the motion steps
    // with the leg whose stick is held.
    [Fact]
    public void HeldStickMakesTheBodyStepWithThatLeg()
    {
        var level = BuildLevel();
        var creature = StartWithPlayer(level, aiInput: true);
        var sticks = creature.GetComponent<CreatureAIInput>();

        sticks.leftStick = Vector2.up;
        Run(20);
        Assert.Equal(CreatureGoodMotionState.STEPLEFT, creature.motion.body.state);

        sticks.leftStick = Vector2.zero;
        sticks.rightStick = Vector2.up;
        Run(20);
        Assert.Equal(CreatureGoodMotionState.STEPRIGHT, creature.motion.body.state);
        Destroy(level);
    }

    // A skating foot pulls with the skate's land force while on the ground and its non-land force
    // while it touches nothing.
    [Fact]
    public void SkatingFootPullsWithTheForceOfItsContact()
    {
        var level = BuildLevel();
        var creature = StartWithPlayer(level);
        var skate = creature.gameObject.AddComponent<SkateMoveUnit>();
        skate.pullFootSkateLandForce = 10;
        skate.pullFootSkateNonLandForce = 2;
        creature.leftLimb.groundChecker.contactType = GroundCheckerContactType.NONE;
        skate.CalculateSkateFootForce(creature.leftLimb);
        Assert.Equal(2, creature.leftLimb.movePullForce);
        creature.leftLimb.groundChecker.contactType = GroundCheckerContactType.LAND;
        skate.CalculateSkateFootForce(creature.leftLimb);
        Assert.Equal(10, creature.leftLimb.movePullForce);
        Destroy(level);
    }

    // A local player is driven through an input device; a rumble asked of the creature is merged
    // by the vibration system for that device until its frames run out.
    [Fact]
    public void LocalPlayersRumbleIsMergedUntilItRunsOut()
    {
        var level = BuildLevel();
        var creature = StartWithPlayer(level, local: true);
        Assert.NotNull(creature.GetComponent<EntityInputDevice>());

        creature.vibration.Vibrate(10, 0.5f);
        Run(2);
        Assert.Equal(0.5f, creature.vibration.vibrationLeftMotorIntensity);
        Assert.True(creature.vibration.vibrationActiveTag);
        Run(12);
        Assert.Empty(creature.vibration.vibrationInfoList);
        Assert.Equal(0f, creature.vibration.vibrationLeftMotorIntensity);
        Destroy(level);
    }

    // A player whose core enters a coin's area takes it; the coins count in the player's items, and a moon
    // stays in the archive only if the run is kept.
    [Fact]
    public void PlayerTakesTheCoinWhoseAreaItEnters()
    {
        var level = BuildLevel();
        var coin = AreaChild<ItemArea>(level, new Vector3(2, 0, 0));
        var item = coin.GetComponent<ItemArea>();
        item.itemType = ItemType.Item_Type_Coin;
        item.takenCount = 3;
        var moon = AreaChild<ItemArea>(level, new Vector3(3, 0, 0)).GetComponent<ItemArea>();
        moon.itemType = ItemType.Item_Type_Moon;
        moon.uniqueID = 7;
        var creature = StartWithPlayer(level);
        SimpleSingleton<GameCommandSystem>.Instance.ExecuteGameCommand("clear");

        creature.core.coreSensor.gameObject.SendMessage("OnTriggerEnter", coin);
        creature.core.coreSensor.gameObject.SendMessage("OnTriggerEnter", moon.GetComponent<Collider>());
        Run(6);
        moon.UpdateTakeIdx(0); // the moon given again still counts once
        moon.UpdateTakeIdx((int)creature.creatureIdx);

        Assert.True(item.IsTaken());
        Assert.Equal(3, Assert.Single(creature.listItem, c => c.type == ItemType.Item_Type_Coin).collectCount);
        Assert.Equal(1u, ArchiveManager.data.collectData.UniqueCnt());
        Destroy(level); // left unfinished: the moon is not kept
        Assert.Equal(0u, ArchiveManager.data.collectData.UniqueCnt());
    }

    // A co-op level plays once its welcome timer is up; a player reaching the goal sub-level's
    // checkpoint, and the goal's call to SetLevelComplete, finish the level and its mode after its closing delay.
    [Fact]
    public void LevelIsCompleteAfterThePlayerReachedTheGoal()
    {
        var level = BuildLevel();
        level.goalSublLevelIndex = 2;
        var mode = level.gameObject.AddComponent<CoopMode>();
        level.levelMode = mode;
        mode.welcomeTimer.time = 30;
        var goal = AreaChild<CheckPointArea>(level, new Vector3(10, 0, 0));
        var point = goal.GetComponent<CheckPointArea>();
        point.subLv = 2;
        point.triggerCreatureCount = 1;
        var creature = StartWithPlayer(level);
        Assert.Equal(CoopMode.State.LevelStart, mode.state);
        var subLevels = (SubLevelSystem)ECS.Current.GetEntitySystem(EntitySystemType.EST_SubLevelSystem);
        creature.core.coreSensor.gameObject.SendMessage("OnTriggerEnter", goal);
        Run(30);
        Assert.True(subLevels.IsLevelToEnd());
        Assert.False(subLevels.IsLevelComplete());
        Assert.Equal(CoopMode.State.LevelGaming, mode.state);

        var room = SimpleSingleton<GameRoomInfo>.Instance;
        uint selected = room.curLevelSelected;
        room.curLevelSelected = 1; // as chosen in the lobby
        try
        {
            level.SetLevelComplete(0.5f);
            Run(4 * 60);
            Assert.False(subLevels.IsLevelComplete());
            Run(40);
            Assert.True(subLevels.IsLevelComplete());
            Assert.Equal(2, mode.subLevelCompleteIndex);
            Assert.Equal(CoopMode.State.LevelFinish, mode.state);
        }
        finally
        {
            GameState.isLevelComplete = false;
            room.curLevelSelected = selected;
        }
        Destroy(level);
    }

    static Collision Touch(Collider own, Collider other, Vector3 normal, Vector3? velocity = null)
    {
        return new Collision { collider = other, relativeVelocity = velocity ?? Vector3.down, contacts = new[] { new ContactPoint { thisCollider = own, otherCollider = other, point = own.transform.position, normal = normal } } };
    }

    // A plate counts the feet standing on it (contacts of both sides, fed each physics step); its count
    // switch turns on while a foot stands there and off when it leaves.
    [Fact]
    public void FootOnAPlateTurnsItsLimbCountSwitchOn()
    {
        var level = BuildLevel();
        var plate = Child<CollisionCollector>(level, "plate");
        var plateCollider = plate.gameObject.AddComponent<BoxCollider>();
        plate.gameObject.AddComponent<CreatureLimbChecker>();
        var sw = plate.gameObject.AddComponent<CreatureLimbCountSwitch>();
        sw.condType = CondType.CondMoreEq;
        int on = 0, off = 0;
        sw.switchIsOn.AddListener(v => on++);
        sw.switchIsOff.AddListener(v => off++);
        var creature = StartWithPlayer(level);
        var foot = creature.leftLimb.footPart.rigidbody.GetComponent<Collider>();

        for (int i = 0; i < 6; i++)
        {
            foot.gameObject.SendMessage("OnCollisionStay", Touch(foot, plateCollider, Vector3.up));
            plate.gameObject.SendMessage("OnCollisionStay", Touch(plateCollider, foot, Vector3.down));
            Run(1);
        }
        Assert.Equal(1, sw.value);
        Assert.Equal(1, on);
        Run(3);
        Assert.Equal(0, sw.value);
        Assert.Equal(1, off);
        Destroy(level);
    }

    // A plate that asks for more than one foot stays asleep under one foot and wakes under two.
    [Fact]
    public void PlateAskingForMoreThanOneFootWakesOnlyUnderTwo()
    {
        var level = BuildLevel();
        var plate = Child<CollisionCollector>(level, "plate");
        var plateCollider = plate.gameObject.AddComponent<BoxCollider>();
        var trigger = plate.gameObject.AddComponent<CreatureLimbNumberMatchTrigger>();
        trigger.limbChecker = plate.gameObject.AddComponent<CreatureLimbChecker>();
        trigger.ChangeRequirement(LimbMatchCond.CondMore, 1);
        int awake = 0;
        trigger.onAwakeEvent.AddListener(() => awake++);
        var creature = StartWithPlayer(level);
        void Stand(int ticks, params CreatureLimb[] limbs)
        {
            for (int i = 0; i < ticks; i++)
            {
                foreach (var limb in limbs)
                {
                    var foot = limb.footPart.rigidbody.GetComponent<Collider>();
                    foot.gameObject.SendMessage("OnCollisionStay", Touch(foot, plateCollider, Vector3.up));
                    plate.gameObject.SendMessage("OnCollisionStay", Touch(plateCollider, foot, Vector3.down));
                }
                Run(1);
            }
        }

        Stand(20, creature.leftLimb);
        Assert.Equal(0, awake);
        Stand(20, creature.leftLimb, creature.rightLimb);
        Assert.Equal(1, awake);
        Destroy(level);
    }

    // A detachable joint anchored to the world (no connected body) goes through every phase of each
    // physics step without an error.
    [Fact]
    public void WorldAnchoredDetachableJointIsSteppedWithoutError()
    {
        var errors = new System.Collections.Generic.List<string>();
        Application.LogCallback seen = (text, stack, type) => { if (type == LogType.Exception) errors.Add(text); };
        var manager = new GameObject("detachables").AddComponent<DetachableManager>();
        var board = new GameObject("board", typeof(Rigidbody), typeof(ConfigurableJoint));
        var joint = board.AddComponent<DetachableJoint>();
        Application.logMessageReceived += seen;
        try { Run(6); }
        finally { Application.logMessageReceived -= seen; }

        Assert.Empty(errors);
        Assert.True(joint.stateActiveFrames[(int)DetachableJointState.IDLE] > 0);
        Object.Destroy(board);
        Object.Destroy(manager.gameObject);
        Run(1);
    }

    // A squatting player whose core bumps into another player fast enough knocks it and stuns it.
    [Fact]
    public void SquattingBumpStunsTheOtherPlayer()
    {
        var level = BuildLevel();
        var pair = StartWithPlayers(level, 2, aiInput: true);
        Creature a = pair[0], b = pair[1];
        var sticks = a.GetComponent<CreatureAIInput>();
        sticks.leftStick = sticks.rightStick = new Vector2(0, -1);
        Run(30);
        Assert.Equal(CreatureGoodMotionState.SQUAT, a.motion.body.state);
        Assert.Equal(0, b.creatureStatus.stunFrameCountDown);

        Collider core = a.core.corePart.rigidbody.GetComponent<Collider>(), other = b.core.corePart.rigidbody.GetComponent<Collider>();
        core.gameObject.SendMessage("OnCollisionEnter", Touch(core, other, Vector3.left, new Vector3(-5, 0, 0)));
        Run(1);
        Assert.True(b.creatureStatus.stunFrameCountDown > 0);
        Assert.Equal(0, a.creatureStatus.stunFrameCountDown);
        Destroy(level);
    }

    // A rolling rock records a hard bump, dies in a dead area (and stops colliding) and comes back alive at
    // its start.
    [Fact]
    public void RollingRockBumpsDiesAndRespawns()
    {
        var level = BuildLevel();
        var rock = Child<RollingRock>(level, "rock");
        rock.transform.position = new Vector3(0, 5, 0);
        var body = rock.gameObject.AddComponent<Rigidbody>();
        var shell = rock.gameObject.AddComponent<SphereCollider>();
        rock.gameObject.AddComponent<CollisionCollector>();
        rock.gameObject.AddComponent<EntityStatus>();
        rock.gameObject.AddComponent<EntityRespawn>();
        rock.gameObject.AddComponent<AreaSensor>();
        var pit = AreaChild<DeadArea>(level, new Vector3(30, -10, 0));
        var ground = new GameObject("ground").AddComponent<BoxCollider>();
        Start(level);
        Run(15);

        rock.gameObject.SendMessage("OnCollisionEnter", Touch(shell, ground, Vector3.up, new Vector3(0, -6, 0)));
        Run(2);
        Assert.True(rock.bumpTick > 0);
        rock.transform.position = new Vector3(30, -10, 0);
        rock.gameObject.SendMessage("OnTriggerEnter", pit);
        Run(3);
        Assert.Equal(RollingRockState.DEAD, rock.state);
        Assert.False(shell.enabled);

        rock.gameObject.SendMessage("OnTriggerExit", pit);
        Run(130);
        Assert.Equal(RollingRockState.ALIVE, rock.state);
        Assert.True(shell.enabled);
        Assert.Equal(new Vector3(0, 5, 0), rock.transform.position);
        Destroy(level);
    }

    // The intro's timeline asset (asset data, not shipped).
    class IntroAsset : UnityEngine.Playables.PlayableAsset { }

    // The level plays its intro camera timeline on tick 2, and the timeline switches itself off once played.
    [Fact]
    public void IntroTimelinePlaysOnTickTwoAndSwitchesOff()
    {
        var level = BuildLevel();
        var intro = Part<Transform>(level, "intro").gameObject;
        var asset = (IntroAsset)ScriptableObject.CreateInstance(typeof(IntroAsset));
        asset.duration = 0.5;
        intro.AddComponent<UnityEngine.Playables.PlayableDirector>().playableAsset = asset;
        intro.AddComponent<Entity>();
        level.initCamreaView = intro.AddComponent<Timeline>();
        level.initCamreaView.deactiveAfterPlayed = true;
        Start(level);
        Run(4);
        Assert.Equal(1, level.initCamreaView.playRef);
        Assert.Equal(UnityEngine.Playables.PlayState.Playing, level.initCamreaView.playableDirector.state);

        Run(40);
        Assert.False(intro.activeSelf);
        Destroy(level);
    }

    // A timeline played, undone and then looped loops its own clip and stays on for its phase.
    [Fact]
    public void TimelineLoopedAfterUndoLoopsItsClipAndStaysOn()
    {
        var level = BuildLevel();
        var door = Part<Transform>(level, "door").gameObject;
        var open = (IntroAsset)ScriptableObject.CreateInstance(typeof(IntroAsset));
        open.duration = 0.5;
        door.AddComponent<UnityEngine.Playables.PlayableDirector>().playableAsset = open;
        door.AddComponent<Entity>();
        var timeline = door.AddComponent<Timeline>();
        timeline.reDoAsset = (IntroAsset)ScriptableObject.CreateInstance(typeof(IntroAsset));
        timeline.deactiveAfterPlayed = true;
        Start(level);
        timeline.Do();
        Run(10);
        timeline.ReDo();
        Run(60);
        timeline.DoLoop();
        Run(2);
        Assert.True(door.activeSelf);
        Assert.Same(open, timeline.playableDirector.playableAsset);
        Destroy(level);
    }

    internal static T Part<T>(Component parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    // what a level with a leash holds: its rope, item and collector triggers, and a born point at (4,0,0)
    internal static LeashController BuildLeash(Level level)
    {
        level.bornPoint.Add(new GameObject("born0").transform);
        level.bornPoint[0].position = new Vector3(4, 0, 0);
        var leash = Child<LeashController>(level, "leash");
        leash.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
        leash.leashColider_ = Part<BoxCollider>(leash, "rope");
        leash.itemColider_ = Part<BoxCollider>(leash, "items");
        leash.itemCollector = Part<BoxCollider>(leash, "collector").gameObject.AddComponent<ItemCollector>();
        return leash;
    }

    // The leash between the two players lies between their cores, its buzz follows its stretch,
    // and a reactor its trigger keeps touching turns on and runs its event sequence.
    [Fact]
    public void LeashBetweenThePlayersTurnsOnTheReactorItTouches()
    {
        var level = BuildLevel();
        var leash = BuildLeash(level);
        leash.leashBuzzEv = "Play_Leash_Buzz";
        leash.buzzRtpc = "Leash_Buzz";
        var touch = leash.itemCollector.GetComponent<TriggerCollector>();
        var reactor = Child<LeashReactor>(level, "reactor");
        var reactorTrigger = reactor.gameObject.AddComponent<BoxCollider>();
        int acted = 0;
        reactor.LeaveKeep.AddListener(() => acted++);
        StartWithPlayers(level, 2);

        Run(2);
        Assert.Equal(new Vector3(4.5f, 0.5f, 0), leash.leashColider_.transform.position); // between (4,0,0) and (5,1,0)
        Assert.Equal(Mathf.Sqrt(2) / leash.maxDistance, AkSoundEngine.RTPCValues["Leash_Buzz"], 4);
        Assert.Equal((int)leash.creatureA.creatureIdx, leash.GetNearyByCreatureIdx(leash.creatureA.core.corePart.rigidbody.position));
        touch.gameObject.SendMessage("OnTriggerEnter", reactorTrigger);
        Run(3);
        Assert.Equal(ReactorStatus.KEEP, reactor.status);
        Run(6);
        Assert.Equal(ReactorStatus.ON, reactor.status);
        Assert.Equal(1, acted);
        Destroy(level);
    }

    // A walk-to command turns into virtual sticks on the creature's AI input, and the creature steps.
    [Fact]
    public void WalkToCommandDrivesTheSticks()
    {
        var level = BuildLevel();
        var creature = StartWithPlayers(level, 1, aiInput: true, goodAI: true)[0];
        var ai = creature.GetComponent<CreatureGoodInputAI>();
        var sticks = creature.GetComponent<CreatureAIInput>();
        Run(2);
        Assert.Equal(Vector2.zero, sticks.leftStick + sticks.rightStick);

        ai.WalkToCommand(creature.transform.position + new Vector3(0, 0, 20), 20, 0.5f, 1f);
        Run(30);
        Assert.NotEqual(Vector2.zero, sticks.leftStick + sticks.rightStick);
        Assert.NotEqual(CreatureGoodMotionState.IDLE, creature.motion.body.state);
        Assert.False(ai.commandRuntimeCompleteTag);
        Destroy(level);
    }

    // A double-foot spin at the creature's own spot squats it there.
    [Fact]
    public void DoubleFootSpinCommandSquatsAtItsSpot()
    {
        var level = BuildLevel();
        var creature = StartWithPlayers(level, 1, aiInput: true, goodAI: true)[0];
        var ai = creature.GetComponent<CreatureGoodInputAI>();
        Run(2);

        ai.DoubleFootSpinCommand(60f, 90f, creature.core.corePart.position, 15, 0.2f, 0.4f, 0);
        Run(30);
        Assert.Equal(CreatureGoodMotionState.SQUAT, creature.motion.body.state);
        Destroy(level);
    }

    // A creature driven by the simple AI tilts its sticks toward a walk goal, and a dog ticks beside it.
    [Fact]
    public void SimpleAIWalkTiltsTheSticksAndADogTicks()
    {
        var level = BuildLevel();
        var creature = StartWithPlayers(level, 1, aiInput: true, simpleAI: true)[0];
        var ai = creature.GetComponent<CreatureSimpleAI>();
        ai.walkAI.navPathTag = false;
        ai.walkAI.walkDestination = creature.core.corePart.position + new Vector3(0, 0, 5);
        ai.state = CreatureSimpleAIState.WALK;
        Run(20);
        var sticks = creature.GetComponent<CreatureAIInput>();
        Assert.NotEqual(Vector2.zero, sticks.leftStick + sticks.rightStick);

        creature.GetComponent<CreatureUniversalMotion>().LastMotionMode = MotionMode.MM_LEFT_LIMB; // moving on one limb
        Run(5);
        var dog = creature.GetComponent<Dog>();
        Assert.True(dog.peeTimeRuntime < dog.peeTime);
        Destroy(level);
    }

    // Between ticks the avatar's graphics are placed between the previous and the current pose of
    // each ragdoll part, and settle on the current one.
    [Fact]
    public void AvatarGraphicsFollowTheRagdollPose()
    {
        var level = BuildLevel();
        var creature = StartWithPlayer(level);
        var core = creature.core.corePart.rigidbody;
        var graphics = creature.avatar_.GetPart(0);
        Run(2);
        Assert.Equal(core.position, graphics.position);

        Vector3 from = core.position;
        core.position = from + new Vector3(0.9f, 0, 0);
        Run(1);
        Assert.InRange(graphics.position.x, from.x, from.x + 0.9f);
        Run(3);
        Assert.Equal(core.position, graphics.position);
        Destroy(level);
    }

    // The level's mode puts each registered player in a team and gives it the mode's creature UI.
    [Fact]
    public void LevelModeTakesThePlayerIntoATeamWithItsUI()
    {
        var level = BuildLevel();
        var mode = level.levelMode = level.gameObject.AddComponent<LevelMode>();
        mode.maxTeamCount = 1;
        mode.maxPlayerPreTeam = 2;
        var ui = Part<UICreatureCanvas>(level, "CreatureCanvas");
        mode.creatureUIPrefabs = new[] { ui.gameObject };
        var creature = StartWithPlayers(level, 1, creatureUI: true)[0];

        Assert.Equal(creature, Assert.Single(mode.players));
        Assert.Equal(1, mode.TeamCount);
        Assert.NotNull(creature.creatureUI.uiCreatureCanvas);
        Destroy(level);
    }

    // A player's foot on a boat's plate wakes the boat up; it answers to that player, and its plate is
    // pinned as its lock asks, an empty dock slot too.
    [Fact]
    public void PlayerSteppingOnTheBoatActivatesIt()
    {
        var level = BuildLevel();
        var boat = Child<NiceBoat>(level, "boat");
        boat.sensePlayerTag = true;
        boat.lockTag = true;
        boat.portDockList.Add(null);
        foreach (var type in new[] { typeof(EntityStatus), typeof(EntityRespawn), typeof(ForceController) })
            boat.gameObject.AddComponent(type);
        var plate = Part<Rigidbody>(boat, "Plate").gameObject;
        var deck = plate.AddComponent<BoxCollider>();
        var joint = plate.AddComponent<ConfigurableJoint>();
        plate.AddComponent<CollisionCollector>();
        plate.AddComponent<CreatureLimbChecker>();
        plate.AddComponent<BouyancyBody>();
        Part<Transform>(Part<Rigidbody>(boat, "Base"), "Hull");
        var creature = StartWithPlayer(level);
        var foot = creature.leftLimb.footPart.rigidbody.GetComponent<Collider>();
        Assert.Equal(NiceBoatState.DEACTIVATE, boat.state);
        Assert.Equal(ConfigurableJointMotion.Free, joint.xMotion);

        for (int i = 0; i < 5; i++)
        {
            foot.gameObject.SendMessage("OnCollisionStay", Touch(foot, deck, Vector3.up));
            plate.SendMessage("OnCollisionStay", Touch(deck, foot, Vector3.down));
            Run(1);
        }
        Assert.Equal(NiceBoatState.ACTIVATE, boat.state);
        Assert.Same(creature, boat.senseCreature);
        Assert.Equal(ConfigurableJointMotion.Locked, joint.xMotion);
        Destroy(level);
    }

    // The vehicle system watches each vehicle; one left upside down for 240 ticks dies, and its seats
    // and valves stop taking feet.
    [Fact]
    public void VehicleLeftUpsideDownDiesAndReleasesItsSeats()
    {
        var level = BuildLevel();
        var vehicle = Child<Vehicle>(level, "vehicle");
        vehicle.gameObject.AddComponent<EntityStatus>();
        vehicle.frameRig = vehicle.gameObject.AddComponent<Rigidbody>().transform;
        vehicle.steerSeat = Part<CreatureAttachMaterial>(vehicle, "steerSeat");
        vehicle.motorSeat = Part<CreatureAttachMaterial>(vehicle, "motorSeat");
        foreach (string name in new[] { "steerValve", "motorValve" })
        {
            var valve = Part<VehicleValve>(vehicle, name);
            valve.attachMat = valve.gameObject.AddComponent<CreatureAttachMaterial>();
            valve.valveRig = Part<Rigidbody>(valve, "handle");
            valve.valveRig.gameObject.AddComponent<ConfigurableJoint>();
            valve.valveReferenceTrans = valve.transform;
            if (name == "steerValve") vehicle.steerValve = valve; else vehicle.motorValve = valve;
        }
        Start(level);
        Run(10);
        Assert.Equal(CreatureAttachMaterialType.SUPPORT, vehicle.steerSeat.type);

        vehicle.transform.rotation = Quaternion.Euler(180, 0, 0);
        Run(250);
        Assert.Equal(EntityLiveType.DEAD, vehicle.GetComponent<EntityStatus>().liveType);
        Assert.Equal(CreatureAttachMaterialType.NONE, vehicle.steerSeat.type);
        Assert.Equal(CreatureAttachMaterialType.NONE, vehicle.motorValve.attachMat.type);
        Destroy(level);
    }

    // The level's bubble system spawns a world-space icon's bubble on the root's world-space layer
    // and shows it over the icon's target; a fade-in scale set on the bubble reaches its anchor's fade.
    [Fact]
    public void IconBubbleIsShownThroughThePopChatSystem()
    {
        var root = Resources.Load<GameObject>("Prefab/Express/PopChatMgr"); // what the bubble prefabs hold
        var layers = root.GetComponent<PopChatRoot>() ?? root.AddComponent<PopChatRoot>();
        layers.worldSpaceObj = Part<Transform>(root.transform, "WorldSpace").gameObject;
        var prefab = Resources.Load<GameObject>(PopChatSystem.DIRECTORY_WORLD_POPCHATOBJECT);
        var bubble = prefab.GetComponent<WorldSpacePopChat>() ?? prefab.AddComponent<WorldSpacePopChat>();
        bubble.anchor = Part<PopChatAnchor>(prefab.transform, "Anchor");
        bubble.anchor.gameObject.AddComponent<RectTransform>();
        bubble.anchor.gameObject.AddComponent<SimpleDisplayPositionOffset>().anchorTrans = bubble.anchor.transform;
        bubble.anchor.gameObject.AddComponent<SimpleDisplayScaleFade>().anchorTrans = bubble.anchor.transform;
        bubble.text = Part<PopChatText>(prefab.transform, "Text");
        bubble.emoji = Part<PopChatEmoji>(prefab.transform, "Emoji");
        foreach (Component part in new Component[] { bubble.text, bubble.emoji })
        {
            part.gameObject.AddComponent<SimpleDisplayColorFade>();
            part.gameObject.AddComponent<SimpleDisplayScaleFade>().anchorTrans = part.transform;
        }
        var level = BuildLevel();
        var icon = Part<CreatureWorldSpaceIcon>(level, "icon");
        icon.popChatTargetTrans = Part<Transform>(icon, "head");
        icon.popChatTargetTrans.position = new Vector3(3, 2, 0);
        icon.popChatObjPrefab = prefab;
        Start(level);
        Run(2);

        icon.Display();
        Run(2);
        Assert.Equal(PopChatDisplayState.DISPLAY, icon.popChat.state);
        Assert.Equal("WorldSpace", icon.popChat.transform.parent.name);
        Assert.Equal(new Vector3(3, 2, 0), icon.popChat.anchor.transform.position);
        icon.popChat.SetScaleFadeIn(0.5f);
        var fade = icon.popChat.anchor.displayScaleFade;
        Assert.Equal((0.5f, 1f), (fade.scaleFadeIn, fade.scaleFadeOut));
        Destroy(level);
    }

    // A bird that takes off flies along its path; the path carries it to the path's end, where it goes.
    [Fact]
    public void FlyPathCarriesTheBirdToItsEnd()
    {
        var prefab = Resources.Load<GameObject>("Prefab/FlyPath/BirdPath"); // what the path prefab holds
        if (!prefab.GetComponent<FlyPath>())
        {
            prefab.AddComponent<Entity>();
            prefab.AddComponent<FlyPath>();
            prefab.AddComponent<DG.Tweening.DOTweenPath>().wps.Add(new Vector3(20, 10, 0));
        }
        var level = BuildLevel();
        var bird = Child<FlyBird>(level, "bird");
        bird.flyPath = "BirdPath";
        Start(level);
        Run(3);

        bird.DoInteract();
        var path = Object.FindObjectOfType<FlyPath>();
        path.GetComponent<DG.Tweening.DOTweenPath>().onComplete.AddListener(path.OnPathComplete); // the prefab's wiring
        Run(30);
        Assert.Equal(FlyObjState.FLY_FLYING, bird.GetComponent<FlyPathObj>().state);
        Run(40);
        Assert.Equal(new Vector3(20, 10, 0), bird.transform.position);
        Assert.False(bird.gameObject.activeSelf);
        Destroy(level);
    }

    // A rocket's fuel refills only while a limb touches something, not while both hang in the air.
    [Fact]
    public void RocketRefillsOnlyWhenALimbTouches()
    {
        var level = BuildLevel();
        var creature = StartWithPlayer(level);
        var rocket = creature.gameObject.AddComponent<RocketMoveUnit>();
        rocket.rocketTotalFuel = 5;
        rocket.rocketEnable = false;
        creature.leftLimb.groundChecker.contactType = GroundCheckerContactType.NONE;
        creature.rightLimb.groundChecker.contactType = GroundCheckerContactType.NONE;
        rocket.Process(creature, MotionMode.MM_ZERO);
        Assert.Equal(0f, rocket.currentRocketFuel);
        Assert.False(rocket.rocketEnable);
        creature.leftLimb.groundChecker.contactType = GroundCheckerContactType.LAND;
        rocket.Process(creature, MotionMode.MM_ZERO);
        Assert.Equal(5f, rocket.currentRocketFuel);
        Assert.True(rocket.rocketEnable);
        Destroy(level);
    }

    // A flags mask sets bit i for the i-th motion name: All sets every flag, other bits set exactly their own.
    [Fact]
    public void GoodMotionMaskSetsTheFlagsItNames()
    {
        var scene = new GameObject("params").AddComponent<SceneParams>();
        var flags = scene.goodMotionParams;
        scene.SetGoodParams((SceneParams.IgnoreGoodMotion)(1 << 9)); // All
        Assert.True(flags.LimbFixedUpdate && flags.StateFixedUpdate && flags.SumFixedUpdate);
        scene.SetGoodParams((SceneParams.IgnoreGoodMotion)(1 << 0 | 1 << 8)); // Limb and Sum
        Assert.True(flags.LimbFixedUpdate && flags.SumFixedUpdate);
        Assert.False(flags.StateFixedUpdate || flags.GravityFixedUpdate);
        Object.Destroy(scene.gameObject);
    }
}
