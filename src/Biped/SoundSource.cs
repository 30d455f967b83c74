/*
 * Component that posts Wwise events and sets Wwise switches on its own GameObject.
 */
using UnityEngine;
using System;

namespace Biped
{
    public class SoundSource : MonoBehaviour
    {
        public void Play(string eventName)
        {
            AkSoundEngine.PostEvent(eventName, gameObject);
        }
        public void SetSwitch(string parameter)
        {

            // Expects "group,value"; with fewer than two parts nothing is set, and any extra parts
            // are ignored.
            string[] param = parameter.Split(',');
            if (param.Length >= 2)
                AkSoundEngine.SetSwitch(param[0], param[1], gameObject);
        }

        
    }
}
