/*
 * Plays the UI cancel sound on every click of the listed buttons, adding the listener while
 * enabled and removing it while disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Biped;

public class ButtonsAudioController : MonoBehaviour 
{
    [SerializeField] private List<Button> m_UIButtons = new List<Button>();

    /// <summary>
    /// Built once and reused, so RemoveListener gets the same delegate instance that AddListener
    /// received; a new lambda would not match, and the listener would stay.
    /// </summary>
    private UnityEngine.Events.UnityAction m_PlayClickSound;

    private void OnEnable()
    {
        if (m_PlayClickSound == null)
        {
            m_PlayClickSound = () => MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", gameObject);
        }

        for (int i = 0; i < m_UIButtons.Count; i++)
        {
            m_UIButtons[i].onClick.AddListener(m_PlayClickSound);
        }
    }

    private void OnDisable()
    {
        for (int i = 0; i < m_UIButtons.Count; i++)
        {
            m_UIButtons[i].onClick.RemoveListener(m_PlayClickSound);
        }
    }
}
