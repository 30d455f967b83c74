// Stands in for Unity's terrain module: the game only passes terrain data along.
namespace UnityEngine
{
    public sealed class TerrainData : Object { }
}
