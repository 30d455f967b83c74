/*
 * Shows one row of the blocked-users list. Setup stores the user, shows their nick and switches
 * between two icons. SetSelected and SetUnselected fire animator triggers to show focus.
 */
using LevelEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Biped;

public class BlockedUserEntry : MonoBehaviour
{
    [SerializeField] private TMP_Text m_UserNick;
    
    [SerializeField] private Button m_UnlockUser;

    [SerializeField] private Color Selected;
    [SerializeField] private Color NotSelected;
    [SerializeField] private Animator m_anim;

    [SerializeField] private GameObject m_iconPsn;
    [SerializeField] private GameObject m_iconGeneric;

    public PlatformUser userData;

    /// <summary>
    /// When isPlatformUser is true, m_iconPsn is shown and the generic icon is hidden; when false,
    /// the reverse happens. Either way, exactly one of the two icons is active after each call.
    /// </summary>
    public void Setup(PlatformUser user, bool isPlatformUser = true)
    {
        userData = user;
        m_UserNick.text = user.UserNick;

        if (isPlatformUser)
        {
            m_iconGeneric.SetActive(false);
            m_iconPsn.SetActive(true);
        }
        else
        {
            m_iconGeneric.SetActive(true);
            m_iconPsn.SetActive(false);
        }
    }

    public void SetSelected()
    {
        m_anim.SetTrigger("Selected");
    }
    public void SetUnselected()
    {
        m_anim.SetTrigger("Normal");
    }
}
