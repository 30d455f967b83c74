using System.Collections; using System.Collections.Generic;using System.Text;
using UnityEngine;
/// <summary>
/// attach to a trigger gameObj make it can be detect by target Obj
/// </summary>
public class DetectObj : MonoBehaviour
{
    /// <summary>
    /// Forwards this object's trigger enter and exit to whoever set the handlers; a handler left
    /// null is skipped.
    /// </summary>
    public delegate void HandleTriggerEvt(Collider o);
    public HandleTriggerEvt handleTriggerEnter;

    public HandleTriggerEvt handleTriggerLeave;
    
    void Start ()
    {
    }

	void OnTriggerEnter(Collider other)
	{
		if (handleTriggerEnter != null)
			handleTriggerEnter(other);
	}
	void OnTriggerExit(Collider other)
	{
		if (handleTriggerLeave != null)
			handleTriggerLeave(other);
	}

    void Update ()
    {
    }

}
