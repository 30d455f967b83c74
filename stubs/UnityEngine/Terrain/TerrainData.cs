// Stands in for Unity's terrain module: terrain data holds its size.
namespace UnityEngine
{
    public sealed class TerrainData : Object
    {
        public Vector3 size { get; set; }
        public int heightmapResolution { get; set; } = 33;
    }
}
