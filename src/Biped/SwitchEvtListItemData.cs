/*
 * Serializable entry pairing a switch with one of its SwitchEvents and an index that defaults to
 * -1.
 */
using System;

using UnityEngine;

namespace Biped
{
    [Serializable]
    public class SwitchEvtListItemData
    {
        public Switch cpContainer;
        public SwitchEvent swEvt;
        public int swEvtIndex = -1;     
    }
}
