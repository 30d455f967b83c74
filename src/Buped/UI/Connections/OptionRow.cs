using Biped;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Buped.UI.Connections
{
    /// <summary>
    /// One row of the options screen: its arrows and its highlight while it is the chosen row.
    /// </summary>
    public class OptionRow : MonoBehaviour
    {
        public Image leftArrow;
        public Image rightArrow;
        public GameObject selectedMark;

        public void Select()
        {
            if (selectedMark)
                selectedMark.SetActive(true);
        }

        public void UnSelect()
        {
            if (selectedMark)
                selectedMark.SetActive(false);
        }
    }

    /// <summary>
    /// An entry of an option list whose text is a localization key (quality, window mode,
    /// vibration, region).
    /// </summary>
    public class QualityItem : MonoBehaviour
    {
        public TextMeshProUGUI label;

        public void SetLabel(string text)
        {
            label.text = text;
        }

        /// <summary>
        /// Keeps the key on the label's Localization, so a language change shows the new text.
        /// </summary>
        public void SetLocalizationKey(string key)
        {
            Localization localization = label.GetComponent<Localization>();
            if (localization)
                localization.SetKey(key);
        }

        public void SetColor(Color color)
        {
            label.color = color;
        }
    }

    /// <summary>
    /// An entry of the screen resolution list.
    /// </summary>
    public class ResolutionItem : MonoBehaviour
    {
        public TextMeshProUGUI label;

        public void SetLabel(string text)
        {
            label.text = text;
        }

        public void SetColor(Color color)
        {
            label.color = color;
        }
    }

    /// <summary>
    /// An entry of the language list, written in the font of its own language.
    /// </summary>
    public class LanguageItem : MonoBehaviour
    {
        public TextMeshProUGUI label;

        public void SetLabel(string text)
        {
            label.text = text;
        }

        public void SetFont(string lang)
        {
            label.font = SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedTMPFont(false, lang);
        }

        public void SetColor(Color color)
        {
            label.color = color;
        }
    }
}
