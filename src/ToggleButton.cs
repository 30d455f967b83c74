/*
 * Start fills in missing image and label references from this object and its children and applies
 * the current isOn state once. It then hooks UpdateUI to onValueChanged, so every later change
 * recolors both.
 */
#region using namespace

using UnityEngine;
using UnityEngine.UI;
#endregion



/// <summary>
/// 可切换按钮基类，改变按钮的背景颜色和文字颜色
/// </summary>
public class ToggleButton : Toggle
{

    #region Public Attribute

    public UnityEngine.Color m_SelectedColor = new Color(1.0f, 0.5f, 0, 1.0f);

    public UnityEngine.UI.Image m_ButtonImage;

    public TMPro.TMP_Text m_Text;
    #endregion

    #region Protected Attribute

    protected override void Start()
    {
        if (!m_ButtonImage)
            m_ButtonImage = GetComponent<Image>();

        if (!m_Text)
            m_Text = transform.GetComponentInChildren<TMPro.TMP_Text>();

        // init UI
        UpdateUI(isOn);

        base.Start();

        onValueChanged.AddListener(UpdateUI);
    }
    #endregion

    #region Private Function

    private void UpdateUI(bool value)
    {
        m_ButtonImage.color = value ? m_SelectedColor : Color.white;
        // On gives m_SelectedColor behind black text; off gives white behind grey text.
        m_Text.color = value ? Color.black : Color.grey;
    }

    #endregion
}
