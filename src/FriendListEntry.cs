/*
 * One row of the friend list. Setup writes the user's nick and turns on only the icon whose
 * platform matches. It shows the avatar only when a sprite exists and lights the connected marker
 * from user.Connected, leaving the not-connected marker hidden. SetSelected and SetUnselected fire
 * the Selected and Normal animator triggers.
 */
using Biped.Multiplayer.Photon;
using UnityEngine;
using TMPro;
using Biped;
using Photon.Realtime;
using UnityEngine.UI;

public class FriendListEntry : MonoBehaviour
{
    [SerializeField] TMP_Text m_nickField;
    [SerializeField] GameObject m_iconGeneric;
    [SerializeField] GameObject m_iconPsn;
    [SerializeField] GameObject m_iconXbox;
    [SerializeField] GameObject m_iconSwitch;
    [SerializeField] GameObject m_connected;
    [SerializeField] GameObject m_notConnected;
    [SerializeField] Animator m_anim;
    [SerializeField] Image m_Avatar;

    /// <summary>
    /// Last user passed to Setup; read through Friend.
    /// </summary>
    PlatformUser mTargetFriend;
    public PlatformUser Friend {
        get { return mTargetFriend; }
        private set {  }
    }

    public void Setup(PlatformUser user) {

        mTargetFriend = user;
        m_nickField.text = user.UserNick;
        m_notConnected.gameObject.SetActive(false);
        m_connected.gameObject.SetActive(false);
        m_iconGeneric.SetActive(user.Platform == Platform.PC);
        m_iconPsn.SetActive(user.Platform == Platform.PS);
        m_iconXbox.SetActive(user.Platform == Platform.XBOX);
        m_iconSwitch.SetActive(user.Platform == Platform.Switch);

        // With no sprite, the avatar object stays hidden.
        m_Avatar.gameObject.SetActive(user.Avatar != null);
        m_Avatar.sprite = user.Avatar;

        m_connected.gameObject.SetActive(user.Connected);
    }

    public void UpdateState() {
    }






    public void SetSelected() {
        m_anim.SetTrigger("Selected");
    }

    public void SetUnselected() {
        m_anim.SetTrigger("Normal");
    }
}
