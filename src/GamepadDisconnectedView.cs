/*
 * Each time it is enabled, fills the description with the localized disconnect message in the
 * matching localized TMP font.
 */
using UnityEngine;
using TMPro;

public class GamepadDisconnectedView : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI m_DescriptionText = null;

	private void OnEnable()
	{
	    m_DescriptionText.font = SimpleSingleton<Biped.LocalizationManager>.GetInstance().GetLocalizedTMPFont(false);
        m_DescriptionText.text = GetGamepadDisconnectedDescription();
	}

    private string GetGamepadDisconnectedDescription()
    {
        return SimpleSingleton<Biped.LocalizationManager>.GetInstance().GetLocalizedString("disconnected_key");
    }
}
