/*
 * Each tick, combines the on-states of listed switches and the states of listed SwitchEvents with
 * AND or OR. It feeds 1 or 0 to ValueChanged, so the group fires its own events only when the
 * combined result changes.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Biped
{
    [AddComponentMenu("Switch/SwitchGroup")]
    public class SwitchGroup : Switch
    {
        // hot load not support prop
        public override EntityComponentType ComponentType => EntityComponentType.ECT_GroupSwitch;
        public List<Switch> switchList;

        [SwitchEventList]
        public List<SwitchEvtListItemData> swEvtList;

        public enum LogicOp
        {
            LO_AND = 0,    //与
            LO_OR,         //或
        };

        public LogicOp logicOp = LogicOp.LO_AND;


        public override void Tick(int tickID)
        {
            bool isOn = false;

            // If any listed switch reference is gone, because destroyed Unity objects test false,
            // the whole tick is skipped and the group keeps its previous value.
            for (int i = 0; i < switchList.Count; i ++)
            {
                if (!switchList[i])  ///  reference could be deleted
                    return;
            }

            switch (logicOp)  //switch component AND operat
            {
                case LogicOp.LO_AND:
                {                    
                    // AND starts true and OR starts false, so empty lists give on and off
                    // respectively. For example, with two switches on and one off, AND yields 0
                    // and OR yields 1.
                    isOn = true;
                    for (int i = 0; i < switchList.Count; i++)      
                        isOn = isOn & switchList[i].IsOn;

                    for (int i = 0; i < swEvtList.Count; i++)      //switch event AND operat
                    {
                        // Entries lacking either the event or its container switch are ignored and
                        // do not change the result.
                        if (swEvtList[i].swEvt != null && swEvtList[i].cpContainer != null)
                            isOn = isOn & swEvtList[i].swEvt.GetEventState();
                    }
                    break;
                }

                case LogicOp.LO_OR:
                {                    
                    isOn = false;
                    for (int i = 0; i < switchList.Count; i++)       //switch component OR operat
                        isOn = isOn | switchList[i].IsOn;

                    for (int i = 0; i < swEvtList.Count; i++)      //switch event OR operat
                    {
                        if (swEvtList[i].swEvt != null && swEvtList[i].cpContainer != null)
                            isOn = isOn | swEvtList[i].swEvt.GetEventState();
                    }
                    break;
                }
            }

            // Sends 1 or 0 every tick; ValueChanged fires events only when this differs from the
            // last value.
            ValueChanged(isOn == true ? 1 : 0);  
        }
    }
}
