/*
 * Drives a Wwise RTPC from the speed of creatures captured by the sibling CreatureCountChecker.
 * Activate snapshots the checker's current creature list and InActivate empties the snapshot.
 * Every frame in between, each creature's ragdoll speed is mapped onto 0..100 and sent on its core
 * object.
 */
using Biped.Ak;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    [RequireComponent(typeof(CreatureCountChecker))]
    public class CreatureVoiceRtpcTrigger : MonoBehaviour
    {
        public string rtpcName = "";
        public float rtpcSpeedMax = 1.0f;
        public float rtpcSpeedMin = 0.0f;

        private CreatureCountChecker checker;
        private List<Creature> copyed = new List<Creature>();
        void Start()
        {
            checker = GetComponent<CreatureCountChecker>(); ;
        }

        public void Activate()
        {
            // Takes a copy, so creatures entering or leaving the checker afterwards do not change
            // the set until Activate is called again.
            copyed = new List<Creature>(checker.creatureList.ToArray());
        }

        public void InActivate()
        {
            copyed.Clear();
        }

        void Update()
        {
            // An empty rtpcName disables the update.
            if(copyed.Count > 0 && rtpcName != "")
            {
                for(var i=0;i<copyed.Count;++i)
                {
                    // Linear map between rtpcSpeedMin and rtpcSpeedMax, clamped to 0..1 and then
                    // scaled to 0..100. For example, with min 0 and max 1, a speed of 0.5 sends 50
                    // and anything at 1 or above sends 100.
                    float speed = Mathf.Clamp01((copyed[i].localRagdoll.Velocity.magnitude - rtpcSpeedMin) / (rtpcSpeedMax - rtpcSpeedMin));
                    MonoSingleton<SoundManager>.Instance.SetSoundRTPC(rtpcName, speed * 100.0f, copyed[i].core.coreRig.gameObject);
                }
            }
        }
    }
}
