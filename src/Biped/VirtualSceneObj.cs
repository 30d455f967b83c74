/*
 * Finds GameObjects by slash-separated path inside loaded scenes, which are grouped into art,
 * level and audio units. A single shared manager, created on first use, sorts each loaded scene
 * into a unit by the text after the last underscore in its name. It also caches every path it
 * resolves, per unit. The base component re-runs that scan from Start, so scenes loaded since then
 * are picked up. The switch hooks are empty in the base, and the subclasses only call through to
 * it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Keys for the manager's unit table; scenes whose names end in _Art, _Level and _Audio fill these
/// units.
/// </summary>
public enum VirtualSceneType
{
    Art_Scene_Unit,
    Level_Scene_Unit,
    Audio_Scene_Unit,

}

namespace Biped
{
public class VirtualSceneObject : VirtualSceneObjectBase
{

	protected override void Init()
	{
        base.Init();
	}
}

public class VirtualArtObject : VirtualSceneObjectBase
{

    protected override void Init()
    {
        base.Init();
    }

    public override void SwitchIsOff(string objName)
    {
        base.SwitchIsOff(objName);
    }


    public override void SwitchIsOn(string objName)
    {
        base.SwitchIsOn(objName);
    }

    public override void SwitchValueChanged(string objName)
    {
        base.SwitchValueChanged(objName);
    }

    // Update is called once per frame
    void Update()
    {

    }
}

public class VirtualAudioObject : VirtualSceneObjectBase
{

    protected override void Init()
    {
        base.Init();
    }

    public override void SwitchIsOff(string objName)
    {
        base.SwitchIsOff(objName);
    }


    public override void SwitchIsOn(string objName)
    {
        base.SwitchIsOn(objName);
    }

    public override void SwitchValueChanged(string objName)
    {
        base.SwitchValueChanged(objName);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
public class VirtualSceneObjectBase : MonoBehaviour
{
    protected Scene ArtScene;
    protected Scene LevelScene;
    protected Scene AudioScene;

    Dictionary<string, GameObject> listObj = new Dictionary<string, GameObject>();

    // Use this for initialization
    void Start()
    {
        Init();
    }

    /// <summary>
    /// Re-scans the loaded scenes, which also empties every cached path lookup made so far.
    /// </summary>
    protected virtual void Init()
    {
        VirtualSceneObjManager.GetManager().Init();
    }

    public virtual void SwitchIsOn(string objName)
    {

    }

    public virtual void SwitchIsOff(string objName)
    {

    }

    public virtual void SwitchValueChanged(string objName)
    {

    }

    void Update()
    {
        VirtualSceneObjManager.GetManager().Update();
    }
}
/// <summary>
/// A plain class, not a component, kept in a static field so that one instance serves every
/// VirtualSceneObjectBase.
/// </summary>
public class VirtualSceneObjManager
{

	Dictionary<VirtualSceneType, VirtualSceneInfo> listScene = new Dictionary<VirtualSceneType, VirtualSceneInfo>();

    /// <summary>
    /// One unit: the scene assigned to it, which stays default and invalid if no loaded scene
    /// matched, plus a cache from path string to found object.
    /// </summary>
    private class VirtualSceneInfo
    {
        public Scene stScene;
        public VirtualSceneType scenType;

        public Dictionary<string, GameObject> listObj = new Dictionary<string, GameObject>();
    }

    static VirtualSceneObjManager mgr;
    /// <summary>
    /// Creates the manager and scans on the first call; later calls return the same instance
    /// without scanning again.
    /// </summary>
    public static VirtualSceneObjManager GetManager()
    {
        if (mgr == null)
        {
            mgr = new VirtualSceneObjManager();
            mgr.Init();
        }

        return mgr;
    }
    public virtual void Init()
    {
		// Rebuilds all three units from scratch, dropping both cached objects and scene
		// assignments before the scan below.
		listScene.Clear();

        VirtualSceneInfo viArt = new VirtualSceneInfo();
        viArt.scenType = VirtualSceneType.Art_Scene_Unit;
        listScene.Add(VirtualSceneType.Art_Scene_Unit, viArt);

        VirtualSceneInfo viAudio = new VirtualSceneInfo();
        viAudio.scenType = VirtualSceneType.Audio_Scene_Unit;
        listScene.Add(VirtualSceneType.Audio_Scene_Unit, viAudio);

        VirtualSceneInfo viLevel = new VirtualSceneInfo();
        viLevel.scenType = VirtualSceneType.Level_Scene_Unit;
        listScene.Add(VirtualSceneType.Level_Scene_Unit, viLevel);

        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            Scene sc = SceneManager.GetSceneAt(i);

            string name = sc.name;
            // For example, Forest_Art gives pos 6 and suffix Art. A name with no underscore, or
            // with one only at index 0, keeps an empty suffix and joins no unit.
            int pos = name.LastIndexOf('_');
            string suffix = "";
            if (pos > 0)
            {
                suffix = name.Substring(pos + 1, name.Length - pos - 1);
            }

            // Matching is exact and case-sensitive. If several loaded scenes share a suffix, the
            // one at the highest scene index wins.
            if(suffix.Equals("Level"))
            {
                listScene[VirtualSceneType.Level_Scene_Unit].stScene = sc;

            }
            else if(suffix.Equals("Art"))
            {
                listScene[VirtualSceneType.Art_Scene_Unit].stScene = sc;

            }
            else if (suffix.Equals("Audio"))
            {
                listScene[VirtualSceneType.Audio_Scene_Unit].stScene = sc;
            }
        }
    }

    public GameObject GetArtObjectByName(string objname)
    {
        return GetObjectByName(VirtualSceneType.Art_Scene_Unit, objname);
    }

    public GameObject GetAudioObjectByName(string objname)
    {
        return GetObjectByName(VirtualSceneType.Audio_Scene_Unit, objname);
    }

    public GameObject GetLevelObjectByName(string objname)
    {
        return GetObjectByName(VirtualSceneType.Level_Scene_Unit, objname);
    }

    GameObject GetObjectByName(VirtualSceneType unit,string objname)
    {
        // A cached entry is used only while its object is alive. A destroyed object compares equal
        // to null under Unity's equality, so the lookup falls through and searches again.
        if (listScene[unit].listObj.ContainsKey(objname) && listScene[unit].listObj[objname] != null)
        {
            return listScene[unit].listObj[objname];
        }

        // The scene is invalid when no scene matched this unit in the last scan, and the method
        // then returns null.
        if (listScene[unit].stScene.IsValid())
        {
            GameObject[] allObj = listScene[unit].stScene.GetRootGameObjects();
            bool fnd = false;
            GameObject objtmp = null;

            // For example, Env/Water/Plane matches a root named Env, then its child Water, then
            // Water's child Plane. Each step takes the first object with that exact name.
            string[] objs = objname.Split(new char[] { '/' });

            List<GameObject> objList = new List<GameObject>();
            for (int i = 0; i < allObj.Length; i++)
            {
                objList.Add(allObj[i]);
            }


            for (int j = 0; j < objs.Length; j++)
            {
                fnd = false;
                for (int i = 0; i < objList.Count; i++)
                {
                    if (objList[i].name.Equals(objs[j]))
                    {
                        objtmp = objList[i];
                        fnd = true;
                        break;
                    }
                }

                if(!fnd)
                {
                    // On a miss the partial match is discarded and null is returned uncached.
                    objtmp = null;
                    break;
                }

                // The matched object's direct children become the candidates for the next path
                // segment.
                objList.Clear();
                for (int i = 0; i < objtmp.transform.childCount; i++)
                {
                    objList.Add(objtmp.transform.GetChild(i).gameObject);
                }
            }

            // Only complete matches are cached, keyed by the full path string.
            if (fnd && objtmp != null)
            {
                listScene[unit].listObj[objname] = objtmp;
            }

            return objtmp;
        }

        return null;
    }


    /// <summary>
    /// Acts on the shared static instance and, like Init, empties every cache.
    /// </summary>
    public virtual void Refresh()
    {
        if (mgr != null)
        {
            mgr.Init();
        }
    }

    public virtual void Update()
    {

    }
}
}
