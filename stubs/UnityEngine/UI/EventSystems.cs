// Stands in for Unity's UnityEngine.EventSystems (uGUI): the UI base behaviour, the event system that holds
// the selected object, event data and the pointer/select handler interfaces.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;
        public static EventSystem current
        {
            get
            {
                // The scenes that would hold it are not shipped: one is made on first use.
                if (s_Current == null)
                    s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
            set { s_Current = value; }
        }

        private GameObject m_Selected;
        public GameObject currentSelectedGameObject => m_Selected;

        public void SetSelectedGameObject(GameObject selected)
        {
            if (m_Selected == selected) return;
            var data = new BaseEventData(this);
            if (m_Selected != null)
                foreach (var h in m_Selected.GetComponents<IDeselectHandler>()) h.OnDeselect(data);
            m_Selected = selected;
            if (m_Selected != null)
                foreach (var h in m_Selected.GetComponents<ISelectHandler>()) h.OnSelect(data);
        }
    }

    public abstract class BaseInputModule : UIBehaviour { }

    public class StandaloneInputModule : BaseInputModule { }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface ISelectHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler { void OnDeselect(BaseEventData eventData); }
}
