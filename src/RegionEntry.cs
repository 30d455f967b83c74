/*
 * One selectable server-region row, with its region code, connected and not-connected markers, and
 * Selected/Normal animator triggers. A click, or a Submit while this row is the event system's
 * selection, raises Clicked with the region code. The owner then calls SetAsCurrentRegion on each
 * row, which records IsSelected and swaps the markers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RegionEntry : MonoBehaviour
{
    [SerializeField] Button m_Button = null;
    [SerializeField] string m_regionCode = null;
    [SerializeField] GameObject m_connected = null;
    [SerializeField] GameObject m_notConnected = null;
    [SerializeField] Animator m_anim = null;

    /// <summary>
    /// Assigned by RegionList.Init and cleared in its OnDisable; while null, clicks do nothing.
    /// </summary>
    public Action<string> Clicked;

    public string Region {
        get { return m_regionCode; }
    }

    /// <summary>
    /// Only SetAsCurrentRegion sets this; Setup shows the markers without changing it.
    /// </summary>
    public bool IsSelected;

    void Start()
    {
        // Falls back to a Button on the same object when none was assigned.
        if(m_Button == null) {
            m_Button = GetComponent<Button>();
        }
        m_Button.onClick.AddListener(OnClicked);
    }

    public void Setup(string currentRegion) {

        m_notConnected.gameObject.SetActive(false);
        m_connected.gameObject.SetActive(false);

        if (m_regionCode.Equals(currentRegion)) {
            m_notConnected.gameObject.SetActive(false);
            m_connected.gameObject.SetActive(true);
        } else {
            m_notConnected.gameObject.SetActive(true);
            m_connected.gameObject.SetActive(false);
        }
    }

    public void SetAsCurrentRegion(string currentRegion) {
        IsSelected = m_regionCode.Equals(currentRegion);
        m_connected.gameObject.SetActive(IsSelected);
        m_notConnected.gameObject.SetActive(!IsSelected);
    }

    public void SetSelected() {
        m_anim.SetTrigger("Selected");
    }

    public void SetUnselected() {
        m_anim.SetTrigger("Normal");
    }

    public void OnClicked() {
        if(Clicked != null) {
            Clicked(m_regionCode);
        }
    }

    public void Submit(GameObject selected) {

        if(gameObject == selected) {
            m_notConnected.gameObject.SetActive(false);
            m_connected.gameObject.SetActive(true);
            OnClicked();
        }
    }
}
