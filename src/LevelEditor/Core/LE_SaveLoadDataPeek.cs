/*
 * Holds a version byte, terrain data and an object count, each assigned once in the constructor
 * and exposed through read-only getters.
 */
namespace LevelEditor.Core
{
    public class LE_SaveLoadDataPeek
    {
        private readonly byte m_version;
        private readonly UnityEngine.TerrainData m_terrainData;
        private readonly int m_levelObjectsCount;

        public byte Version => m_version;
        public UnityEngine.TerrainData TerrainDataPreview => m_terrainData;
        public int LevelObjectsCount => m_levelObjectsCount;

        public LE_SaveLoadDataPeek(byte p_version, UnityEngine.TerrainData p_terrainData, int p_levelObjectsCount)
        {
            m_version = p_version;
            // Only the reference is stored, so the terrain data object is shared with the caller
            // rather than copied.
            m_terrainData = p_terrainData;
            m_levelObjectsCount = p_levelObjectsCount;
        }
    }
}
