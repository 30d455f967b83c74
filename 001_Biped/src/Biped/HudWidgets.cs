using TMPro;
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// Marks the root of the 3D objects that a cutscene menu shows in world space.
    /// </summary>
    public class WorldSpaceObjUINode : MonoBehaviour
    {
    }

    /// <summary>
    /// Notice shown while the connection to the online service is tried again.
    /// </summary>
    public class TryingReconnectPopup : MonoSingleton<TryingReconnectPopup>
    {
        public void Show()
        {
            gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// In-game HUD part that is shown while a challenge runs.
    /// </summary>
    public class ChallengeModeUI : MonoBehaviour
    {
        public GameObject panel;

        public void StartUI()
        {
            if (panel)
                panel.SetActive(false);
        }

        public void UpdateMenu()
        {
            if (panel)
                panel.SetActive(ChallengeAreaSystem.currentChallenge != null);
        }
    }

    /// <summary>
    /// Colours a text with its normal colour or its highlight colour.
    /// </summary>
    public class SwicthTMProTextToText : MonoBehaviour
    {
        public TextMeshProUGUI text;
        public Color defaultColor = Color.white;
        public Color highlightColor = Color.white;

        public void SetDefaultColor(bool isDefault)
        {
            text.color = isDefault ? defaultColor : highlightColor;
        }
    }
}
