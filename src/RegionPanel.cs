/*
 * Child menu for picking a Photon region from a list. On show it sets the hint and back button,
 * marks the saved region on each row and hands the rows to the RegionList; for joystick users it
 * also selects the first row. Up and down scroll and move the selection, submit picks the
 * highlighted row, and cancel or a UI reset closes the panel. The pick takes effect only on
 * closing, through ApplyRegion.
 */
using System;
using System.Collections.Generic;
using Biped;
using UnityEngine;
using UnityEngine.UI;

public class RegionPanel : GameUIChildNode
{	
    public JoystickHint hint;
    public ButtonGroup buttons;
    public List<RegionEntry> m_Entries;

	public RegionList m_RegionList;

	public Scrollbar m_ScrollBar;
	public MouseButton backButton;

    public override ChildMenuType menuType {
        get { return ChildMenuType.ChildMenu_RegionPanel; }
    }

	public override void InitShowMenu()
    {
        base.InitShowMenu();
		hint.SetHint(new string[] { "Button_Exit", "Button_Select" }, new JoystickIcon[] { JoystickIcon.ButtonB, JoystickIcon.ButtonA });
		backButton.display = true;

        SetupEntries();
        m_RegionList.Init(m_Entries);
        // Registered here and removed in HidePanel, so a UI reset while the panel is open closes
        // it.
        SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EUIReset, OnUIReset, true);
		m_ScrollBar.value = 1;
        
        if (MonoSingleton<BipedInputControl>.GetInstance().lastActiveControllerType == Rewired.ControllerType.Joystick) {
            m_RegionList.SelectFirst();
        }
    }

    protected override bool FireInputEvent()
    {
	    if (BipedInputControl.isUp)
        {
			// One step per gap between rows: with 5 regions each step is 0.25, so four steps cross
			// the bar; the clamp below keeps the value within 0..1.
			var amount = 1f / (m_RegionList.Regions.Count - 1);
			m_ScrollBar.value += amount;

			if (m_ScrollBar.value > 1)
			{
				m_ScrollBar.value = 1;
			}

            m_RegionList.SelectUp();
            return true;
        }

	    if (BipedInputControl.isDown)
        {
			var amount = 1f / (m_RegionList.Regions.Count - 1);
			m_ScrollBar.value -= amount;

			if (m_ScrollBar.value < 0)
			{
				m_ScrollBar.value = 0;
			}

			m_RegionList.SelectDown();
    	    return true;
        }

        if(BipedInputControl.isCancel) {
			MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", gameObject);
			HidePanel();
            return true;
        }

        if(BipedInputControl.isSubmit) {
            m_RegionList.Submit();
            return true;
        }

        return false;
    }

    void SetupEntries()
    {
        // The saved region comes from the first user-preference entry.
        string currentRegion = ArchiveManager.data.UserPref[0].PhotonRegion;

        for (int i = 0; i < m_Entries.Count; i++)
        {
            m_Entries[i].Setup(currentRegion);
        }
    }

    void OnUIReset(object ev) {
        HidePanel();
    }

    void HidePanel() {
		GameMenuManager.GetInstance().HideChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_RegionPanel);
        SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EUIReset, OnUIReset);
        SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ENavChange, gameObject);
        ApplyRegion();
    }

    void ApplyRegion()
    {
        string currentRegion = ArchiveManager.data.UserPref[0].PhotonRegion;
        string regionCode = string.Empty;
        // Takes the first row flagged IsSelected; if none is flagged, regionCode stays empty and
        // nothing changes.
        for (int i = 0; i < m_Entries.Count; i++)
        {
            if (m_Entries[i].IsSelected)
            {
                regionCode = m_Entries[i].Region;
                break;
            }
        }

        // Reconnects, stores and saves only when a row was picked and it differs from the saved
        // region. With eu saved, picking us does all three, while picking eu again does none.
        if (!string.IsNullOrEmpty(regionCode) && !currentRegion.Equals(regionCode))
        {
            MonoSingleton<Biped.Multiplayer.Photon.PhotonClient>.Instance.ConnectToPhotonRegion(regionCode);
            ArchiveManager.data.ChangePhotonRegion(regionCode);
            SimpleSingleton<ArchiveManager>.Instance.Save();
        }
    }
}
