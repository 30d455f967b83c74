// Stand-in for the uMyGUI popup library, which the game's files name both BZ.uMyGUI and ELDAVEL.uMyGUI (two
// copies of it under two vendor names; here the ELDAVEL types are thin subclasses of the BZ ones): the popup
// manager and the text popup with its buttons. Nothing is drawn. ShowPopup shows the popup of that name,
// making a text popup when there is none yet; a popup holds its texts, localisation keys and button callbacks
// as they are set.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BZ.uMyGUI
{
    public class uMyGUI_PopupBase : MonoBehaviour
    {
        public bool IsShown { get; private set; }

        public virtual void Show()
        {
            IsShown = true;
        }

        public virtual void Hide()
        {
            IsShown = false;
        }
    }

    public class uMyGUI_PopupButtons : uMyGUI_PopupBase
    {
        public readonly Dictionary<string, string> buttonKeys = new Dictionary<string, string>();
        public readonly Dictionary<string, Action> buttonCallbacks = new Dictionary<string, Action>();

        public uMyGUI_PopupButtons ShowLocalizedButton(string p_buttonName, string p_localizationKey, Action p_callback = null)
        {
            buttonKeys[p_buttonName] = p_localizationKey;
            buttonCallbacks[p_buttonName] = p_callback;
            return this;
        }
    }

    public class uMyGUI_PopupText : uMyGUI_PopupButtons
    {
        public string titleText;
        public string bodyText;
        public string titleKey;
        public string bodyKey;

        public uMyGUI_PopupText SetLocalizedText(string p_title, string p_body, string p_titleKey, string p_bodyKey)
        {
            titleText = p_title;
            bodyText = p_body;
            titleKey = p_titleKey;
            bodyKey = p_bodyKey;
            return this;
        }
    }

    // The popup manager of both namespaces: TPopup is the text popup that ShowPopup makes.
    public class uMyGUI_PopupManager<TManager, TPopup> : MonoBehaviour
        where TManager : uMyGUI_PopupManager<TManager, TPopup>
        where TPopup : uMyGUI_PopupBase
    {
        private static TManager s_instance;

        private readonly Dictionary<string, uMyGUI_PopupBase> popups = new Dictionary<string, uMyGUI_PopupBase>();

        public static TManager Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new GameObject("uMyGUI_PopupManager").AddComponent<TManager>();
                }
                return s_instance;
            }
        }

        public uMyGUI_PopupBase ShowPopup(string p_name)
        {
            uMyGUI_PopupBase popup;
            if (!popups.TryGetValue(p_name, out popup) || popup == null)
            {
                popup = new GameObject(p_name).AddComponent<TPopup>();
                popup.transform.SetParent(transform, false);
                popups[p_name] = popup;
            }
            popup.Show();
            return popup;
        }
    }

    public class uMyGUI_PopupManager : uMyGUI_PopupManager<uMyGUI_PopupManager, uMyGUI_PopupText>
    {
    }
}

namespace ELDAVEL.uMyGUI
{
    public class uMyGUI_PopupText : BZ.uMyGUI.uMyGUI_PopupText
    {
        public uMyGUI_PopupText SetText(string p_title, string p_body)
        {
            titleText = p_title;
            bodyText = p_body;
            return this;
        }
    }

    public class uMyGUI_PopupManager : BZ.uMyGUI.uMyGUI_PopupManager<uMyGUI_PopupManager, uMyGUI_PopupText>
    {
    }
}
