/*
 * Holds a list of checkpoints, each naming objects whose direct children are switched on or off
 * together. SetCheckPoint looks up a checkpoint by index and stores the two flags on it. It then
 * applies the first flag to the children of activeObj and the second to the children of
 * unActiveObj, in that order, so a child listed under both ends with the second flag.
 */
using UnityEngine;
using System.Collections.Generic;
using Cinemachine;

public class ObjActiveAssets : MonoBehaviour
{
    [System.Serializable]
    public class CheckPoint
    {
        public List<GameObject> activeObj;
        public List<GameObject> unActiveObj;
        public bool activeEnabel = true;
        public bool unActiveEnable = false;

        /// <summary>
        /// Only direct children change, not the listed objects themselves; children whose name
        /// contains npc in any letter case, or whose tag contains ViewIgnore, are left alone.
        /// </summary>
        public void SetActiveList()
        {
            foreach (var item in activeObj)
            {
                for (int i = 0; i < item.transform.childCount; i++)
                {
                    Transform child = item.transform.GetChild(i);
                    if (!child.name.ToLower().Contains("npc")
                        && !child.tag.Contains("ViewIgnore"))
                    {
                        child.gameObject.SetActive(activeEnabel);
                        if (child.name.ToLower().Contains("camera"))
                        {
                            CinemachineVirtualCamera[] cinemachine = child.GetComponentsInChildren<CinemachineVirtualCamera>();
                            for (int c = 0; c < cinemachine.Length; c++)
                            {
                            }
                        }
                    }
                }
            }
        }
        public void SetUnActiveList()
        {
            foreach (var item in unActiveObj)
            {
                for (int i = 0; i < item.transform.childCount; i++)
                {
                    Transform child = item.transform.GetChild(i);
                    if (!child.name.ToLower().Contains("npc")
                        && !child.tag.Contains("ViewIgnore"))
                    {
                        child.gameObject.SetActive(unActiveEnable);
                        if (child.name.ToLower().Contains("camera"))
                        {
                            CinemachineVirtualCamera[] cinemachine = child.GetComponentsInChildren<CinemachineVirtualCamera>();
                            for (int c = 0; c < cinemachine.Length; c++)
                            {
                            }
                        }
                    }
                }
            }
        }
    }
    [SerializeField]
    public List<CheckPoint> list_checkPoint;

    /// <summary>
    /// An index at or past the end, or a null list, yields a new CheckPoint whose lists are null,
    /// and SetCheckPoint then skips it.
    /// </summary>
    public CheckPoint GetObjAssets(int index)
    {
        CheckPoint check = new CheckPoint();
        if (list_checkPoint != null && list_checkPoint.Count > index)
        {
            check = list_checkPoint[index];
        }
        return check;
    }
    /// <summary>
    /// The flags are written into the stored CheckPoint before they are applied, so they remain on
    /// that entry for later calls.
    /// </summary>
    public void SetCheckPoint(int index, bool active, bool unactive)
    {
        CheckPoint check = GetObjAssets(index);
        if (check != null && check.activeObj != null && check.unActiveObj != null)
        {
            check.activeEnabel = active;
            check.SetActiveList();
            check.unActiveEnable = unactive;
            check.SetUnActiveList();
        }
    }
}
