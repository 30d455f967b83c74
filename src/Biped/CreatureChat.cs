/*
 * Shows a chat bubble above a creature, then hides it and returns it to the dialog pool after a
 * set time. ShowContent takes a ChatBubbleDialog from DialogSystem if none is held, then sets its
 * shake animation, content, anchor and display timer and plays a sound for the player's gender.
 * Tick moves the timer on, hides the bubble when the timer just finishes, and reclaims the bubble
 * once its state reads HIDE. Reclaiming clears popChat, so the next ShowContent asks for a new
 * bubble.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureChat : CreatureComponent
    {
        public ChatBubbleDialog popChat = null;

        private TickTimer popChatDisplayTimer;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
        }

        public override CreatureComponentType ComponentType
        {
            get { return CreatureComponentType.CCT_Chat; }
        }

        public void ShowContent(int popChatContentType, string message, float displayTime, int shakeMode, string popchatPrefabStr, string boyEvent, string girlEvent)
        {
            if (creature == null || creature.ragdoll == null || creature.ragdoll.corePart == null)
            {
                return;
            }

            var avatar = creature.GetComponent<CreatureAvatar>();
            // The bubble anchors to the avatar's core part when a CreatureAvatar is present, and
            // to the ragdoll core part otherwise.
            var corePartGameObject = avatar == null ? creature.ragdoll.corePart.transform.gameObject : avatar.GetPart(Creature.ID_CORE).gameObject;
            var soundTargetObject = (creature.core.coreRig).gameObject;

            if (popChat == null)
                popChat = DialogSystem.Instance.Require<ChatBubbleDialog>();
            if (popChat == null)
                return;
            // A shakeMode other than the three listed leaves the shake animation untouched.
            switch (shakeMode)
            {
                case (int)PopChatShakeMode.SM_POS:
                    popChat.shakeAnimation.DORestartById("pos");
                    break;
                case (int)PopChatShakeMode.SM_SCALE:
                    popChat.shakeAnimation.DORestartById("scale");
                    break;
                case (int)PopChatShakeMode.SM_ROTATE:
                    popChat.shakeAnimation.DORestartById("rotate");
                    break;
            }

            // Any content type other than text is shown as an emoji.
            if (popChatContentType == (int)PopChatContentType.CT_TEXT)
            {
                popChat.SetExpression(PopChatContentType.EXP_TYPE_TEXT, message);
            }
            else
            {
                popChat.SetExpression(PopChatContentType.EXP_TYPE_EMOJI, message);
            }

            // displayTime is in seconds and is turned into ticks at 60 per second, so 2.5 becomes
            // 150. The cast truncates, so 0.01 becomes 0 ticks.
            popChatDisplayTimer.Reset((int)(displayTime * 60f));
            popChat.SetAnchorTransform(corePartGameObject.transform);

            popChat.Show();

            var soundManager = MonoSingleton<SoundManager>.GetInstance();
            // Genders other than boy and girl play no sound.
            switch (creature.playerGender)
            {
                case PlayerGender.PG_Boy:
                    soundManager.PlaySoundEffect(boyEvent, soundTargetObject);
                    break;
                case PlayerGender.PG_Girl:
                    soundManager.PlaySoundEffect(girlEvent, soundTargetObject);
                    break;
            }
        }

        public override void Tick(int tickID)
        {
            popChatDisplayTimer.Tick();

            if (popChatDisplayTimer.JustFinish && popChat)
            {
                popChat.Hide();
            }
            // This check runs every tick, so a bubble hidden by any path is reclaimed here and
            // popChat is emptied.
            if (popChat && popChat.state == BubbleDialogState.HIDE)
            {
                DialogSystem.Instance.Reclaim(popChat);
                popChat = null;
            }
        }
    }
}
