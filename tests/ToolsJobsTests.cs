using System.Collections.Generic;
using System.Linq;
using System.Text;
using Biped;
using Biped.Util;
using Cinemachine;
using PelbeRa.Decals;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameplayJobsTests;

public class ToolsJobsTests
{
    public ToolsJobsTests() { EngineHost.Reset(); }

    static void Run(int frames, float dt)
    {
        for (int i = 0; i < frames; i++)
            EngineHost.RunFrame(dt);
    }
    // The 60 Hz clock the level drives each frame, and the tick timers and loopers built on it.
    [Fact]
    public void ClockGivesDueTicksAndBlend()
    {
        TimeCounter.Init();
        Assert.Equal(2, TimeCounter.Update(0.02f));
        Assert.Equal(0.2f, TimeCounter.MixValue, 3);
        Assert.Equal(0, TimeCounter.Update(0.01f));
        Assert.Equal(0.8f, TimeCounter.MixValue, 3);
        TimeCounter.ClientInit(600);
        Assert.Equal(10f, TimeCounter.TotalTime, 3);
        TimeCounter.Init();

        var pingPong = new TimeLooper { loopType = LooperType.LT_PINGPANG, phaseTickCount = 10, phaseRatio = 1f };
        Assert.Equal(7, pingPong.GetTickOffset(13));
        var timer = new TickTimer();
        timer.Reset(120);
        for (int i = 0; i < 60; i++)
            timer.Tick();
        Assert.Equal(1f, timer.RemainTime, 3);

        var platform = new GameObject("platform").AddComponent<UniformPlatform>();
        platform.timeLooper = new TimeLooper { loopType = LooperType.LT_ONCE, phaseTickCount = 60, phaseRatio = 1f };
        platform.Init(default, 0);
        Assert.True(platform.isMoving); // tick 0 of its 60
    }

