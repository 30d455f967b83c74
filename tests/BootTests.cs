using System.IO;
using Biped;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in keeps one world per process, so tests that drive it must not run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the game once, as the host does: the game's singletons are made once per process, so every test that
// needs them joins the "Game" collection and none of them resets the engine.
public class BootedGame : System.IDisposable
{
    readonly string dataPath = Directory.CreateTempSubdirectory().FullName;

    public BootedGame()
    {
        EngineHost.Reset();
        EngineHost.PersistentDataPath = dataPath;
        File.WriteAllText(SettingsFile, "keep.distance=20\n"); // the player's settings from an earlier run

        new GameObject("DebugUI").AddComponent<DebugUI>().showGameCommand = true;
        new GameObject("EOSSDK").AddComponent<Code.EOS.EOSSDK>();
        new GameObject("Biped.Game").AddComponent<Game>();
        for (int i = 0; i < 600 && !SimpleSingleton<MessageCreator>.isInited; i++) // Game.Awake's last step
            EngineHost.RunFrame(1f / 60f);
    }

    public void Dispose() { Directory.Delete(dataPath, true); }

    public string SettingsFile => Path.Combine(Application.persistentDataPath, ConfigVar.SettingFileName);
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<BootedGame> { }

[Collection("Game")]
public class BootTests
{
    readonly BootedGame game;

    public BootTests(BootedGame game) { this.game = game; }

    [Fact]
    public void GameBootLoadsTheShippedTablesAndLocalization()
    {
        Assert.True(SimpleSingleton<MessageCreator>.isInited, "Game.Awake did not run to its end");
        Assert.Equal("Level_01", Game.excelDataMgr.GetLevelDataTableReader().GetLevelSheetData_byID(1).strLevelSceneName);
        Assert.Equal("Yes", SimpleSingleton<LocalizationManager>.Instance.GetLocalizedString("Button_Yes"));
    }

    [Fact]
    public void ALineTypedIntoTheConsoleIsAnswered()
    {
        Input.SetKeyDown(KeyCode.BackQuote);
        EngineHost.RunFrame(1f / 60f);
        Input.SetKeyUp(KeyCode.BackQuote);
        Input.AddInputString("nothing here\n");
        EngineHost.RunFrame(1f / 60f);
        EngineHost.RunFrame(1f / 60f);

        Text history = MonoSingleton<GameCommandUI>.Instance.GetComponentInChildren<Text>(true);
        Assert.StartsWith("<color=yellow>Not Find Command</color>", history.text);
    }
}
