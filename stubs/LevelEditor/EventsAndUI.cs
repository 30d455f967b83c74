// Stand-in for the runtime level editor library (renamed LevelEditor.* in the game), namespaces
// LevelEditor.Events and LevelEditor.UI: the editor's static events and their arguments, the GUI interface
// with its event and delegate slots, and the 3D editing object that holds the selected object.
using System;
using System.Collections.Generic;
using LevelEditor.Core;
using UnityEngine;

namespace LevelEditor.Events
{
    public class ObjectPlacedEvent : EventArgs
    {
        public readonly LevelEditorObject Object;

        public ObjectPlacedEvent(LevelEditorObject p_object)
        {
            Object = p_object;
        }
    }

    public class ObjectRemovedEvent : EventArgs
    {
        public readonly LevelEditorObject Object;

        public ObjectRemovedEvent(LevelEditorObject p_object)
        {
            Object = p_object;
        }
    }

    public class LE_ObjectSelectedEvent : EventArgs
    {
        public readonly LevelEditorObject SelectedObject;

        public LE_ObjectSelectedEvent(LevelEditorObject p_selectedObject)
        {
            SelectedObject = p_selectedObject;
        }
    }

    public class LE_CollectMetaDataEvent : EventArgs
    {
        public readonly Dictionary<string, string> LevelMetaData = new Dictionary<string, string>();
    }

    public static class LE_EventInterface
    {
        public static event EventHandler<ObjectPlacedEvent> OnObjectPlaced;
        public static event EventHandler<ObjectRemovedEvent> OnObjectRemoved;
        public static event EventHandler<LE_ObjectSelectedEvent> OnObjectSelectedInScene;
        public static event EventHandler OnLoadedLevelInEditor;
        public static event EventHandler<LE_CollectMetaDataEvent> OnCollectMetaDataBeforeSave;
    }
}

namespace LevelEditor.UI
{
    public class LE_GUIInterface : MonoBehaviour
    {
        public class EventHandlers
        {
            public EventHandler OnSelectedObjectFocusBtn;
        }

        public class Delegates
        {
            public Action<Action<bool>> ShowPopupConfirmCreateEmptyLevel;
        }

        public static LE_GUIInterface Instance;

        public readonly EventHandlers events = new EventHandlers();
        public readonly Delegates delegates = new Delegates();

        private void Awake()
        {
            Instance = this;
        }
    }

    public class LE_GUI3dObject : MonoBehaviour
    {
        public LevelEditorObject SelectedObject;

        public void SelectObject(LevelEditorObject p_object)
        {
            SelectedObject = p_object;
        }
    }
}
