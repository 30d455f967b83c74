using System.IO;
using Biped;
using Xunit;

public class GameCoreTests
{
    static string TempFile()
    {
        return Path.Combine(Path.GetTempPath(), "gamecore-" + Path.GetRandomFileName() + ".cfg");
    }

    [Fact]
    public void ConfigVarSavedValueIsLoadedBack()
    {
        string file = TempFile();
        new ConfigVar("test.saved", 2.5f, "", ConfigVar.Flags.Save | ConfigVar.Flags.Level);
        ConfigVar.Save(file);
        ConfigVar.ClearConfigVar(ConfigVar.Flags.Level);
        ConfigVar.Load(TempFile());
        var again = new ConfigVar("test.saved", 1f, "", ConfigVar.Flags.Save | ConfigVar.Flags.Level);
        Assert.Equal(1f, again.FloatValue);

        ConfigVar.Load(file);

        Assert.Equal(2.5f, again.FloatValue);
    }

    [Fact]
    public void ConfigVarSaveNotExistKeepsTheValueInTheFile()
    {
        string file = TempFile();
        File.WriteAllText(file, "test.kept=7\n");
        var kept = new ConfigVar("test.kept", 3, "", ConfigVar.Flags.Save | ConfigVar.Flags.Level);
        new ConfigVar("test.added", 4, "", ConfigVar.Flags.Save | ConfigVar.Flags.Level);

        ConfigVar.SaveNotExist(file);
        ConfigVar.Load(file);

        Assert.Equal(7, kept.IntValue);
        Assert.Contains("test.added=4", File.ReadAllLines(file));
    }

    [Fact]
    public void TimerCallsBackWhenItsTimeIsUp()
    {
        var timer = new Timer();
        timer.Awake();
        int calls = 0;
        timer.AddTimer(() => calls++, 0.2f);

        timer.Update();
        Assert.Equal(0, calls);
        System.Threading.Thread.Sleep(300);
        timer.Update();

        Assert.Equal(1, calls);
    }

    [Fact]
    public void EventReachesRegisteredHandler()
    {
        var events = new EventManager();
        object received = null;
        events.RegisterEvent(EEvent.ELanguageChange, ev => received = ev);

        events.SendEvent(EEvent.ELanguageChange, "fr");

        Assert.Equal("fr", received);
    }

    [Fact]
    public void UnlockedLevelIsSavedAndLoadedBack()
    {
        var archive = new ArchiveManager();
        archive.Init();
        archive.UnLockLevel(4242);
        ArchiveManager.data = new UserSaveData();

        archive.Load();

        Assert.True(archive.isLevelUnLock(4242));
    }

    [Fact]
    public void CreatingALocalRoomLeavesIdle()
    {
        GameState.Init();

        EventManager.Instance.SendEvent(EEvent.ECreateLocalOp, null);

        Assert.Equal(EGameState.LocalRoom, GameState.CurState());
    }
}
