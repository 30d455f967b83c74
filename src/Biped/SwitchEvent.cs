using System;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;
using UnityEngine.Events;



namespace Biped
{
    [Serializable]
    public class SwitchEventInfo
    {
        public VirtualSceneType cmdVirtualUnit;  //scene object type
        public string strReceiver = "";          //receiver object name
        public GameObject objReceiver;           //receiver object
        public int nReceiverIndex = 0;           /// receiver index
        public string strFunction = "";          //function name to be called
        public int nFunctorIndex = 0;            /// index of the event to be called
        public int typeParam = 0;                //input param type                
        public string strComponent = "";          //component type in which contains function
        public int intParam = 0;                 //int input param
        public float floatParam = 0.0f;          //float input param
        public bool boolParam = false;           //bool input param
        public string stringParam = "";          //string input param
       
        public string strTips = "";				//date-tips
		public string strCmd = "";				//cmd
    }

    [Serializable]
    public class SwitchEvent : UnityEvent<int>
    {
        public List<SwitchEventInfo> listReceiver = new List<SwitchEventInfo>();

        /// <summary>
        /// isOn is the current level; isInplus selects pulse mode, reset by SwitchEventManager.
        /// </summary>
        bool isOn, isInplus;  // isInplus = false: quiet negative pulse;  isInplus = true: quiet positive pulse

        /// <summary>
        /// Positive pulse mode fires on any change of state; negative mode fires whenever the
        /// previous state was on. Either way the event registers itself with the manager.
        /// </summary>
        public virtual void SetEventState(bool bOn, bool bInplus = false)
        {
            if (bInplus == true) // + pulse
            {
                if (!isOn.Equals(bOn))
                    base.Invoke(0);
            }
            else // - pulse
            {              
                if (isOn == true)
                    base.Invoke(0);
            }

            isOn = bOn;
            isInplus = bInplus;

            SimpleSingleton<SwitchEventManager>.GetInstance().AddSwitchEvent(this);
        }

        public void ResetEventState()
        {
            isOn = false; ;
        }

        public virtual bool GetEventMode()
        {
            return isInplus;
        }

        public virtual bool GetEventState()
        {
            return isOn;
        }

        public MethodInfo FindMethod(string name, object targetObj)
        {
            return FindMethod_Impl(name, targetObj);
        }
    }

    [System.Serializable]
    public class SwitchVector2Event : UnityEvent<Vector2>
    {
    }
}
