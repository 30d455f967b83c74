/*
 * Base class for switches. A switch holds an int value and counts as on when the value equals
 * refValue. ValueChanged is the entry point: when the new value differs from the last, it fires
 * the value-changed event, then the on or off event. Each event goes both to UnityEvent listeners
 * and to a reflection-driven receiver list. onSeq and offSeq count on and off transitions. Derived
 * classes override Tick to feed values or to raise their own events.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Biped
{
    [BipedIcon(BipedIconType.Biped_Label_Icon_Orange)]
    public abstract class Switch : EntityLogicComponent
    {
        [ReadOnly]
        public int value;
        /// <summary>
        /// Default 1, so a value of 1 means on unless a derived class overrides IsOn.
        /// </summary>
        public int refValue = 1;
        protected int lastValue;
        protected bool isEnabled = true;
        public SwitchEvent switchValueChanged;
        public SwitchEvent switchIsOn;
        public SwitchEvent switchIsOff;
        bool lastIsOn;
        public bool hasTriggered;
        [NonSerialized]
        public int onSeq;
        [NonSerialized]
        public int offSeq;

        public override void Tick(int tickID)
        {
        }

        public virtual bool IsOn => value == refValue;

        public void Enable(bool enabled)
        {
            isEnabled = enabled;
        }

        /// <summary>
        /// When disabled, the value is not stored and false is returned. Otherwise it returns true
        /// only when the value differs from lastValue. lastValue starts at 0, so a first call with
        /// 0 fires nothing.
        /// </summary>
        public virtual bool ValueChanged(int v)
        {
            if (!isEnabled)
            {
                return false;
            }
            value = v;
            if (value != lastValue)
            {
                switchValueChanged.Invoke(v);
                InvokeSwitchMethodList(switchValueChanged);
                lastValue = v;
                // The off event fires only when leaving on. With refValue 1, going from 0 to 2
                // fires only the value-changed event, while going from 1 to 2 also fires the off
                // event.
                if (IsOn)
                {
                    switchIsOn.Invoke(v);
                    InvokeSwitchMethodList(switchIsOn);
                    lastIsOn = true;
                    // hasTriggered is never cleared here, so it marks that the switch has been on
                    // at least once.
                    hasTriggered = true;
                    onSeq++;
                }
                else if (lastIsOn)
                {
                    switchIsOff.Invoke(v);
                    InvokeSwitchMethodList(switchIsOff);
                    lastIsOn = false;
                    offSeq++;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// For each receiver entry, it looks up a GameObject by name from the virtual scene
        /// manager, for art or audio units only. It finds the component named by the last
        /// dot-separated segment of strComponent. It then calls the public instance method
        /// strFunction with no argument or one argument, chosen by typeParam: 0 none, 1 string, 2
        /// int, 3 float, 4 bool. An entry that fails any step is skipped, and the loop moves on.
        /// </summary>
        protected void InvokeSwitchMethodList(SwitchEvent evt)
        {
            if (evt == null)
            {
                return;
            }
            for (int i = 0; i < evt.listReceiver.Count; i++)
            {
                SwitchEventInfo info = evt.listReceiver[i];
                GameObject receiver = null;
                string receiverName = info.strReceiver;
                string componentName = info.strComponent;
                string functionName = info.strFunction;
                // An empty component name or the default scene type leaves receiver null, so the
                // entry is skipped below.
                if (!componentName.Equals("") && info.cmdVirtualUnit != default(VirtualSceneType))
                {
                    if (info.cmdVirtualUnit == VirtualSceneType.Art_Scene_Unit)
                    {
                        receiver = VirtualSceneObjManager.GetManager().GetArtObjectByName(receiverName);
                    }
                    else if (info.cmdVirtualUnit == VirtualSceneType.Audio_Scene_Unit)
                    {
                        receiver = VirtualSceneObjManager.GetManager().GetAudioObjectByName(receiverName);
                    }
                }
                if (receiver == null)
                {
                    continue;
                }
                // A qualified name such as "UnityEngine.Light" is reduced to "Light" before the
                // lookup.
                string[] componentNames = componentName.Split('.');
                Component component = receiver.GetComponent(componentNames[componentNames.Length - 1]);
                if (component == null || string.IsNullOrEmpty(functionName))
                {
                    continue;
                }

                Type[] paramTypes;
                object[] args;
                switch (info.typeParam)
                {
                    case 0:
                        paramTypes = new Type[0];
                        args = new object[0];
                        break;
                    case 1:
                        paramTypes = new Type[] { typeof(string) };
                        args = new object[] { info.stringParam };
                        break;
                    case 2:
                        paramTypes = new Type[] { typeof(int) };
                        args = new object[] { info.intParam };
                        break;
                    case 3:
                        paramTypes = new Type[] { typeof(float) };
                        args = new object[] { info.floatParam };
                        break;
                    case 4:
                        paramTypes = new Type[] { typeof(bool) };
                        args = new object[] { info.boolParam };
                        break;
                    // Any other typeParam skips this entry.
                    default:
                        continue;
                }
                // Lookup matches the exact parameter list, so typeParam 2 finds only an overload
                // taking a single int.
                MethodInfo method = component.GetType().GetMethod(functionName, BindingFlags.Instance | BindingFlags.Public, null, paramTypes, null);
                if (method == null)
                {
                    continue;
                }
                method.Invoke(component, args);
            }
        }
    }
}
