using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UnityModulesTests
{
    public UnityModulesTests()
    {
        EngineHost.Reset();
    }

    [Fact]
    public void ToggleButtonRecoloursWhenSwitchedOn()
    {
        var go = new GameObject("Toggle");
        var image = go.AddComponent<Image>();
        var label = new GameObject("Label");
        label.transform.SetParent(go.transform);
        var text = label.AddComponent<TMPro.TextMeshProUGUI>();
        var button = go.AddComponent<ToggleButton>();

        EngineHost.RunFrame(0.02f);  // Start listens to onValueChanged
        button.isOn = true;

        Assert.Equal(button.m_SelectedColor, image.color);
        Assert.Equal(Color.black, text.color);
    }

    [Fact]
    public void ExcelDataManagerReadsTablesFromUrlPath()
    {
        string root = Path.Combine(Path.GetTempPath(), "modtest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(root, "JsonData"));
        File.WriteAllText(Path.Combine(root, "JsonData", "BipedData.json"), "[{\"id\":1,\"jsonDataName\":\"LevelData\"}]");
        File.WriteAllText(Path.Combine(root, "JsonData", "LevelData.json"), "[{\"id\":1,\"levelId\":101,\"strLevelSceneName\":\"Level01\"}]");
        string saved = EngineHost.StreamingAssetsPath;
        EngineHost.StreamingAssetsPath = new Uri(root).AbsoluteUri;  // file://..., read through UnityWebRequest
        try
        {
            ExcelDataManager.GetInstance().ResetDataManager();
            Assert.Equal("Level01", ExcelDataManager.GetInstance().GetLevelDataTableReader().GetLevelSheetData_byID(101).strLevelSceneName);
        }
        finally
        {
            EngineHost.StreamingAssetsPath = saved;
            Directory.Delete(root, true);
            if (File.Exists(Path.Combine(saved, "JsonData", "BipedData.json"))) ExcelDataManager.GetInstance().ResetDataManager();
        }
    }
}
