using Biped;
using Biped.GameCmd;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Jobs of the boot/menus/saves area, run on the booted game as the menus would run them.
[Collection("Game")]
public class MenuJobsTests
{
    static EventManager Events => SimpleSingleton<EventManager>.Instance;
    static ArchiveManager Archive => SimpleSingleton<ArchiveManager>.Instance;

    static void Command(string line) { SimpleSingleton<GameCommandSystem>.Instance.ExecuteGameCommand(line); }

    [Fact]
    public void LocalPlayOpensARoomAndLoadsTheChosenLevel()
    {
        if (!EngineHost.ScenesInBuild.Contains("Assets/Scenes/Level_01.unity"))
            EngineHost.ScenesInBuild.Add("Assets/Scenes/Level_01.unity");

        Events.SendEvent(EEvent.ECreateLocalOp, null);
        Events.SendEvent(EEvent.ELeaveRoomOp, null);
        Assert.Equal(EGameState.Idle, GameState.CurState());
        Events.SendEvent(EEvent.ECreateLocalOp, null);
        Assert.Equal(EGameState.LocalRoom, GameState.CurState());
        Events.SendEvent(EEvent.EChangeLevelOp, 1u);
        Events.SendEvent(EEvent.EStartGameOp, 1u);
        // the game's Timer runs on real time: frames are spread over up to 3 s
        for (int i = 0; i < 300 && GameState.CurState() != EGameState.LocalGame; i++)
        {
            EngineHost.RunFrame(1f / 60f);
            System.Threading.Thread.Sleep(10);
        }

        Assert.Equal(EGameState.LocalGame, GameState.CurState());
        Assert.True(SceneManager.GetSceneByName("Level_01").isLoaded);
    }

    [Fact]
    public void FinishingALevelUnlocksTheLevelsThatReliedOnItAndSavesItsTrophy()
    {
        Command("clear");
        SimpleSingleton<LevelUnlockMgr>.Instance.CalcUnlockFlag();
        Assert.True(GameUIDataUtil.GetInstance().IsLevelLock(2));
        var room = SimpleSingleton<GameRoomInfo>.Instance;
        uint selected = room.curLevelSelected;
        room.curLevelSelected = 1; // as chosen in the lobby
        var level = GameplayJobsTests.BuildLevel();
        GameplayJobsTests.Start(level);
        EngineHost.RunFrame(1f / 60f);

        Command("finish");
        bool credits = SimpleSingleton<LevelUnlockMgr>.Instance.isAllMainlineLevelFinished;
        GameplayJobsTests.Destroy(level);
        GameState.isLevelComplete = false;
        room.curLevelSelected = selected;
        Archive.Load();

        Assert.True(Archive.isLevelUnLock(2));
        Assert.False(GameUIDataUtil.GetInstance().IsLevelLock(2));
        Assert.False(credits); // the last group is still to play
        Assert.Equal(new[] { 1 }, ArchiveManager.data.TrophyUnlockList.ConvertAll(t => t.trophyId)); // its level-pass trophy
    }

    [Fact]
    public void ConsoleCommandsChangeTheSavedArchive()
    {
        Command("clear");
        string uuid = ArchiveManager.data.UUID;
        Command("addcoin 30");
        Command("unlock 2");
        Assert.False(GameUIDataUtil.GetInstance().IsLevelLock(2));
        Command("reloadjson");
        Command("lock 2");
        Assert.True(GameUIDataUtil.GetInstance().IsLevelLock(2));
        Archive.Load();
        Assert.Equal(30, ArchiveManager.data.collectData.GetItemCollectCount(ItemType.Item_Type_Coin));
        Assert.False(Archive.isLevelUnLock(2));

        Command("clear");

        Assert.Equal(0, ArchiveManager.data.collectData.GetItemCollectCount(ItemType.Item_Type_Coin));
        Assert.Equal(uuid, ArchiveManager.data.UUID);
    }

    [Fact]
    public void AHotkeyOfTheCommandTableRunsItsCommand()
    {
        MonoSingleton<GameCommandUI>.Instance.ShowUI(true);
        Input.SetKeyDown(KeyCode.LeftControl);
        EngineHost.RunFrame(1f / 60f);
        Input.SetKeyDown(KeyCode.H);
        EngineHost.RunFrame(1f / 60f);
        Input.SetKeyUp(KeyCode.H);
        Input.SetKeyUp(KeyCode.LeftControl);
        EngineHost.RunFrame(1f / 60f);

        Text history = MonoSingleton<GameCommandUI>.Instance.GetComponentInChildren<Text>(true);
        Assert.StartsWith("<color=blue>You will get some info", history.text);
        MonoSingleton<GameCommandUI>.Instance.ShowUI(false);
    }

    // The room panel's level arrows tell the room the level they now show.
    [Fact]
    public void TheRoomsLevelArrowsSendTheLevelTheyShow()
    {
        var room = SimpleSingleton<GameRoomInfo>.Instance;
        uint selected = room.curLevelSelected;
        var sent = new System.Collections.Generic.List<uint>();
        OnEventDelegate listen = ev => sent.Add((uint)ev);
        Events.RegisterEvent(EEvent.EChangeLevelOp, listen, false);
        var panel = new GameObject("slots").AddComponent<LobbySlotsPanel>();
        try
        {
            room.curLevelSelected = 1;
            panel.OnRightButton();
            panel.OnLeftButton();
        }
        finally
        {
            Events.RemoveEvent(EEvent.EChangeLevelOp, listen);
            Object.Destroy(panel.gameObject);
            room.curLevelSelected = selected;
        }
        Assert.Equal(new uint[] { 2, 1 }, sent);
    }

    // A second handler registered for a menu event that already has one hears it too.
    [Fact]
    public void EveryHandlerOfAMenuEventHearsIt()
    {
        var node = new GameObject("menu").AddComponent<PopupBaseNode>();
        var heard = new System.Collections.Generic.List<int>();
        node.RegisterMenuEvent(MenuEventType.Evt_Button_Down, (evt, n, s) => heard.Add(1));
        node.RegisterMenuEvent(MenuEventType.Evt_Button_Down, (evt, n, s) => heard.Add(2));
        node.SendMenuEvent(MenuEventType.Evt_Button_Down, 0, "");
        Object.Destroy(node.gameObject);
        Assert.Equal(new[] { 1, 2 }, heard);
    }

    // A level that is no longer loaded (a stale name) is still reported as unloaded, so the loading moves on.
    [Fact]
    public void UnloadingALevelThatIsNotLoadedStillReportsBack()
    {
        var loader = MonoSingleton<LoadSceneManager>.Instance;
        bool? unloaded = null;
        loader.UnloadSceneAsync("Level_03", (name, done) => unloaded = done);
        EngineHost.RunFrame(1f / 60f);
        Assert.Equal(false, unloaded);
        Assert.False(loader.isLoading);
    }
}
