/*
 * Turns the EventSystem's click, pointer-enter and pointer-exit callbacks on this object into C#
 * events that pass this GameObject, so other code can subscribe instead of implementing the
 * handler interfaces; with no subscribers a callback does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Biped
{
    public class UIEventListener : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public delegate void UIEventProxy(GameObject gb);

        public event UIEventProxy OnClick;
        public event UIEventProxy OnMouseEnter;
        public event UIEventProxy OnMouseExit;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (OnClick != null)
                OnClick(gameObject);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (OnMouseEnter != null)
                OnMouseEnter(gameObject);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (OnMouseExit != null)
                OnMouseExit(gameObject);
        }
    }
}
