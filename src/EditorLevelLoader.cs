/*
 * Reads a saved level file from a path, splits it on '#' into base64 sections, and decodes the
 * level-save and metadata sections into a two-element byte array handed to a callback.
 * LoadMetaData and LoadLevel pass a callback that deserializes their section into a local, which
 * works because the callback runs before LoadByFullPath returns. A read or decode failure is
 * logged and reaches the callback as null, so both then return null.
 */
using UnityEngine;




using LevelEditor.Core;
using System;
using MyUtility;

public class EditorLevelLoader
{
    //metaData
    public LE_SaveLoad.LevelMetaData LoadMetaData(string levelName)
    {
        LE_SaveLoad.LevelMetaData metadata = null;
        LoadByFullPath(levelName, (byte[][] data) =>
        {
            if (data == null) return;
            metadata = LE_SaveLoad.LoadLevelMetaFromByteArray(data[(int)LE_SaveLoad.ContainerItemID.LEVEL_META], false);
        });
        return metadata;
    }
    //editor
    public LE_SaveLoadData LoadLevel(string levelName)
    {

        LE_SaveLoadData level = null;
        LoadByFullPath(levelName, (byte[][] data) =>
        {
            if (data == null) return;
            // Loads with no textures or asset boundary points, then turns off editing on the
            // result.
            level = LE_SaveLoad.LoadLevelDataFromByteArray(data[(int)LE_SaveLoad.ContainerItemID.LEVEL_SAVE], foundTextures: new Texture2D[0], assetsBoundaries_MinWorldPoints: new Vector2[0], assetsBoundaries_MaxWorldPoints: new Vector2[0]);
            LE_SaveLoad.DisableLevelEditing(level);
        });
        return level;
    }
    public static void LoadByFullPath(string fullPathFile, System.Action<byte[][]> p_onLoaded)
    {
        LoadByFilePath(fullPathFile, p_onLoaded);
    }
    public static void LoadByFilePath(string p_filePath, System.Action<byte[][]> p_onLoaded)
    {
        WWW www = new WWW(UtilityPlatformIO.FixFilePath(p_filePath));
        // Polls isDone in a tight loop, blocking the calling thread until the read finishes.
        do
        { } while (!www.isDone);
        string savedLevelStr;
        if (string.IsNullOrEmpty(www.error))
        { savedLevelStr = www.text; }
        else
        {
            Debug.LogError("ExampleGame_LoadSave: LoadRoutine: could load file '" + www.url + "'! Error:\n" + www.error);
            savedLevelStr = null;
        }
        LoadFromStr(savedLevelStr, p_onLoaded);
    }
    public static void LoadFromStr(string p_savedLevelStr, System.Action<byte[][]> p_onLoaded)
    {
        if (!string.IsNullOrEmpty(p_savedLevelStr))
        {
            string[] allFileItems = p_savedLevelStr.Split('#');
            byte[][] rawData;
            try
            {
                // The save section goes in first and the meta section second; callers read them
                // back by ContainerItemID index.
                rawData = new byte[][]
                {
                    Convert.FromBase64String(allFileItems[(int)LE_SaveLoad.ContainerItemID.LEVEL_SAVE]),
                    Convert.FromBase64String(allFileItems[(int)LE_SaveLoad.ContainerItemID.LEVEL_META])
                };
            }
            catch (Exception exc)
            {
                Debug.LogError("ExampleGame_LoadSave: LoadRoutine: unknown format! Error: " + exc.Message);
                rawData = null;
            }
            p_onLoaded((rawData));
        }
        else
        { p_onLoaded((null)); }
    }
}
