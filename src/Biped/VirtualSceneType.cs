/*
 * Declares serialisable scene-unit kinds whose values are spaced 10000 apart, at 0, 10000 and
 * 20000.
 */
using System;

namespace Biped
{
    [Serializable]
    public enum VirtualSceneType
    {
        Level_Scene_Unit = 0,
        Audio_Scene_Unit = 10000,
        Art_Scene_Unit = 20000
    }
}
