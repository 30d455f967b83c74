/*
 * Owns one pooled object bubble per game object and keeps it in step across the network and with a
 * creature's voice. DisplayText acquires a dialog from DialogSystem on first use, anchors it to
 * the creature's part 0 or to the object itself, and localizes the text. When the dialog accepts
 * the text, it restarts the voice, and on the server it also broadcasts a show message keyed by
 * handlerID. Update stops the voice once typing ends and returns the dialog to the pool once it
 * reaches HIDE. The message overload of DisplayText is the receiving side: it resolves the voice
 * entity, then replays the call.
 */
using UnityEngine;

namespace Biped
{
    public class ObjectBubbleDialogHandler : AOIBehaviour
    {
        public const string DIRECTORY_OBJECTBUBBLEDIALOG = "Prefab/UI/Dialog/ObjectBubbleDialog";

        /// <summary>
        /// Network key for this handler in show and hide messages; 0 means it was never registered,
        /// and DisplayText logs an error.
        /// </summary>
        public int handlerID;
        [System.NonSerialized]
        private ObjectBubbleDialog _dialog;
        public ObjectBubbleDialog dialog => _dialog;

        private CreatureVoice _voice;
        /// <summary>
        /// Only records whether a voice line is running; StopVoice clears the flag without calling
        /// the sound system.
        /// </summary>
        bool inVoice = false;
        public void StopVoice()
        {
            inVoice = false;
        }

        public void StartVoice(string mood = "")
        {
            // On clients, a missing voice falls back to this object's own CreatureVoice; elsewhere
            // _voice stays null unless DisplayText supplied one.
            if (Game.isClient)
            {
                if (_voice == null)
                {
                    _voice = GetComponent<CreatureVoice>();
                }
            }

            if (_voice)
            {
                inVoice = true;
                // The mood sets the NPC_Emotion switch before the start sound plays, and both act
                // on the voice's own game object; an empty mood passes an empty switch value.
                Biped.SoundManager.GetInstance().PlaySwitch("NPC_Emotion", mood.Trim(), _voice.GetVoiceGameObject());
                Biped.SoundManager.GetInstance().PlaySoundEffect(_voice.voiceStart.Trim(), _voice.GetVoiceGameObject());
            }
        }
        
        public void Update()
        {
            if (dialog && inVoice)
            {
                if (dialog.IsTypeEffectFinished())
                {
                    StopVoice();
                }
            }

            // Reclaiming and nulling the dialog once it reaches HIDE means the next Show acquires
            // a fresh dialog from the pool.
            if (_dialog && _dialog.state == BubbleDialogState.HIDE)
            {
                DialogSystem.Instance.Reclaim(_dialog);
                _dialog = null;
            }
        }

        void Show()
        {
            if(!_dialog)
            {
                var creatureAvatar = transform.GetComponent<CreatureAvatar>();
                _dialog = DialogSystem.Instance.Require<ObjectBubbleDialog>();
                // Anchors to avatar part 0 when the object has an avatar with that part, and
                // otherwise to the object's own transform.
                var target = (creatureAvatar == null || creatureAvatar.GetPart(0) == null) ? transform : creatureAvatar.GetPart(0);
                _dialog.SetAnchorTransform(target);
                // Moving it to the last sibling draws it above the other dialogs under the same
                // parent.
                _dialog.transform.SetAsLastSibling();
            }
            _dialog.Show();
        }

        public void Hide()
        {
            if (inVoice)
                StopVoice();

            if (_dialog)
            {
                _dialog.Hide();
            }

            // Only the server broadcasts; a client applies the hide locally.
            if (Game.isServer)
            {
                var dialogHideMessage = Message.CreateMessage(NetMsgId.DialogHide) as DialogHideMessage;
                dialogHideMessage.handleID = handlerID;
                GameNetWorkSystem.BroadcastMessage(dialogHideMessage);
            }
        }

        public void DisplayText(bool isBig, string content, CreatureVoice voice = null, string mood = "", float targetCharDisplayInterval = 0.02f, bool targetShakeTag = false)
        {
            Show();

            var isSuccessShow = false;
            if (_dialog)
            {
                // The dialog gets the localized string while the network message carries the raw
                // key, so each receiver localizes it in its own DisplayText call.
                isSuccessShow = _dialog.DisplayText(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString(content), targetCharDisplayInterval, targetShakeTag);
                // A rejected display, caused by identical text or a dialog that is not appearing,
                // leaves the voice and the network untouched.
                if(isSuccessShow)
                {
                    if (inVoice)
                        StopVoice();
                    _voice = voice;
                    StartVoice(mood);
                }
            }
            if (handlerID == 0)
                Logger.LogError("please register dialog handler  first", gameObject);

            if (Game.isServer && isSuccessShow)
            {
                var dialogShowMessage = Message.CreateMessage(NetMsgId.DialogShow) as DialogShowMessage;
                dialogShowMessage.handleID = handlerID;
                dialogShowMessage.isBig = isBig;
                dialogShowMessage.content = content;
                if (voice)
                {
                    dialogShowMessage.creatureVoice = voice.entityID;
                }
                else
                {
                    // 0 tells receivers there is no voice entity to look up.
                    dialogShowMessage.creatureVoice = 0;
                }
                dialogShowMessage.mood = mood;
                dialogShowMessage.displayInterval = targetCharDisplayInterval;
                dialogShowMessage.shakeTag = targetShakeTag;
                GameNetWorkSystem.BroadcastMessage(dialogShowMessage);
            }
        }

        /// <summary>
        /// Client side of the show message; the named voice entity's voice is passed on when it has
        /// one, otherwise the voice comes from this object.
        /// </summary>
        public void DisplayText(DialogShowMessage show)
        {
            // A positive ID names a creature entity; if that entity is not found, the whole
            // message is dropped after logging.
            if (show.creatureVoice > 0)
            {
                var check = ECS.Current.GetEntityComponent(new EntityID((uint)show.creatureVoice),
                    EntityComponentType.ECT_Creature) as Creature;
                if (check)
                {
                    var voice = check.GetComponent<CreatureVoice>();
                    if (voice)
                    {
                        DisplayText(show.isBig, show.content, voice, show.mood, show.displayInterval, show.shakeTag);
                    }
                    else
                    {
                        DisplayText(show.isBig, show.content, null, show.mood, show.displayInterval, show.shakeTag);
                    }
                }
                else
                {
                    Logger.LogError("voice entity not found " + show.creatureVoice,gameObject);
                }
            }
            else
            {
                DisplayText(show.isBig, show.content, null, show.mood, show.displayInterval, show.shakeTag);
            }
        }
    }
}
