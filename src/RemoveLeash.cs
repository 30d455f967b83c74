/*
 * Detaches leashes from their anchor creature when a collider whose root object's name contains
 * creature enters this trigger.
 */
using System.Collections.Generic;
using Biped;
using UnityEngine;

public class RemoveLeash : MonoBehaviour
{
    public List<SimpleSingleLeash> list_rope;

    public void DoFunc()
    {
        System.Collections.Generic.List<SimpleSingleLeash>.Enumerator leashEnumerator = list_rope.GetEnumerator();
        // Stops at the first leash whose anchorCreature is already null, which leaves every later
        // leash in the list unchanged.
        while (leashEnumerator.MoveNext() && leashEnumerator.Current.anchorCreature != null)
        {
            var leash = leashEnumerator.Current;
            leash.initializeTag = false;
            leash.anchorCreature = null;
        }
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.transform.root.name.ToLower().Contains("creature"))
        {
            DoFunc();
        }
    }
}
