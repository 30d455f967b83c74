namespace Biped
{
    /// <summary>
    /// The level list play mode.
    /// </summary>
    public enum LevelListPlayMode
    {
        /// <summary>
        /// Declared order fixes the numbers in the trailing comments; keep them in step if members
        /// move.
        /// </summary>
        Level_None_Mode,    // 0: set to none play mode
        Level_Solo_Mode,    // 1: set to solo play mode
        Level_Coop_Mode,    // 2: set to coop play mode
    }
}
