using System.IO;
using Biped;
using UnityEngine;

/// <summary>
/// Save back-end of ArchiveManager: keeps the whole UserSaveData as JSON in one file under
/// persistentDataPath. Platform back-ends override Init, Load and Save.
/// </summary>
public class BipedSaveLoad
{
    public const string SaveFileName = "Biped.sav";

    /// <summary>
    /// True while a save or load is under way; ArchiveManager skips saves meanwhile. This
    /// back-end reads and writes at once, so it is never busy.
    /// </summary>
    public virtual bool IsBusy
    {
        get { return false; }
    }

    protected string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, SaveFileName); }
    }

    public virtual void Init()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void Close()
    {
    }

    public string Serialize(UserSaveData data)
    {
        return JsonUtility.ToJson(data);
    }

    public UserSaveData DeSerialize(string str)
    {
        return JsonUtility.FromJson<UserSaveData>(str);
    }

    public virtual void Save(UserSaveData data, SaveLoadDelegate callback)
    {
        File.WriteAllText(FilePath, Serialize(data));
        if (callback != null)
            callback(true, data);
    }

    /// <summary>
    /// Replaces ArchiveManager.data with the saved record and reports true; with no save file it
    /// reports false and leaves the current data.
    /// </summary>
    public virtual void Load(SaveLoadDelegate callback)
    {
        if (File.Exists(FilePath))
        {
            ArchiveManager.data = DeSerialize(File.ReadAllText(FilePath));
            if (callback != null)
                callback(true, ArchiveManager.data);
        }
        else
        {
            if (callback != null)
                callback(false, ArchiveManager.data);
        }
    }
}
