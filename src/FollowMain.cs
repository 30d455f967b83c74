/*
 * Moves this object every frame to the target's position plus the offset between the two, captured
 * at Start, or on the first Update with a target if that offset was zero.
 */
using UnityEngine;

public class FollowMain : MonoBehaviour
{
    public Transform trans_Obj;
    Vector3 dtVec = Vector3.zero;
    void Start()
    {
        if (trans_Obj)
        {
            dtVec = transform.position - trans_Obj.position;
        }
    }
    
    void Update()
    {
        if (trans_Obj)
        {
            if (dtVec == Vector3.zero)
            {
                dtVec = transform.position - trans_Obj.position;
            }
            transform.position = trans_Obj.position + dtVec;
        }
    }
}
