/*
 * Reads a JSON list of materials and their texture slots from streaming assets when the singleton
 * is first used, then answers lookups from that list. A texture's slot index can be found by
 * strMatRefProjName plus strMatName, with either a slot position or a texture name. Per-entry
 * material and shader names are also available. LoadDDecalTextureArray loads a default array and
 * one Texture2DArray per listed material from Resources. It keys them by material name for
 * GetDDecalTextureArray. Misses return -1, an empty string or null.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;

/// <summary>
/// Serializable so JsonUtility can fill it; field names must match the JSON keys.
/// </summary>
[System.Serializable]
public class TextureDetailInfo
{
    public string strTexPath;
    public string strTexName;
    public int nWidth;
    public int nHeight;
}

[System.Serializable]
public class TextureReferencedInfo
{
    /// <summary>
    /// Slot index handed back by the lookups; -1 when the JSON omits it, which callers cannot tell
    /// apart from not found.
    /// </summary>
    public int nIndex = -1;
    public TextureDetailInfo info = new TextureDetailInfo();
}

[System.Serializable]
public class MatReferencedInfo
{
    public string strMatRefProjName;
    public string strMatName;
    public string strShdName;
    public List<TextureReferencedInfo> listTex = new List<TextureReferencedInfo>();
}

[System.Serializable]
public class MatRefInfoList
{
    public List<MatReferencedInfo> listMatData = new List<MatReferencedInfo>();
}

public class DynamicDecalTexArrayDic : InstanceDataDictionary<string, Texture2DArray>
{
    public DynamicDecalTexArrayDic(int size) : base(size)
    {
    }

    /// <summary>
    /// Strings compare by value with ==, so keys must match the material name exactly, slashes
    /// included.
    /// </summary>
    public override int FindInsData(string type)
    {
        int findIndex = -1;
        for (int i = 0; i < count; i++)
        {
            if (arrInstance[i] != null && arrInstance[i].key == type)
            {
                findIndex = i;
                break;
            }
        }

        return findIndex;
    }
}

public class DynamicDecalTexArray
{
    private static DynamicDecalTexArray instance;
    private MatRefInfoList matList = new MatRefInfoList();

    DynamicDecalTexArrayDic DicTexArray = new DynamicDecalTexArrayDic(64);
    DynamicDecalTexArrayDic AppendTexArray = new DynamicDecalTexArrayDic(64);
    Texture2DArray arrWhite;

    private const string strTextureArrayPath = "Assets/Resources/TextureArray/";
    private const string strTexArray = "/Texture2DArray/";
    private const string strDefaultWhite = "defaultWhite";
    private const string strMatRefInfoFileName = "MatRefInfoList.JSON";

    /// <summary>
    /// The first call reads the JSON synchronously, so it blocks until the file is loaded.
    /// </summary>
    public static DynamicDecalTexArray GetInstance()
    {
        if (instance == null)
        {
            instance = new DynamicDecalTexArray();
            instance.Initialize();
        }
        return instance;
    }

    void Initialize()
    {
        ReadJsonData(strMatRefInfoFileName,ref matList);
    }

    /// <summary>
    /// Takes the first entry matching both names that has more than texIndex slots. For texIndex 2,
    /// a matching entry with only 2 slots is skipped and the scan moves on to later matches.
    /// </summary>
    public int GetMatTexIndexFromProjection(string strProj,string MatName,int texIndex)
    {
        int nIndex = -1;
        if(matList != null && !string.IsNullOrEmpty(strProj) && !string.IsNullOrEmpty(MatName) && texIndex >= 0)
        {
            for (int i = 0; i < matList.listMatData.Count; i++)
            {
                if (matList.listMatData[i].strMatRefProjName == strProj && matList.listMatData[i].strMatName == MatName)
                {
                    if (texIndex < matList.listMatData[i].listTex.Count)
                    {
                        nIndex = matList.listMatData[i].listTex[texIndex].nIndex;
                        break;
                    }
                }
            }
        }
        return nIndex;
    }

    /// <summary>
    /// Returns at the first texture with this name in any matching entry, even if its nIndex is -1.
    /// </summary>
    public int GetMatTexIndexFromProjection(string strProj, string MatName, string TexName)
    {
        int nIndex = -1;
        if (matList != null && !string.IsNullOrEmpty(strProj) && !string.IsNullOrEmpty(MatName) && !string.IsNullOrEmpty(TexName))
        {
            for (int i = 0; i < matList.listMatData.Count; i++)
            {
                if (matList.listMatData[i].strMatRefProjName == strProj && matList.listMatData[i].strMatName == MatName)
                {
                    for(int j = 0; j < matList.listMatData[i].listTex.Count; j++)
                    {
                        if(matList.listMatData[i].listTex[j].info.strTexName == TexName)
                        {
                            return matList.listMatData[i].listTex[j].nIndex;
                        }
                    }
                }
            }
        }
        return nIndex;
    }
    public int GetShaderTexArrayLength()
    {
        int nLength = 0;
        if(matList != null)
        {
            nLength = matList.listMatData.Count;
        }
        return nLength;
    }

    /// <summary>
    /// Slashes become underscores, so a material named "A/B" gives "A_B", the same form used for
    /// the Resources name in LoadDDecalTextureArray. Indexes at or past the count give an empty
    /// string.
    /// </summary>
    public string GetShaderTexArrayName(int index)
    {
        string rt = "";
        if(matList != null && index< matList.listMatData.Count)
        {
            rt = matList.listMatData[index].strMatName;
            rt = rt.Replace('/', '_');
        }
        return rt;
    }

    public string GetShaderName(int index)
    {
        string rt = "";
        if (matList != null && index < matList.listMatData.Count)
        {
            rt = matList.listMatData[index].strShdName;
        }
        return rt;
    }

    /// <summary>
    /// Each array is loaded from "TextureArray/" plus the underscored name but stored under the
    /// original name with slashes. A missing resource is stored as null, which
    /// GetDDecalTextureArray then returns.
    /// </summary>
    public void LoadDDecalTextureArray()
    {
        LoadDefaultTextureArray();
        if (matList != null && matList.listMatData.Count > 0)
        {
            for (int i = 0; i < matList.listMatData.Count; i++)
            {
                string strMatName = matList.listMatData[i].strMatName;
                string newMatName = strMatName.Replace('/', '_');

                string strArrayName = Path.Combine("TextureArray/", newMatName);

                var arr = Resources.Load<Texture2DArray>(strArrayName);

                DicTexArray.AddInsData(strMatName, arr);
            }
        }
    }

    public void LoadDefaultTextureArray()
    {
        string strArrayName = Path.Combine("TextureArray/", strDefaultWhite);

        arrWhite = Resources.Load<Texture2DArray>(strArrayName);
    }

    public Texture2DArray GetDefaultTextureArray()
    {
        return arrWhite;
    }

    /// <summary>
    /// Expects the material name as it appears in the JSON, slashes included.
    /// </summary>
    public Texture2DArray GetDDecalTextureArray(string strMat)
    {
        Texture2DArray arr = null;
        if(DicTexArray != null)
        {
            int index = DicTexArray.FindInsData(strMat);
            if(index >=0)
            {
                arr = DicTexArray.GetValueDataByIndex(index);
            }
        }
        return arr;
    }

    /// <summary>
    /// Paths containing "://" cannot be read with File, so those go through UnityWebRequest, and
    /// the loop spins until the request completes.
    /// </summary>
    void ReadJsonData(string strMatPath,ref MatRefInfoList list)
    {
        string path = Application.streamingAssetsPath + strTexArray + strMatPath;

        string load_script = "";
        if (path.Contains("://"))
        {
            UnityWebRequest www = UnityWebRequest.Get(path);
            UnityWebRequestAsyncOperation async = www.SendWebRequest();
            while (!async.isDone)
            {
            }

            load_script = www.downloadHandler.text;
        }
        else
        {
            load_script = File.ReadAllText(path);
        }

        // Empty or missing text leaves list as it was, which on first use is the empty list from
        // the field initializer.
        if (load_script != null && !load_script.Equals(""))
        {
            list = JsonUtility.FromJson<MatRefInfoList>(load_script);
        }
    }

    public void ReleaseDDecalTextureArray()
    {
    }
}
