/*
 * Popup for reporting the other player in a two-player Photon room. On show it clears every
 * toggle, selects the first navigation item and picks the local player as reporter and the other
 * as reported. Up and down move through navigationItems and relabel the hint's confirm action.
 * Submit flips a toggle through a delayed coroutine, or on an item with a button builds, signs and
 * posts the report, then closes. The signature is a hash over a copy of the report's fields.
 */
using Biped;
using Biped.Multiplayer.Photon;
using Photon.Realtime;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;

public class ReportingUINode : GameUIChildNode {
    public TMPro.TMP_Text m_FieldName;
    public ButtonGroup buttonGroup;
    public List<GameObject> navigationItems;
    /// <summary>
    /// Index of the highlighted entry in navigationItems; the up and down steps clamp it to
    /// 0..Count-1.
    /// </summary>
    int index;
	public GameObject m_JoysticHint;

	/// <summary>
	/// Filled in InitShowMenu from Photon players 0 and 1, according to which one is local.
	/// </summary>
	Player reportedUser;
	Player reportingUser;

	public override ChildMenuType menuType {
		get { return ChildMenuType.ChildMenu_ReportUserPopup; }
    }

	public override void InitShowMenu() {

		Reset();

		Player player1 = PhotonClient.Instance.GetPlayer(0);
		Player player2 = PhotonClient.Instance.GetPlayer(1);

		if (player1.IsLocal) {
			reportingUser = player1;
			reportedUser = player2;
		} else {
			reportingUser = player2;
			reportedUser = player1;
		}

		m_FieldName.font = SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedTMPFont(false);
		// Nicknames are split on '#' and only the part before it is shown, so Name#42 shows Name.
		m_FieldName.text = string.Format(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("YouWillReport_key"), reportedUser.NickName.Split('#')[0]);
	}

	void Reset() {
        navigationItems.ForEach(x => {
            Toggle y = x.GetComponent<Toggle>();
            if (y != null) {
                y.isOn = false;
            }
        });
        index = 0;
        // At least one navigation item must exist; the first is selected each time the popup
        // opens.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(navigationItems[index]);
    }

