// Stand-in for the runtime level editor library (renamed LevelEditor.* in the game), namespace
// LevelEditor.Core: LE_SaveLoad, LE_SaveLoadData and LevelEditorObject. The library's level file format is not
// rebuilt: a level read from bytes has no objects and its metadata has no entries.
using System.Collections.Generic;
using UnityEngine;

namespace LevelEditor.Core
{
    public class LevelEditorObject : MonoBehaviour
    {
    }

    public class LE_SaveLoadData
    {
        public class ObjectData
        {
            public LevelEditorObject Instance;
        }

        public ObjectData[] LevelObjects = new ObjectData[0];
    }

    public static class LE_SaveLoad
    {
        public enum ContainerItemID
        {
            LEVEL_SAVE,
            LEVEL_META
        }

        public class LevelMetaData
        {
            public Dictionary<string, string> MetaData = new Dictionary<string, string>();
        }

        public static LevelMetaData LoadLevelMetaFromByteArray(byte[] p_byteArray, bool p_isLoadIcon)
        {
            return new LevelMetaData();
        }

        public static LE_SaveLoadData LoadLevelDataFromByteArray(byte[] p_byteArray, Texture2D[] foundTextures, Vector2[] assetsBoundaries_MinWorldPoints, Vector2[] assetsBoundaries_MaxWorldPoints)
        {
            return new LE_SaveLoadData();
        }

        /// <summary>Nothing to do: the stand-in's objects have no editing state.</summary>
        public static void DisableLevelEditing(LE_SaveLoadData p_loadedLevel)
        {
        }
    }
}

namespace MyUtility
{
    public static class UtilityPlatformIO
    {
        // A file path as a URL for WWW: "file://" is put in front of a path that has no scheme.
        public static string FixFilePath(string p_filePath)
        {
            if (p_filePath.Contains("://"))
            {
                return p_filePath;
            }
            return "file://" + p_filePath;
        }
    }
}
