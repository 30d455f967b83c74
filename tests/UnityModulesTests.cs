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
}