    protected override bool FireInputEvent() {
        if (BipedInputControl.isUp) {
			MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Horizontal", gameObject);
			index = Math.Max(index - 1, 0);
			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(navigationItems[index]);

			if (navigationItems[index].GetComponent<Toggle>() != null) {
				// Child 1 of the hint object holds the confirm label, which reads Select on
				// toggles and Yes on other items.
				m_JoysticHint.transform.GetChild(1).transform.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = SimpleSingleton<LocalizationManager>.Instance.GetLocalizedString("Button_Select");
			} else {
				m_JoysticHint.transform.GetChild(1).transform.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = SimpleSingleton<LocalizationManager>.Instance.GetLocalizedString("Button_Yes");
			}

            return true;
        }

        if (BipedInputControl.isDown) {
			MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Horizontal", gameObject);
			index = Math.Min(index + 1, navigationItems.Count - 1);
			// Reaching the last item also resets the button group to its first button.
			if (index == navigationItems.Count - 1) {
				buttonGroup.SetSelectIndex(0);
			}
			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(navigationItems[index]);

			if (navigationItems[index].GetComponent<Toggle>() != null) {
				m_JoysticHint.transform.GetChild(1).transform.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = SimpleSingleton<LocalizationManager>.Instance.GetLocalizedString("Button_Select");
			} else {
				m_JoysticHint.transform.GetChild(1).transform.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = SimpleSingleton<LocalizationManager>.Instance.GetLocalizedString("Key_Confirm");
			}

			return true;
        }

        // The toggle check comes first, so an item with both a Toggle and a child Button is
        // handled as a toggle.
        if (BipedInputControl.isSubmit) {
			MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Horizontal", gameObject);
			Toggle toggle = navigationItems[index].GetComponent<Toggle>();
            Button button = navigationItems[index].GetComponentInChildren<Button>();

            if (toggle != null) {
                StartCoroutine(WaitFramesAndSwitchToggle(toggle));
				return true;
            }

            if (button != null) {
                DoReportProccess();
                ClosePopup();
            }
        }

        if (BipedInputControl.isCancel) {
            ClosePopup();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Selects the toggle, waits for three end-of-frame points, then writes isOn, so the change
    /// lands after the frames that handle the submit press.
    /// </summary>
    IEnumerator WaitFramesAndSwitchToggle(Toggle toggle) {
        //Current frame will press the button and the next will be selected.
        toggle.Select();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

		UnityEngine.Debug.Log("#BZ# :: ReportingUINode :: WaitFramesAndSwitchToggle :: Toggle!");

		UnityEngine.Debug.Log("#BZ# :: ReportingUINode :: WaitFramesAndSwitchToggle :: toggle.isOn is :: " +  toggle.isOn);

		// This branch inverts isOn once.
		if (Game.Instance.UseCircleToConfirm) {

			if (toggle.isOn) {
				toggle.isOn = false;
			} else {
				toggle.isOn = true;
			}
		} else {
            //Toggle unity bug? When it triggers the onValueChanged it doesnt change the visual state of the toggle when it's inverted from false to true.
            // It could have something to do with the Select since it's always called from the false state to true it will either do nothing or execute twice.

            UnityEngine.Debug.LogError("Toggle!");
            // Two writes in a row: starting from false, the value goes true then false, so it ends
            // where it was read, with two changes in between.
            toggle.isOn = !toggle.isOn;
            if ( toggle.isOn ){
                toggle.isOn = false;
            }
            else {
                toggle.isOn = true;
            }
        }

		UnityEngine.Debug.Log("#BZ# :: ReportingUINode :: WaitFramesAndSwitchToggle :: toggle.isOn set to :: " + toggle.isOn);
	}

    void DoReportProccess() {
        ReportData report = CreateReport();
        SendReport(report);
    }

    ReportData CreateReport() {
        WebRequestHandler reqHandler = FindObjectOfType<WebRequestHandler>();
        
        ReportData report = new ReportData();
        // Local time is written in en-US format, whatever the device culture.
        report.date = System.DateTime.Now.ToString(new CultureInfo("en-US"));
        report.user = reportingUser.NickName.Split('#')[0];
        // The id is the part after '#' parsed as UInt64, so Name#42 gives 42. A nickname without
        // '#' or with a non-numeric id throws here.
        report.userid = System.UInt64.Parse(reportingUser.NickName.Split('#')[1]);
        report.rep_user = reportedUser.NickName.Split('#')[0];
        report.rep_userid = System.UInt64.Parse(reportedUser.NickName.Split('#')[1]);
        
        navigationItems.ForEach(x => {
            Toggle y = x.GetComponent<Toggle>();
            if (y != null && y.isOn) {
                // Each checked toggle appends its ReportingField name, followed by ", " unless its
                // object is the last navigation item; checked A then B, neither last, give "A, B,
                // ".
                report.rep_causes += (x != navigationItems[navigationItems.Count - 1] ? x.GetComponent<ReportingFieldAttribute>().m_ReportingField.ToString() + ", " : x.GetComponent<ReportingFieldAttribute>().m_ReportingField.ToString());
            }
        });
        
        // The signed copy has the same values minus sign, in its own field order; JsonUtility
        // writes fields in declaration order, so that order is part of the hashed text.
        ReverseReportData reverse = new ReverseReportData();
        reverse.userid = report.userid;
        reverse.user = report.user;
        reverse.rep_userid = report.rep_userid;
        reverse.rep_user = report.rep_user;
        reverse.rep_causes = report.rep_causes;
        reverse.date = report.date;
        
        if (reqHandler) {
            // Hashes the copy's JSON joined to the hash of a fixed string; without a
            // WebRequestHandler in the scene, sign stays empty.
            report.sign = reqHandler.Hash(JsonUtility.ToJson(reverse) + reqHandler.Hash("REPORT_SIGNING_SALT_PLACEHOLDER"));
        }
        
        return report;
    }

	void SendReport(ReportData report) {
		string report_string = JsonUtility.ToJson(report);
		string url = "https://reports.example";

		UnityEngine.Debug.LogError("#BZ# :: ReportingUINode :: SendReport :: Send report " + report_string + " to " + url);

        WebRequestHandler reqHandler = FindObjectOfType<WebRequestHandler>();
		// Posting needs a WebRequestHandler in the scene; without one, nothing is sent.
		if (reqHandler) {
            reqHandler.DoPostRequest(url, report_string);
        }
	}

    void ClosePopup() {
		MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", gameObject);
		// Closes by sending a button-down menu event to the pause menu rather than hiding the
		// child menu directly.
		GameMenuManager.GetInstance().SendMenuEvent(GameMenuType.Game_Menu_Gaming_Pause, MenuEventType.Evt_Button_Down, 33, "");
    }
}

/// <summary>
/// Report body posted as JSON; each field starts as an empty string or zero, so unset values
/// serialize as empty.
/// </summary>
[Serializable]
public class ReportData {
    public string date;
    public string user;
    public ulong userid;
    public string rep_user;
    public ulong rep_userid;
    public string rep_causes;
    public string sign;

    public ReportData() {
        date = string.Empty;
        user = string.Empty;
        userid = 0;
        rep_user = string.Empty;
        rep_userid = 0;
        rep_causes = string.Empty;
        sign = string.Empty;
    }
}

/// <summary>
/// Field set hashed for the signature: ReportData's values without sign, with userid first.
/// </summary>
[Serializable]
public class ReverseReportData {
    public ulong userid;
    public string user;
    public ulong rep_userid;
    public string rep_user;
    public string rep_causes;
    public string date;

    public ReverseReportData() {
        userid = 0;
        user = string.Empty;
        rep_userid = 0;
        rep_user = string.Empty;
        rep_causes = string.Empty;
        date = string.Empty;
    }
}
