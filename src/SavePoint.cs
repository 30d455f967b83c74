/*
 * Colours a save point's leaf meshes with colLit or gray, either per leaf from a count or all at
 * once.
 */
using UnityEngine;

public class SavePoint : MonoBehaviour {
    [SerializeField]
    private Color colLit;
    [SerializeField]
    private GameObject[] arrLeaves;
    [SerializeField]
    private bool NeedSave;

    private int SavedTick;

    /// <summary>
    /// Lights the first nListPlayer leaves and leaves the rest unchanged; once nListPlayer reaches
    /// nMax every leaf is lit. Reading .material gives each renderer its own material instance.
    /// </summary>
    public void UpdateSavePointView( int nListPlayer, int nMax )
    {
        int nSavesetCount = arrLeaves.Length;

        for (int i = 0; i < nSavesetCount; ++i)
        {
            if (i < nListPlayer )
            {
                arrLeaves[i].GetComponent<MeshRenderer>().material.color = colLit;
            }
        }

        if( nListPlayer >= nMax )
        {
            for( int i = 0; i < nSavesetCount; ++i )
            {
                arrLeaves[i].GetComponent<MeshRenderer>().material.color = colLit;
            }
        }
    }

    public void ActiveSavePoint( bool bActive )
    {
        int nSaveCount = arrLeaves.Length;
        if( bActive )
        {
            for (int i = 0; i < nSaveCount; ++i)
            {
                arrLeaves[i].GetComponent<MeshRenderer>().material.color = colLit;
            }
        }
        else
        {
            for (int i = 0; i < nSaveCount; ++i)
            {
                arrLeaves[i].GetComponent<MeshRenderer>().material.color = Color.gray;
            }
        }
    }

    /// <summary>
    /// Does nothing when the count is zero or less or already at numLit; otherwise lights the first
    /// nPlayerList leaves and grays the rest. E.g. 3 leaves, count 1, numLit 3: leaf 0 lit, leaves
    /// 1 and 2 gray.
    /// </summary>
    public void UpdateSavePoint(int nPlayerList, int numLit)
    {
        if (nPlayerList <= 0)
            return;
        if (nPlayerList >= numLit)
            return;

        int nLen = arrLeaves.Length;
        for (int i = 0; i < nLen; ++i)
        {
            if (i < nPlayerList)
            {
                arrLeaves[i].GetComponent<MeshRenderer>().material.color = colLit;
            }
            else
            {
                arrLeaves[i].GetComponent<MeshRenderer>().material.color = Color.gray;
            }
        }
    }
}
