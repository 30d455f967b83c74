/*
 * Prepare builds a hidden pool object and instantiates an inactive default suit, suit id 0, for
 * gender values 1 and 2, caching each by gender. It also instantiates an inactive preview avatar
 * and requests icons for cloth store items that name one. File paths join the avatar folder with
 * file A for Boy or file B otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
using Biped;

public class SuitManager : SimpleSingleton<SuitManager>
{
    public GameObject avatarPreview;
    public GameObject pool;
    string foldName = "Prefab/Avatar/";

    Dictionary<int, GameObject> cached = new Dictionary<int, GameObject>();

    public void Prepare()
    {
        pool = new GameObject("Suit Pool");

        // default suit
        GameObject defaultSuit = GameObject.Instantiate(Resources.Load<GameObject>(GetSuitFilePathByID(0, 1)));
        defaultSuit.transform.parent = pool.transform;
        defaultSuit.gameObject.SetActive(false);
        // Keys 1 and 2 are the gender values GetDefaultSuit looks up. Dictionary.Add rejects
        // existing keys, so a second Prepare throws.
        cached.Add(1, defaultSuit);

        defaultSuit = GameObject.Instantiate(Resources.Load<GameObject>(GetSuitFilePathByID(0, 2)));
        defaultSuit.transform.parent = pool.transform;
        defaultSuit.gameObject.SetActive(false);
        cached.Add(2, defaultSuit);
        
        //preview
        avatarPreview = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/Preview/AvatarPreview"));
        avatarPreview.transform.parent = pool.transform;
        avatarPreview.gameObject.SetActive(false);

        List<StoreDataTableItem> items = new List<StoreDataTableItem>();
        SimpleSingleton<StoreManager>.GetInstance().FetchStoreItemListByType((int)StoreItemEnums.StoreType.Cloth, ref items);
        for (int i = 0; i < items.Count; ++i)
        {
            if (items[i].strIcon != "")
            {
                IconLoader.GetIcon("Icon/Store/" + items[i].strIcon, "Store");
            }
        }
    }

    public int GetEquipedSuitID(int gender)
    {
        return -1;
    }

    public GameObject GetDefaultSuit(int gender)
    {
        GameObject suit = null;
        // An unknown gender leaves suit null.
        cached.TryGetValue(gender, out suit);
        return suit;
    }

    public SuitDataTableItem GetSuitInfoByID(int id)
    {
        SuitDataTableReader suitTable = ExcelDataManager.GetInstance().GetSuitDataTableReader();
        return (suitTable.GetSheetRecord(id));
    }

    public string GetSuitFilePathByID(int suitID, int gender)
    {
        SuitDataTableItem item = SimpleSingleton<SuitManager>.GetInstance().GetSuitInfoByID(suitID);
        // Any gender other than Boy uses file B.
        if (gender == (int)StoreItemEnums.GenderType.Boy)
        {
            return foldName + item.strFileAName;
        }
        else       // GenderType.Girl
        {
            return foldName + item.strFileBName;
        }
    }
}
