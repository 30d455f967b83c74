/*
 * Saves and loads the user save data as one serialized string under the PlayerPrefs key "Biped",
 * and reports each outcome through the optional callback.
 */
using System.Text;
using Biped;
using UnityEngine;

public class PlayerPrefsSaveLoad : BipedSaveLoad
{

    public override void Init()
    {
    }

    public override void Save(UserSaveData data, SaveLoadDelegate callback)
    {
        string str = Serialize(data);
        PlayerPrefs.SetString("Biped", str);
        PlayerPrefs.Save();
        if (callback != null)
            callback(true, data);
    }

    public override void Load(SaveLoadDelegate callback)
    {
        string data = PlayerPrefs.GetString("Biped", "");
        if (!string.IsNullOrEmpty(data))
        {
            ArchiveManager.data = DeSerialize(data);
            if (callback != null)
                callback(true, ArchiveManager.data);
        }
        else
        {
            // With nothing stored, the callback gets false along with whatever ArchiveManager.data
            // already holds, which this branch leaves unchanged.
            if (callback != null)
                callback(false, ArchiveManager.data);
        }
    }
}
