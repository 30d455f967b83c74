/*
 * On Start, loads level metadata from a fixed file path and logs whether it contains a CoopMode
 * entry.
 */
using UnityEngine;

public class TestLoadMetadata : MonoBehaviour
{
    void Start()
    {
        string path = @"C:\Program Files (x86)\Steam\steamapps\workshop\content\1247080\2519893504\DemoLevelV1.txt";
        EditorLevelLoader levelLoader = new EditorLevelLoader();

        LevelEditor.Core.LE_SaveLoad.LevelMetaData levelData = levelLoader.LoadMetaData(path);

        if (levelData.MetaData.ContainsKey("CoopMode"))
        {
            Debug.Log("Está");
        }
        else
        {
            Debug.Log("No está");
        }
    }
}
