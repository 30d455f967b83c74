/*
 * Plays feedback from a CreatureAttachMaterial on the same GameObject when its limb count changes:
 * an attach or detach sound by name and, on an increase, the attaching creature's land sound and
 * an optional chat message. Each frame compares limbList.Count with limbCountRecord. SoundUpdate
 * must run before EffectUpdate, because EffectUpdate writes the new count into the record.
 */
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// 吸附材料附带效果,反馈'声效,特效等等'
    /// </summary>
    public class CreatureAttachMaterialEffect : MonoBehaviour
    {
        [Header("Message")]
        public bool soundEffectTag = true;
        public bool chatMsgTag;
        public MessageChatType chatType;
        [Header("Sound")]
        public string attachSoundName = "";
        public string detachSoundName = "";

        [System.NonSerialized]
        public CreatureAttachMaterial attachMat;
        [System.NonSerialized]
        public CreatureAttachMaterialType typeRecord;
        [System.NonSerialized]
        public int limbCountRecord;

        private void Awake()
        {
            attachMat = GetComponent<CreatureAttachMaterial>();
        }

        private void Update()
        {
            // Nothing plays until the material reports it is initialised, and the record is not
            // advanced in the meantime.
            if (!attachMat.IsInit())
            {
                return;
            }
            SoundUpdate();
            EffectUpdate();
            RecordUpdate();
        }

        private void SoundUpdate()
        {
            // A rise plays attachSoundName, a fall plays detachSoundName, and an unchanged count
            // plays nothing.
            if (attachMat.limbList.Count != limbCountRecord)
            {
                if (attachMat.limbList.Count > limbCountRecord)
                {
                    MonoSingleton<SoundManager>.Instance.PlaySoundEffect(attachSoundName, attachMat.gameObject);
                }
                else
                {
                    MonoSingleton<SoundManager>.Instance.PlaySoundEffect(detachSoundName, attachMat.gameObject);
                }
            }
        }

        private void EffectUpdate()
        {
            if (attachMat.limbList.Count != limbCountRecord)
            {
                if (attachMat.limbList.Count > limbCountRecord)
                {
                    if (attachMat.limbList.Count > 0)
                    {
                        // The last entry of limbList is treated as the newly attached creature.
                        Creature attachedCreature = attachMat.limbList[attachMat.limbList.Count - 1].creature;
                        if (soundEffectTag)
                        {
                            var landSoundEffect = attachedCreature.GetCreatureComponent(CreatureComponentType.CCT_LandSoundEffect) as CreatureLandSoundEffect;
                            if (landSoundEffect)
                            {
                                landSoundEffect.PlaySoundEffectManual(landSoundEffect.materialSwitch_challenge);
                            }
                        }
                        if (chatMsgTag)
                        {
                            ChatSystem chatSystem = ECS.Current.GetEntitySystem(EntitySystemType.EST_ChatSystem) as ChatSystem;
                            // Skipped when no chat system is registered.
                            if (chatSystem != null)
                            {
                                chatSystem.QueueMessage(chatType, attachedCreature, 2f);
                            }
                        }
                    }
                }
                // Updated on any change, rise or fall, so each change is reported only once.
                limbCountRecord = attachMat.limbList.Count;
            }
        }

        /// <summary>
        /// Copies the material's type into typeRecord whenever the two differ.
        /// </summary>
        private void RecordUpdate()
        {
            if (attachMat.type != typeRecord)
            {
                typeRecord = attachMat.type;
            }
        }
    }
}
