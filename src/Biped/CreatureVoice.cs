/*
 * Picks the game object that a creature's voice sounds are played from and, on first use, links
 * the creature's sound objects to the sound manager's environment. GetVoiceGameObject performs
 * both steps lazily when no voice object is set yet. Every path in InitVoiceGameObject assigns an
 * object, so later calls return the cached one while it still exists.
 */
using Biped.Ak;
using UnityEngine;

namespace Biped
{
    public class CreatureVoice : MonoBehaviour
    {
        public string voiceStart;
        public string voiceEnd;

        public int entityID;

        private GameObject _voiceObj;

        public GameObject GetVoiceGameObject()
        {
            // Destroyed Unity objects compare equal to null, so setup runs again if the cached
            // object is destroyed.
            if (_voiceObj == null)
            {
                RegisterToEnviorment();
                InitVoiceGameObject();
            }
            return _voiceObj;
        }

        private void RegisterToEnviorment()
        {
            // Registration happens only when the sound manager has an environment. Otherwise this
            // step does nothing.
            if (MonoSingleton<SoundManager>.GetInstance().HasEnviorment())
            {
                var creature = GetComponent<Creature>();
                if(creature)
                {
                    var allAkGo = creature.GetComponentsInChildren<AkGameObj>();
                    if (allAkGo != null)
                    {
                        for (int i = 0; i < allAkGo.Length; i++)
                        {
                            Biped.Ak.AkExtensions.RegisterToEnvironment(allAkGo[i], MonoSingleton<SoundManager>.GetInstance().GetEnviorment());
                        }
                    }
                    entityID = (int)creature.entityID.id;
                }
            }
        }

        private void InitVoiceGameObject()
        {
            var creature = GetComponent<Creature>();
            if (creature)
            {
                var akgos = creature.GetComponentsInChildren<AkGameObj>();
                if (akgos != null)
                {
                    for (int i = 0; i < akgos.Length; i++)
                    {
                        // The first sound object under the creature that also has a Collider is
                        // chosen.
                        if (akgos[i].GetComponent<Collider>() != null)
                        {
                            _voiceObj = akgos[i].gameObject;
                            break;
                        }
                    }
                    // If no sound object has a collider, the voice plays from this object itself.
                    if (_voiceObj == null)
                    {
                        _voiceObj = gameObject;
                    }
                }
                else
                {
                    _voiceObj = creature.ragdoll.corePart.transform.gameObject;
                }
                entityID = (int)creature.entityID.id;
            }
            else
            {
                _voiceObj = gameObject;
            }
        }
    }
}
