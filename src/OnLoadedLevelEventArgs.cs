/*
 * Event arguments that carry the level-editor save data of a loaded level.
 */
using System;
using LevelEditor.Core;

public class OnLoadedLevelEventArgs : EventArgs
{
    public LE_SaveLoadData level;

    public OnLoadedLevelEventArgs(LE_SaveLoadData level)
    {
        this.level = level;
    }
}
