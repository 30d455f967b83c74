/*
 * Turns a LeashReactor's state changes into effects: a particle system and a sound on entering and
 * leaving KEEP, and a sound on entering and leaving OFF. Awake takes the reactor from the same
 * object and caches its starting state. Update compares that cache with the reactor's current
 * state each frame, so these effects fire only on transitions.
 */
using UnityEngine;

namespace Biped
{
    public class LeashEnergyBox : AOIBehaviour
    {
        public ReactorStatus status_;
        public LeashReactor reactor;
        public ParticleSystem leashOnFX;
        public string keepSoundEv;
        public string leaveKeepSoundEv;
        public string idleSound;
        public string leaveIdleSound;

        /// <summary>
        /// Set while the idle sound has been started for the OFF state; because it starts false, a
        /// reactor that is already OFF plays idleSound on the first Update.
        /// </summary>
        bool idleSoundTag = false;
        void EnterKeep()
        {
            if (leashOnFX)
            {
                leashOnFX.Play();
            }
            if (!string.IsNullOrEmpty(keepSoundEv))
            {
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(keepSoundEv, gameObject);
            }
        }

        void LeaveKeep()
        {
            if (leashOnFX)
            {
                leashOnFX.Stop();
            }
            if (!string.IsNullOrEmpty(leaveKeepSoundEv))
            {
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(leaveKeepSoundEv, gameObject);
            }
        }

        public void Awake()
        {
            reactor = GetComponent<LeashReactor>();
            status_ = reactor.status;
        }

        public void Update()
        {
            // A move into KEEP runs EnterKeep and a move out of KEEP runs LeaveKeep; any other
            // change only refreshes the cache.
            if (status_ != reactor.status)
            {
                if (reactor.status == ReactorStatus.KEEP)
                {
                    EnterKeep();
                }
                else if(status_ == ReactorStatus.KEEP)
                {
                    LeaveKeep();
                }
                status_ = reactor.status;
            }

            if (status_ == ReactorStatus.OFF && !idleSoundTag)
            {
                idleSoundTag = true;
                if (!string.IsNullOrEmpty(idleSound))
                {
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(idleSound, gameObject);
                }
            }
            else if (status_ != ReactorStatus.OFF && idleSoundTag)
            {
                idleSoundTag = false;
                if (!string.IsNullOrEmpty(leaveIdleSound))
                {
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(leaveIdleSound, gameObject);
                }
            }
        }
    }
}