    // The snapshot ring buffer reads back in write order and refuses a write when full; the sequence
    // buffers give a sequence its slot and refuse one older than their window; request signing gives MD5's hex
    // digest; gzip packs and unpacks.
    [Fact]
    public void BuffersKeepOrderAndOwners()
    {
        var ring = new RingBuffer<StringBuilder>(2);
        var a = new StringBuilder("a");
        Assert.True(ring.Write(a) && ring.Write(new StringBuilder("b")));
        Assert.False(ring.Write(new StringBuilder("c")));
        Assert.True(ring.Read(out var first));
        Assert.Same(a, first);

        var seq = new SequenceBuffer<int>(8);
        Assert.Equal(3, seq.Insert(11));
        Assert.Equal(-1, seq.Insert(3));
        Assert.True(seq.Exists(11));
        Assert.Equal(3, seq.Find(11));

        var seq32 = new SequenceBuffer32<object>(16);
        seq32.Insert(4);
        seq32.Insert(9);
        Assert.Equal(10u, seq32.GetSequence());
        seq32.Insert(39);
        Assert.Equal(-1, seq32.Insert(23));
        Assert.Equal(8, seq32.Insert(24));

        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Helper.EncryptString("abc"));
        var raw = Encoding.UTF8.GetBytes("level level level");
        var packed = raw.Compress();
        Assert.Equal(new byte[] { 0x1f, 0x8b }, packed.Take(2));
        Assert.Equal(raw, packed.Decompress());
    }

    // Math and mesh helpers.
    [Fact]
    public void MathAndMeshHelpers()
    {
        Assert.Equal(-3f, MathUtils.WrapSigned(7f, 10f));
        Assert.Equal(7f, MathUtils.Wrap(-3f, 10f));
        Assert.Equal(3u, MathUtils.Clamp(1, 5, 3));

        var box = MeshUtil.CreateBox(1, 1, 1);
        Assert.Equal(24, box.vertices.Length);
        Assert.Equal(36, box.triangles.Length);
        var cone = MeshUtil.GenerateCone(1, 2, 128);
        Assert.Equal(387, cone.vertices.Length);
        Assert.Equal(1536, cone.triangles.Length);

        var points = PoissonDiskGenerator.PoissonDiskSampling(0.2f, 30);
        Assert.NotEmpty(points);
        Assert.All(points, p => Assert.True(p.x >= 0 && p.x < 1 && p.y >= 0 && p.y < 1));
        for (int i = 0; i < points.Count; i++)
            for (int j = i + 1; j < points.Count; j++)
                Assert.True(Vector2.Distance(points[i], points[j]) >= 0.2f);
    }

    // A level-editor save file's '#'-separated Base64 sections.
    [Fact]
    public void EditorSaveSectionsAreSplit()
    {
        byte[][] data = null;
        EditorLevelLoader.LoadFromStr("AAEC#AwQ=", d => data = d);
        Assert.Equal(new byte[] { 0, 1, 2 }, data[0]);
        Assert.Equal(new byte[] { 3, 4 }, data[1]);
        EditorLevelLoader.LoadFromStr("not base64!#x", d => data = d);
        Assert.Null(data);
        var file = System.IO.Path.GetTempFileName();
        try
        {
            System.IO.File.WriteAllText(file, "AAEC#AwQ=");
            EditorLevelLoader.LoadByFullPath(file, d => data = d);
        }
        finally { System.IO.File.Delete(file); }
        Assert.Equal(new byte[] { 3, 4 }, data[1]);
    }

    // An atlas decal shows its first cell from the start and then the cell it picks, and a nine-sliced
    // projection places its corner piece.
    [Fact]
    public void DecalAtlasCellAndSlicedCorner()
    {
        var go = new GameObject("decal");
        var projection = go.AddComponent<ProjectionRenderer>();
        var atlas = go.AddComponent<DecalAtlas>();
        atlas.gridSize = new Vector2Int(4, 2);
        Run(1, 0.02f);
        Assert.Equal(new Vector2(0.25f, 0.5f), projection.Tiling);
        Assert.Equal(new Vector2(0f, 0.5f), projection.Offset);
        atlas.index = 5;
        Run(1, 0.02f);
        Assert.Equal(new Vector2(0.25f, 0.5f), projection.Tiling);
        Assert.Equal(new Vector2(0.25f, 0f), projection.Offset);

        var area = new GameObject("area");
        var sliced = area.AddComponent<Sliced9Projection>();
        sliced.boxCollider = area.AddComponent<BoxCollider>();
        sliced.boxCollider.size = new Vector3(4, 1, 4);
        sliced.baseSize = 2;
        sliced.left = sliced.top = 0.25f;
        sliced.leftTop = new GameObject("corner").AddComponent<ProjectionRenderer>();
        sliced.leftTop.transform.SetParent(area.transform);
        Run(1, 0.02f);
        Assert.Equal(new Vector3(-1.75f, 0, -1.75f), sliced.leftTop.transform.localPosition);
    }

    // The vertical gradient and the four-way outline on a UI graphic's vertices.
    [Fact]
    public void UiVertexEffects()
    {
        var gradient = new GameObject("label").AddComponent<Gradient_UI>();
        var vh = new VertexHelper();
        vh.AddUIVertexTriangleStream(new List<UIVertex> { Vert(0), Vert(5), Vert(10) });
        gradient.ModifyMesh(vh);
        var v = new UIVertex();
        vh.PopulateUIVertex(ref v, 0);
        Assert.Equal(Color.black, v.color);
        vh.PopulateUIVertex(ref v, 1);
        Assert.Equal(0.5f, v.color.r, 3);
        vh.PopulateUIVertex(ref v, 2);
        Assert.Equal(Color.white, v.color);

        var outline = gradient.gameObject.AddComponent<ToJOutline>();
        outline.effectDistance = new Vector2(2, 2);
        vh.Clear();
        vh.AddUIVertexTriangleStream(new List<UIVertex> { Vert(0), Vert(0), Vert(0) });
        outline.ModifyMesh(vh);
        var stream = new List<UIVertex>();
        vh.GetUIVertexStream(stream);
        Assert.Equal(new[] { new Vector3(2, 2, 0), new Vector3(2, -2, 0), new Vector3(-2, 2, 0), new Vector3(-2, -2, 0), Vector3.zero },
            Enumerable.Range(0, 5).Select(i => stream[i * 3].position));
    }

    static UIVertex Vert(float y) { return new UIVertex { position = new Vector3(0, y, 0) }; }

    // The rhythm HUD's clock and score count-up, and the countdown.
    [Fact]
    public void CountersShowTimeAndSteps()
    {
        var clock = new GameObject("clock").AddComponent<TempTimeCounter>();
        clock.text = clock.gameObject.AddComponent<Text>();
        clock.time = 2f;
        clock.tickTag = true;
        Run(1, 0.5f);
        Assert.Equal("01:30", clock.text.text);

        var score = new GameObject("score");
        var label = score.AddComponent<Text>();
        var effect = score.AddComponent<TextChangeEffect>();
        effect.anim = score.AddComponent<Animator>();
        effect.changeScale = 10;
        effect.changeTimeTick = 0.1f;
        effect.text = 25;
        var shown = new List<string>();
        for (int i = 0; i < 10; i++) { Run(1, 0.05f); if (shown.LastOrDefault() != label.text) shown.Add(label.text); }
        Assert.Equal(new[] { "10", "20", "25" }, shown);
        effect.text = 100; // raised again while it still counts up: it ends on the last value set
        Run(1, 0.1f);
        effect.text = 110;
        Run(20, 0.1f);
        Assert.Equal("110", label.text);

        var countdown = new GameObject("countdown").AddComponent<CountdownTimer>();
        var timeText = countdown.gameObject.AddComponent<TMPro.TextMeshProUGUI>();
        typeof(CountdownTimer).GetField("m_TimeText", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(countdown, timeText);
        bool done = false;
        countdown.Init(10f, () => done = true);
        Run(1, 0.7f);
        Assert.Equal("00:10", timeText.text);
        Run(20, 0.7f);
        Assert.True(done);
        Assert.Equal("00:00", timeText.text);
    }

    // Light-probe points over the cells a box volume touches.
    [Fact]
    public void LightProbePointsCoverTouchedCells()
    {
        var go = new GameObject("probes");
        go.AddComponent<LightProbeGroup>();
        var group = go.AddComponent<SquareLightProbeGroup>();
        group.volumes.Add(new LightVolume { size = new Vector3(10, 4, 10) });
        group.Generate();
        Assert.Equal(8 * 11 * 5 * 11, group.positions.Count);
        Assert.Contains(new Vector3(20, 8, 20), group.positions);
        Assert.False(group.lightProbe.enabled);
    }

    // The decal texture-array registry read from StreamingAssets.
    [Fact]
    public void DecalTexArrayLooksUpSlices()
    {
        var registry = DynamicDecalTexArray.GetInstance();
        Assert.Equal(0, registry.GetMatTexIndexFromProjection("Decal", "Decal/DecalDiffuse", 0));
        Assert.Equal(0, registry.GetMatTexIndexFromProjection("Decal", "Decal/DecalDiffuse", "DecalDiffuse"));
        Assert.Equal(-1, registry.GetMatTexIndexFromProjection("Decal", "Decal/DecalDiffuse", 1));
        Assert.Equal("Decal_DecalDiffuse", registry.GetShaderTexArrayName(0));
    }

    // The top-down height camera's box; the pin-table's shared tile mesh.
    [Fact]
    public void HeightBoxAndPinTableMesh()
    {
        var go = new GameObject("height");
        var cam = go.AddComponent<Camera>();
        var height = go.AddComponent<HeightGenerator>();
        Assert.True(cam.orthographic);
        go.transform.position = new Vector3(0, 30, 0);
        cam.orthographicSize = 10;
        cam.farClipPlane = 20;
        Assert.Equal(new Bounds(new Vector3(0, 20, 0), new Vector3(20, 20, 20)), height.HeightBox);

        var pins = new GameObject("pins").AddComponent<PintableSystem>();
        Assert.Equal(36993, pins.gridMesh.vertices.Length);
        Assert.Equal(147456, pins.gridMesh.triangles.Length);

        var pinArt = new GameObject("pin art").AddComponent<Pintable>();
        pinArt.size = 2;
        pinArt.maxHeight = 4;
        pinArt.noiseScale = 1;
        pinArt.prefab = new GameObject("pin");
        Run(1, 0.02f);
        Assert.Equal(4, pinArt.transform.childCount);
        var pin = pinArt.transform.GetChild(3);
        Assert.Equal(pin.localScale.y / 2, pin.localPosition.y, 4);
        Assert.Equal(new Vector2(1, 1), new Vector2(pin.localPosition.x, pin.localPosition.z));
    }

    // The FPS label, object toggles and rock spawner; the level editor's save metadata.
    [Fact]
    public void DebugPanelsAndSaveMetadata()
    {
        var label = new GameObject("fps").AddComponent<Text>();
        label.gameObject.AddComponent<FPSCounter>();
        Run(100, 0.02f);
        Assert.Equal("fps 50", label.text);

        var tree = new GameObject("tree");
        var panel = new GameObject("perf");
        new GameObject("buttons").transform.SetParent(panel.transform);
        panel.AddComponent<PerfTest>().m_Objects = new[] { tree };
        var rocks = panel.AddComponent<RockGenerator>();
        rocks.objPrefab = new GameObject("rock").AddComponent<Rigidbody>();
        Run(1, 0.02f);
        panel.transform.GetChild(0).GetChild(0).GetComponent<ToggleButton>().isOn = false;
        Assert.False(tree.activeSelf);
        Input.SetKeyDown(KeyCode.Space);
        Run(2, 0.02f);
        Input.SetKeyUp(KeyCode.Space);
        Assert.Equal(2, Object.FindObjectsOfType<Rigidbody>().Length);

        new GameObject("collector").AddComponent<MetaDataCollector>();
        var save = new LevelEditor.Events.LE_CollectMetaDataEvent();
        var raise = (System.EventHandler<LevelEditor.Events.LE_CollectMetaDataEvent>)typeof(LevelEditor.Events.LE_EventInterface)
            .GetField("OnCollectMetaDataBeforeSave", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        raise(null, save);
        Assert.Equal("Single", save.LevelMetaData["CoopMode"]);
        Assert.Equal("31", save.LevelMetaData["LevelIndex"]);
    }

    // One grass instance per cell that the terrain map marks, every fourth one casting shadows.
    [Fact]
    public void GrassFillsMarkedCells()
    {
        var prefab = new GameObject("grass");
        prefab.AddComponent<MeshFilter>();
        prefab.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Grass"));
        var terrain = new Texture2D(4, 4);
        var height = new Texture2D(4, 4);
        for (int x = 0; x < 4; x++)
            for (int y = 0; y < 4; y++)
            {
                terrain.SetPixel(x, y, new Color(1, 1, 1, x < 2 ? 1 : 0));
                height.SetPixel(x, y, Color.gray);
            }
        var field = new GameObject("field");
        field.SetActive(false);
        field.AddComponent<BoxCollider>().size = new Vector3(4, 1, 4);
        field.transform.position = new Vector3(2, 0, 2);
        var group = field.AddComponent<GrassGroup>();
        group.grassPrefab = group.grassPrefabLow = prefab;
        group.grassScale = 1;
        group.shadow_factor = 0.25f;
        group.terrainInfoMap = terrain;
        group.heightMap = height;
        field.SetActive(true);
        Assert.Equal(8, group.grasses.Count);
        Assert.All(group.grasses, g => Assert.True(g.transform.position.x < 2));
        Assert.Equal(2, group.grasses.Count(g => g.GetComponent<MeshRenderer>().shadowCastingMode == UnityEngine.Rendering.ShadowCastingMode.On));
    }

    internal static T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);
    }

    // Low quality hides the listed objects and swaps shaders until the optimizer goes.
    [Fact]
    public void LowQualitySimplifiesScene()
    {
        QualitySettings.SetQualityLevel(1);
        try
        {
            var optimizer = new GameObject("optimizer").AddComponent<Optimizer>();
            var detail = new GameObject("detail");
            var plain = new Material(Shader.Find("Standard")) { color = Color.white };
            Field<List<GameObject>>(optimizer, "m_ObjectsToDisable").Add(detail);
            Field<List<Material>>(optimizer, "m_StandardMaterials").Add(plain);
            Run(1, 0.02f);
            Assert.False(detail.activeSelf);
            Assert.Equal("Mobile/Diffuse", plain.shader.name);
            Object.Destroy(optimizer.gameObject);
            Run(1, 0.02f);
            Assert.Equal("Standard", plain.shader.name);
        }
        finally { QualitySettings.SetQualityLevel(5); }
    }

    // Decals are grouped into one draw batch per texture each frame.
    [Fact]
    public void DecalsBatchByTexture()
    {
        var mud = new Texture2D(2, 2);
        Decal Make(DecalType type)
        {
            var d = new GameObject("decal").AddComponent<Decal>();
            d.type = type;
            d.diffuse = d.wetMask = mud;
            return d;
        }
        Make(DecalType.DT_Diffuse);
        var second = Make(DecalType.DT_Diffuse);
        Make(DecalType.DT_Wet);
        var system = new GameObject("decals").AddComponent<DecalSystem>();
        Run(1, 0.02f);
        Assert.Equal(2, Assert.Single(system.diffuseDecalBatches).decals.Count);
        Assert.Single(Assert.Single(system.wetDecalBatches).decals);
        second.enabled = false;
        Run(1, 0.02f);
        Assert.Single(Assert.Single(system.diffuseDecalBatches).decals);
    }

    // Back-face renderers get one "SSS Buffer" on the main camera before transparent objects.
    [Fact]
    public void BackFaceBufferOnMainCamera()
    {
        var cam = new GameObject("cam") { tag = "MainCamera" }.AddComponent<Camera>();
        for (int i = 0; i < 2; i++)
        {
            var go = new GameObject("skin");
            go.AddComponent<MeshRenderer>();
            go.AddComponent<BackFaceDrawer>();
        }
        Assert.Equal("SSS Buffer", Assert.Single(cam.GetCommandBuffers(UnityEngine.Rendering.CameraEvent.BeforeForwardAlpha)).name);
    }

    // The editor's hierarchy tree lists a placed object and selects it in the editor.
    [Fact]
    public void EditorTreeListsPlacedObject()
    {
        var editor = new GameObject("editor").AddComponent<LevelEditor.UI.LE_GUI3dObject>();
        var panel = new GameObject("tree");
        var tree = panel.AddComponent<Battlehub.UIControls.TreeView>();
        var controller = panel.AddComponent<Battlehub.UIControls.TreeViewController>();
        controller.GetType().GetField("TreeView", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(controller, tree);
        Run(1, 0.02f);
        var crate = new GameObject("crate").AddComponent<LevelEditor.Core.LevelEditorObject>();
        var placed = (System.EventHandler<LevelEditor.Events.ObjectPlacedEvent>)typeof(LevelEditor.Events.LE_EventInterface)
            .GetField("OnObjectPlaced", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        placed(null, new LevelEditor.Events.ObjectPlacedEvent(crate));
        Assert.Contains(crate.gameObject, tree.Items.Cast<object>());
        Assert.Same(crate, editor.SelectedObject);
    }

    // A mask whose child renderer was destroyed while it was on takes that renderer out of the refraction
    // masks when turned off, so the rebuild for the next mask draws no destroyed mesh.
    [Fact]
    public void RefractionMaskDropsItsDestroyedRenderer()
    {
        new GameObject("cam", typeof(Camera)).AddComponent<RefractionSystem>();
        var mask = new GameObject("mask");
        var glass = new GameObject("glass", typeof(MeshFilter), typeof(MeshRenderer));
        glass.transform.SetParent(mask.transform);
        mask.AddComponent<RefractionMaskObj>();
        Object.Destroy(glass);
        Run(1, 0.02f);
        mask.GetComponent<RefractionMaskObj>().enabled = false;
        new GameObject("pane", typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<RefractionMaskObj>();
        var errors = new List<string>();
        Application.LogCallback seen = (text, stack, type) => { if (type == LogType.Exception) errors.Add(text); };
        Application.logMessageReceived += seen;
        try { Run(1, 0.02f); }
        finally { Application.logMessageReceived -= seen; }
        Assert.Empty(errors);
    }

    // An effect kept after it finishes (no destruction on done) is hidden, then shown and replayed by the
    // next play instead of a new copy piling up beside it.
    [Fact]
    public void KeptEffectIsReplayedNotCopied()
    {
        var trigger = new GameObject("fx").AddComponent<VFXTrigger>();
        trigger.particlePrefab = new GameObject("spark", typeof(ParticleSystem));
        trigger.destructOnDone = false;
        var spark = trigger.PlayEffect(Vector3.zero, Quaternion.identity);
        spark.GetComponent<ParticleSystem>().Stop();
        Run(1, 0.02f);
        Assert.False(spark.activeSelf);
        trigger.ChangePrefab(trigger.particlePrefab); // a hit on the same material hands in the same prefab
        Assert.Same(spark, trigger.PlayEffect(Vector3.zero, Quaternion.identity));
        Assert.True(spark.activeSelf);
        Assert.Equal(1, trigger.transform.childCount);
        spark.GetComponent<ParticleSystem>().Stop();
        Run(1, 0.02f);
        Assert.False(spark.activeSelf);
    }
}

[Collection("Game")]
public class ToolsLevelJobsTests
{
    public ToolsLevelJobsTests(BootedGame game) { }

    // Each frame the level renders its player camera through the brain, which runs the live virtual
    // camera's stages: the player camera's framer keeps both players in view, and a shot, while it is active, sits
    // on its crane and looks at a player.
    [Fact]
    public void CameraStagesFollowAndLook()
    {
        var level = BuildLevel();
        var camera = level.GetComponent<CameraConfig>().playerCameraPrefab;
        camera.transform.position = new Vector3(5, 0, -10);
        camera.AddComponent<CinemachineVirtualCamera>().m_Lens.FieldOfView = 90;
        var framer = camera.AddComponent<CinemachineGroupFramingTransposer>();
        framer.m_XDamping = framer.m_YDamping = framer.m_ZDamping = 0;
        var shotCamera = Child<CinemachineVirtualCamera>(level, "shot");
        shotCamera.Priority = 0;
        shotCamera.Follow = new GameObject("crane").transform;
        shotCamera.Follow.position = new Vector3(0, 1, 0);
        shotCamera.gameObject.AddComponent<CinemachineHardLockToTarget>();
        shotCamera.gameObject.AddComponent<CinemachineHardLookAt>();
        var shot = shotCamera.gameObject.AddComponent<VirtualCameraBehaviour>();
        level.bornPoint.Add(new GameObject("born0").transform);
        level.bornPoint[0].position = new Vector3(5, -1, 0);
        var players = StartWithPlayers(level, 2);
        shotCamera.LookAt = players[1].ragdoll.corePart.transform;
        Run(2);
        // The two players, 2 apart and 1 round each, fill half of the 90° view: their near side is 4 ahead.
        Assert.Equal(new Vector3(5, 0, -5), camera.transform.position);

        shot.ActiveCamera(0.5f);
        Run(1);
        Assert.Equal(new Vector3(0, 1, 0), camera.transform.position);
        Near(Vector3.right, camera.transform.forward);
        Run(30); // the shot's half second is over: the player camera is live again
        Assert.Same(camera.GetComponent<CinemachineVirtualCamera>(), camera.GetComponent<CinemachineBrain>().ActiveVirtualCamera);
        Destroy(level);
    }

    // Once a local player is in, the level's reverb environment (named "REV") becomes the sound manager's,
    // and a player's voice object joins it as a send when the player first speaks.
    [Fact]
    public void SoundObjectJoinsEnvironment()
    {
        var level = BuildLevel();
        var room = Child<AkEnvironment>(level, "REV_Room");
        var roomBox = room.gameObject.AddComponent<BoxCollider>();
        var bubble = Resources.Load<GameObject>(ObjectBubbleDialogHandler.DIRECTORY_OBJECTBUBBLEDIALOG).transform;
        if (!bubble.Find("Bubble")) // what the speech bubble's prefab holds
        {
            var frame = new GameObject("Bubble", typeof(Animator), typeof(CanvasGroup)).transform;
            frame.SetParent(bubble);
            new GameObject("BG", typeof(Image)).transform.SetParent(frame);
            new GameObject("Arrow", typeof(Image)).transform.SetParent(frame);
            var text = new GameObject("Text").AddComponent<TMPro.TextMeshProUGUI>();
            text.transform.SetParent(frame);
            text.fontMaterial = new Material((Shader)null);
        }
        var player = StartWithPlayers(level, 1, local: true)[0];
        Assert.Same(room, SoundManager.GetInstance().GetEnviorment());

        var voice = player.gameObject.AddComponent<CreatureVoice>();
        var mouth = new GameObject("mouth");
        mouth.transform.SetParent(player.transform);
        mouth.AddComponent<SphereCollider>();
        var sound = mouth.AddComponent<AkGameObj>();
        player.gameObject.AddComponent<ObjectBubbleDialogHandler>().DisplayText(false, "Button_Yes", voice);
        Assert.Contains(roomBox, ToolsJobsTests.Field<AkGameObjEnvironmentData>(sound, "m_envData").environments);
        Assert.Equal((int)player.entityID.id, voice.entityID);
        Destroy(level);
    }

    // A colour platform's projected patches show while their sensor triggers are on.
    [Fact]
    public void ColorPlatformPatchesShowWhileTheirSensorsAreOn()
    {
        var platform = new GameObject("platform");
        platform.SetActive(false);
        new GameObject("Core").transform.SetParent(platform.transform);
        new GameObject("Body", typeof(Rigidbody)).transform.SetParent(platform.transform);
        var sensors = new GameObject("ProjectSensor").transform;
        sensors.SetParent(platform.transform);
        var patchObject = new GameObject("patch", typeof(BoxCollider));
        patchObject.transform.SetParent(sensors);
        var patch = patchObject.AddComponent<SimpleDisplayScaleFade>();
        patch.anchorTrans = patch.transform;
        var vanish = platform.AddComponent<ColorVanishObject>();
        platform.AddComponent<ColorPlatformEffect>();
        platform.SetActive(true);
        vanish.Init(default, 0);
        Run(1);
        Assert.Equal(SimpleDisplayFadeState.FADEIN, patch.state);
        patch.GetComponent<BoxCollider>().enabled = false;
        Run(1);
        Assert.Equal(SimpleDisplayFadeState.FADEOUT, patch.state);
        Object.Destroy(platform);
    }

    // A wood generator's door follows its saw anchor, and moves the wood on once the sawn anchor loads again.
    [Fact]
    public void WoodGeneratorMovesTheWoodOnceTheSawnAnchorLoads()
    {
        var machine = new GameObject("generator");
        machine.SetActive(false);
        var generator = machine.AddComponent<SparepartGenerator>();
        generator.anchorCount = 0;
        generator.saw = machine.AddComponent<Saw>();
        var effect = machine.AddComponent<SparepartGeneratorEffect>();
        effect.generator = generator;
        effect.animator = machine.AddComponent<Animator>();
        effect.animator.runtimeAnimatorController = new RuntimeAnimatorController { states = { new AnimatorState { name = "closed" },
            new AnimatorState { name = "stop", trigger = "Stop" }, new AnimatorState { name = "open", trigger = "Open" }, new AnimatorState { name = "move", trigger = "Move" } } };
        machine.SetActive(true);
        var anchor = new SparepartAnchor(null);
        generator.anchorList.Add(anchor);
        anchor.state = SparepartAnchorState.SAW;
        Run(1);
        Assert.True(effect.animator.GetCurrentAnimatorStateInfo(0).IsName("stop"));
        anchor.state = SparepartAnchorState.LOAD;
        anchor.stateActiveFrames[(int)SparepartAnchorState.LOAD] = generator.sawLoadFrame + 1; // past the loading window
        Run(1);
        Assert.True(effect.animator.GetCurrentAnimatorStateInfo(0).IsName("move"));
        Object.Destroy(machine);
    }

    // Each frame the leash's rope mesh is bent along the curve between the two players' avatars: its end
    // rings sit by the avatars, its middle ring halfway, turned across the rope.
    [Fact]
    public void LeashRopeBendsAlongTheCurveBetweenThePlayers()
    {
        var level = BuildLevel();
        var leash = BuildLeash(level);
        var curve = Part<LeashBezierCurve>(leash, "rope mesh");
        curve.doubleLeash = leash;
        curve.meshFilter = curve.gameObject.AddComponent<MeshFilter>();
        curve.meshFilter.sharedMesh = new Mesh(); // three rings of two vertices, at heights 0, 1 and 2
        curve.meshFilter.sharedMesh.vertices = Enumerable.Range(0, 6).Select(i => new Vector3(i % 2 == 0 ? 0.1f : -0.1f, i / 2, 0)).ToArray();
        var manager = curve.gameObject.AddComponent<BezierManager>();
        manager.doubleLeash = leash;
        manager.aerialPointView = new GameObject("aerial point").transform;
        curve.bezier = curve.GetComponent<Bezier>();
        curve.bezier.avatarPoints = Points();
        curve.bezier.controlPoints = Points();
        StartWithPlayers(level, 2);
        Run(2);

        var rings = curve.meshFilter.sharedMesh.vertices.Select(curve.transform.TransformPoint).ToArray();
        Vector3 Ring(int i) { return (rings[2 * i] + rings[2 * i + 1]) / 2; }
        var inward = new Vector3(1, 1, 0).normalized * manager.headLeashOffset; // the avatars are at (5,1,0) and (4,0,0)
        Near(new Vector3(5, 1, 0) - inward, Ring(0));
        Near(new Vector3(4.5f, 0.5f, 0), Ring(1));
        Near(new Vector3(4, 0, 0) + inward, Ring(2));
        Assert.Equal(0f, Vector3.Dot(rings[2] - rings[3], new Vector3(1, 1, 0)), 4);
        Destroy(level);
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 1e-4f, "expected " + expected + ", got " + actual);
    }

    static BezierPoints Points()
    {
        Transform At() { return new GameObject("point").transform; }
        return new BezierPoints { point1 = At(), controlPoint1 = At(), controlPoint2 = At(), point2 = At() };
    }
}
