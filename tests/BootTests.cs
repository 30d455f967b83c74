using System.IO;
using Biped;
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void GameBootLoadsTheShippedTablesAndLocalization()
    {
        EngineHost.Reset();
        string root = Path.GetFullPath(Path.Combine(System.AppContext.BaseDirectory, "../../../.."));
        EngineHost.StreamingAssetsPath = Path.Combine(root, "001_Biped", "StreamingAssets");
        EngineHost.ResourcesPath = Path.Combine(root, "001_Biped", "Resources");
        EngineHost.PersistentDataPath = Directory.CreateTempSubdirectory().FullName;

        new GameObject("Biped.Game").AddComponent<Game>();
        string settings = Path.Combine(Application.persistentDataPath, ConfigVar.SettingFileName);
        for (int i = 0; i < 600 && !File.Exists(settings); i++)
            EngineHost.RunFrame(1f / 60f);

        Assert.True(File.Exists(settings), "Game.Awake did not run to its end");
        Assert.Equal("Level_01", Game.excelDataMgr.GetLevelDataTableReader().GetLevelSheetData_byID(1).strLevelSceneName);
        Assert.Equal("Yes", SimpleSingleton<LocalizationManager>.Instance.GetLocalizedString("Button_Yes"));
    }
}
