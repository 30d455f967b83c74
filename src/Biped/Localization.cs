/*
 * Keeps a UI text in the current language. On enable and on every language or controller-type
 * change, Refresh swaps in the localized font and then rewrites the text from localizedKey,
 * optionally remapping controller sprite names through JoystickPreference. With no key, it only
 * forces a TextMeshPro rebuild so the existing text redraws in the new font.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Biped
{
    public class Localization : MonoBehaviour
    {
        public string localizedKey="";

        // 是否是动画文字，动画文字会使用带描边消耗的字体
        public bool animated = false;

        // 是否需要指定语言,根据.json表的automatic_language属性判断，如果为true,则需要para里指定language
        public string[] language;

        /// <summary>
        /// Either field or both may be null; Refresh handles each one separately.
        /// </summary>
        private Text txtField;
        private TextMeshProUGUI txtMeshPro;

        /// <summary>
        /// When true, the localized string goes through JoystickPreference.Wrap and then
        /// Platform_Wrap, so the PS4_ sprite names inside it match the current device.
        /// </summary>
        public bool wrapJoystickIcon;

        TMP_SpriteAsset nsAltasAsset;
        void Awake()
        {
            txtField = GetComponent<Text>();
            txtMeshPro = GetComponent<TextMeshProUGUI>();
        }

        private void OnEnable()
        {
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELanguageChange, ChangeLang);
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EControllerTypeChange, ChangeLang);
            Refresh();
        }

        void OnDisable()
        {
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EControllerTypeChange, ChangeLang);
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELanguageChange, ChangeLang);
        }

        void ChangeLang(object ev)
        {
           
            Refresh();
        }

        public void Refresh()
        {
            if (txtField != null)
            {
                txtField.font = SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedFont();
            }
            if (txtMeshPro != null)
            {
                // A non-empty language list selects the excluded-language font and leaves any
                // sub-mesh font as it is. Otherwise the first TMP_SubMeshUI child gets the
                // non-animated localized font.
                if (language != null && language.Length > 0)
                {
                    txtMeshPro.font = SimpleSingleton<LocalizationManager>.GetInstance().GetExcludedLocalizedTMPFont(language, animated);
                }
                else
                {
                    txtMeshPro.font = SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedTMPFont(animated);
                    TMP_SubMeshUI submesh = txtMeshPro.GetComponentInChildren<TMP_SubMeshUI>();
                    if (submesh)
                    {
                        submesh.fontAsset = SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedTMPFont(false);
                    }
                }
            }


            // A key made only of whitespace counts as no key.
            if (localizedKey.Trim() != "")
            {
                string localizedString = SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString(localizedKey);
                if (wrapJoystickIcon)
                {
                    localizedString = JoystickPreference.Wrap(localizedString);
                    localizedString = JoystickPreference.Platform_Wrap(localizedString);
                }
                if (txtField != null)
                {
                    txtField.text = localizedString;
                }
                if (txtMeshPro != null)
                {
                    txtMeshPro.text = localizedString;
                }
            }
            else
            {
                if (txtMeshPro != null)
                {
                    // Setting the text to empty and back, then calling SetAllDirty, makes
                    // TextMeshPro regenerate with the new font even though the content is
                    // unchanged.
                    string t = txtMeshPro.text;
                    txtMeshPro.text = "";
                    txtMeshPro.text = t;
                    txtMeshPro.SetAllDirty();
                }
            }
        }

        /// <summary>
        /// Only stores the key. The shown text changes on the next Refresh, which the caller must
        /// trigger or else wait for from an event or from OnEnable.
        /// </summary>
        public void SetKey(string key)
        {
            localizedKey = key;
        }
    }
}
