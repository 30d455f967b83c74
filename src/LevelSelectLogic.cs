/*
 * Keeps a single lazily created instance that holds two level numbers set by SetLevel.
 * GetInvalidateLevelNo logs both numbers and returns only the first.
 */
using UnityEngine;

public class LevelSelectLogic
{
    private static LevelSelectLogic ins;
    private int nLevelNo;
    private int nProLevelNo;

    public static LevelSelectLogic GetInstance()
    {
        if(ins == null)
        {
            ins = new LevelSelectLogic();
        }
        return ins;
    }

    public void SetLevel(int levelNo, int proLevelNo)
    {
        this.nLevelNo = levelNo;
        this.nProLevelNo = proLevelNo;
    }

    public int GetInvalidateLevelNo()
    {   
        Debug.Log(string.Format("nLevelNo = {0}, nProLevelNo = {1}", this.nLevelNo, this.nProLevelNo));
        return this.nLevelNo;
    }
}
