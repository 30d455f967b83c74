/*
 * On wake, reparents this object under the object tagged SectionOne, if one exists.
 */
using UnityEngine;

public class AutoRegisterEntity : MonoBehaviour {
    void Awake()
    {
        GameObject parent = GameObject.FindGameObjectWithTag("SectionOne");
        if(parent != null)
        transform.SetParent(parent.transform);
    }
}
