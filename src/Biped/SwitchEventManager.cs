/*
 * Collects SwitchEvents registered through SetEventState. On each Update it drops null entries and
 * clears the on-state of events in positive pulse mode, so such a pulse reads as on only until the
 * next Update. DisposeData empties the list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Biped
{
    public class SwitchEventManager : SimpleSingleton<SwitchEventManager>
    {
        List<SwitchEvent> listSwEvt = new List<SwitchEvent>();

        public void AddSwitchEvent(SwitchEvent evt)
        {
            // An event registers on every state change, so the Contains check keeps a single entry
            // per event.
            if (!listSwEvt.Contains(evt))
                listSwEvt.Add(evt);
        }

        public void Update()
        {
            // Iterating backward lets RemoveAt run without skipping the entry that shifts into the
            // removed slot.
            for (int i = listSwEvt.Count - 1; i >= 0; i --) //remove null SwitchEvent obj
            {
                if (listSwEvt[i] == null)
                    listSwEvt.RemoveAt(i);
            }

            for (int i = 0; i < listSwEvt.Count; i++)        //positive pulse flag reset after one frame
            {
                if (listSwEvt[i] != null && listSwEvt[i].GetEventMode() == true && listSwEvt[i].GetEventState() == true)
                    listSwEvt[i].ResetEventState();
            }
        }

        public void DisposeData()
        {
            listSwEvt.Clear();
        }
    }
}
