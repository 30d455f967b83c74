/*
 * Ties a UI object to the static navigation slots of BipedInputControl. Hovering the pointer
 * stores the object in the slot that matches naviType, selects its Button and sends ENavChange.
 * Leaving the pointer or disabling the object clears any slot that still points at it, and clicks
 * only resend ENavChange. The listener and its handlers are attached in Awake only when the object
 * has no UIEventListener yet, so an object that already had one gets none of these handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Biped
{
    public class NavigationButton : MonoBehaviour
    {
        public NavigationType naviType;

        void Awake()
        {
            if (GetComponent<UIEventListener>() == null)
            {
                UIEventListener uIEventListener = gameObject.AddComponent<UIEventListener>();
                uIEventListener.OnMouseEnter += new UIEventListener.UIEventProxy(OnMouseEnter);
                uIEventListener.OnMouseExit += new UIEventListener.UIEventProxy(OnMouseExit);
                uIEventListener.OnClick += new UIEventListener.UIEventProxy(OnClick);
            }
        }

        /// <summary>
        /// Clears only the slots that hold this object, so a slot already taken by another button
        /// is left alone; it also deselects this object's Button if there is one.
        /// </summary>
        private void UnRegister()
        {
            if (BipedInputControl.interactButton == gameObject)
            {
                BipedInputControl.interactButton = null;
            }

            if (BipedInputControl.leftButton == gameObject)
            {
                BipedInputControl.leftButton = null;
            }

            if (BipedInputControl.rightButton == gameObject)
            {
                BipedInputControl.rightButton = null;
            }

            if (BipedInputControl.contineButton == gameObject)
            {
                BipedInputControl.contineButton = null;
            }

            if (BipedInputControl.cancelButton == gameObject)
            {
                BipedInputControl.cancelButton = null;
            }

            if (BipedInputControl.squareButton == gameObject)
            {
                BipedInputControl.squareButton = null;
            }

            var btn = gameObject.GetComponent<Button>();
            if (btn)
            {
                btn.OnDeselect(null);
            }
        }

        /// <summary>
        /// Disabling the object releases its slots, so a hidden button stays out of every slot.
        /// </summary>
        void OnDisable()
        {
            UnRegister();
        }

        void OnClick(object sender)
        {
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ENavChange, gameObject);
        }

        void OnMouseExit(object sender)
        {
            UnRegister();
        }

        void OnMouseEnter(object sender)
        {
            GameObject obj = (GameObject)sender;
            var btn = obj.GetComponent<Button>();

            // A Button that is present but not interactable stops everything below: no sound, no
            // slot, no selection and no event.
            if (btn && !btn.interactable)
            {
                return;
            }

            if (btn && btn.gameObject.activeInHierarchy)
            {
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Vertical", gameObject);
            }

            // At most one slot is set, chosen by naviType; a value with no branch sets no slot but
            // still selects the Button and sends the event.
            if (naviType == NavigationType.None)
            {
                BipedInputControl.interactButton = obj;
            }

            if (naviType == NavigationType.Left)
            {
                BipedInputControl.leftButton = obj;
            }

            if (naviType == NavigationType.Right)
            {
                BipedInputControl.rightButton = obj;
            }

            if (naviType == NavigationType.Contine)
            {
                BipedInputControl.contineButton = obj;
            }

            if(naviType == NavigationType.Cancel)
            {
                BipedInputControl.cancelButton = obj;
            }

            if(naviType == NavigationType.Square)
            {
                BipedInputControl.squareButton = obj;
            }

            if (btn)
            {
                // OnSelect runs the Button's own selection handling directly, then Select makes it
                // the event system's current selection.
                btn.OnSelect(null);
                btn.Select();
            }

            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ENavChange, gameObject);
        }
    }
}
