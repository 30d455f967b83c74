/*
 * Connects one on-screen bubble dialog with voice playback and network sync. DisplayText shows the
 * dialog and localizes the text; when the dialog accepts it, the speaker's voice starts. On the
 * server it also broadcasts the raw content and settings, and clients replay them through the
 * message overload. Update clears the voice flag once the typing effect finishes, and Hide also
 * broadcasts on the server.
 */
using Biped;
using UnityEngine;

namespace Biped
{
    public class OverlayBubbleDialogHandler : MonoBehaviour
    {
        public int handlerID = 0;
        public OverlayBubbleDialog dialog = default (OverlayBubbleDialog);
        private CreatureVoice _voice;
        private bool inVoice = false;

        public void Init()
        {
            // Registers this handler as the DialogSystem's overlay handler; a later Init from
            // another handler replaces it.
            DialogSystem.Instance.overlayDialogHandler = this;
        }

        public void StopVoice()
        {
            // Only clears the flag; no sound call is made here.
            this.inVoice = false;
        }

        public void StartVoice(string mood = "")
        {
            if (this._voice)
            {
                this.inVoice = true;
                // The mood is set as the NPC_Emotion switch on the voice object before the start
                // event plays, and both strings are trimmed of surrounding spaces.
                MonoSingleton<SoundManager>.GetInstance().PlaySwitch("NPC_Emotion", mood.Trim(), this._voice.GetVoiceGameObject());
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(this._voice.voiceStart.Trim(), this._voice.GetVoiceGameObject());
            }
        }

        public void Show(OverlayBubbleDialogAlignment targetAlignment)
        {
            this.dialog.Show(targetAlignment);
        }

        public void Hide()
        {
            this.dialog.Hide();

            if (Game.isServer)
            {
                DialogHideMessage autoMsg = Message.CreateMessage(NetMsgId.DialogHide) as DialogHideMessage;
                autoMsg.handleID = handlerID;
                GameNetWorkSystem.BroadcastMessage(autoMsg);
            }
        }

        public void Update()
        {
            if (this.dialog && this.inVoice && this.dialog.IsTypeEffectFinished())
            {
                this.StopVoice();
            }
        }

        public void DisplayText(OverlayBubbleDialogAlignment targetAlignment, string content, CreatureVoice voice = null, string mood = "", float targetCharDisplayInterval = 0.02f, bool targetShakeTag = false, bool targetAutoFinishTag = false)
        {
            this.Show(targetAlignment);


            bool result = this.dialog.DisplayText(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString(content), targetCharDisplayInterval, targetShakeTag, targetAutoFinishTag);
            // A false result leaves the current voice untouched and sends nothing over the
            // network.
            if (result)
            {
                if (this.inVoice)
                {
                    this.StopVoice();
                }
                this._voice = voice;
                this.StartVoice(mood);
            }

            // A handlerID of 0 is only logged; the text still shows and, on the server, is
            // broadcast with ID 0.
            if (this.handlerID == 0)
            {
                Logger.LogError("please register dialog handler  first", gameObject);
            }

            if (Game.isServer && result == true)
            {
                DialogShowMessage autoMsg = Message.CreateMessage(NetMsgId.DialogShow) as DialogShowMessage;
                autoMsg.handleID = handlerID;
                autoMsg.alignment = (int)targetAlignment;
                // The unlocalized content is sent, and receivers localize it again in DisplayText.
                autoMsg.content = content;
                if (voice)
                {
                    // The voice is sent as the speaking entity's ID, with 0 meaning no voice.
                    autoMsg.creatureVoice = voice.entityID;
                }
                else
                {
                    autoMsg.creatureVoice = 0;
                }
                autoMsg.mood = mood;
                autoMsg.displayInterval = targetCharDisplayInterval;
                autoMsg.shakeTag = targetShakeTag;
                autoMsg.autoFinish = targetAutoFinishTag;
                GameNetWorkSystem.BroadcastMessage(autoMsg);
            }
        }

        public void DisplayText(DialogShowMessage show)
        {
            // Resolves the sent ID back to a Creature; if none is found, the text shows without a
            // voice.
            Creature creature = ECS.Current.GetEntityComponent(new EntityID((uint)show.creatureVoice), EntityComponentType.ECT_Creature) as Creature;
            CreatureVoice voice = null;
            if (creature)
            {
                voice = creature.GetComponent<CreatureVoice>();
            }
            DisplayText((OverlayBubbleDialogAlignment)show.alignment, show.content, voice, show.mood, show.displayInterval, show.shakeTag, show.autoFinish);
        }
    }
}
