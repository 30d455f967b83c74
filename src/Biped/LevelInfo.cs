/*
 * Serializable level records: a level id that defaults to -1 with a lock flag set by default, and
 * the current Level paired with its name.
 */
namespace Biped
{
    [System.Serializable]
    public class LevelInfo
	{
		public int levelId = -1;
		public bool bLevelLock = true;
	}

	[System.Serializable]
	public class GameLevelData
	{
		public Biped.Level curLevel;
		public string strLevelName;
	}
}
