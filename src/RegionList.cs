/*
 * Holds the region rows and routes their click callbacks to one handler, which marks the clicked
 * region on every row. It also moves the event-system selection through the rows by index. Submit
 * passes the currently selected object to each row, and only the matching row reacts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class RegionList : MonoBehaviour
{
    List<RegionEntry> mRegions = new List<RegionEntry>();
    /// <summary>
    /// Stays -1 until SelectFirst or a first SelectDown, so no row is selected at the start;
    /// SelectUp never takes it below 0.
    /// </summary>
    int currentIndex = -1;

    public List<RegionEntry> Regions {
        get { return mRegions; }
        private set { }
    }

    public void Init(List<RegionEntry> regions)
    {
        mRegions = regions;
        for (int i = 0; i < mRegions.Count; i++)
        {
            mRegions[i].Clicked = OnRegionSelected;
        }
    }

	void OnDisable()
	{		
        for (int i = 0; i < mRegions.Count; i++)
        {
            mRegions[i].Clicked = null;
        }
		StopAllCoroutines();
	}

    public void Submit() {
        for (int i = 0; i < mRegions.Count; i++)
        {
            mRegions[i].Submit(EventSystem.current.currentSelectedGameObject);
        }
    }

    void OnRegionSelected(string regionCode) {
        Debug.Log("#### OnRegionSelected() :: regionCode: " + regionCode);
        for (int i = 0; i < mRegions.Count; i++)
        {
            mRegions[i].SetAsCurrentRegion(regionCode);
        }
    }

    void SelectCurrent()
    {
        // The range check matters because Init replaces the list without resetting this index.
        if(currentIndex > -1 && currentIndex <= mRegions.Count - 1) {
            EventSystem.current.SetSelectedGameObject(mRegions[currentIndex].gameObject);
        }
    }

    internal void SelectUp()
    {
        if(currentIndex > 0) {
            currentIndex -= 1;
            SelectCurrent();
        }
    }

    internal void SelectDown()
    {
        if (currentIndex < mRegions.Count - 1) {
            currentIndex += 1;
            SelectCurrent();
        }
    }

    internal void SelectFirst()
    {
        currentIndex = 0;
        SelectCurrent();
    }
}
