/*
 * Keeps a TreeView in step with the level editor's scene objects, in both directions. Editor
 * events (placement, removal, scene selection, level load) add, remove or select GameObjects in
 * the tree. Tree events (selection, removal, expansion, drop) select, destroy or re-parent the
 * matching scene objects. dataItems is the list handed to TreeView.Items and holds the top-level
 * objects. It must be created before ResetTreeView runs, and each place that clears it resets the
 * tree with it.
 */
using System.Linq;
using LevelEditor.Core;
using LevelEditor.Events;
using LevelEditor.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Battlehub.UIControls
{
    public class TreeViewController : MonoBehaviour
    {
        [SerializeField] private TreeView TreeView;

        private LE_GUI3dObject mlevelEditorMain;

        /// <summary>
        /// Looks up the LE_GUI3dObject lazily and caches it; Unity's null check makes a destroyed
        /// instance trigger a fresh lookup.
        /// </summary>
        private LE_GUI3dObject LevelEditorMain
        {
            get
            {
                if (mlevelEditorMain == null)
                {
                    mlevelEditorMain = FindObjectOfType<LE_GUI3dObject>();
                }
                return mlevelEditorMain;
            }
        }

        private void Start()
        {
            // Without a TreeView, nothing is subscribed and dataItems stays null; OnDestroy
            // repeats the same guard.
            if (!TreeView)
            {
                Debug.LogError("Set TreeView field");
                return;
            }
            LE_EventInterface.OnObjectPlaced += OnObjectPlaced;
            LE_EventInterface.OnObjectRemoved += OnObjectRemoved;
            LE_EventInterface.OnObjectSelectedInScene += OnObjectSelectedInScene;
            LE_EventInterface.OnLoadedLevelInEditor += OnLoadLevel;
            TreeView.ItemDataBinding += OnItemDataBinding;
            TreeView.SelectionChanged += OnSelectionChanged;
            TreeView.ItemsRemoved += OnItemsRemoved;
            TreeView.ItemExpanding += OnItemExpanding;
            TreeView.ItemBeginDrag += OnItemBeginDrag;
            TreeView.ItemDrop += OnItemDrop;
            TreeView.ItemEndDrag += OnItemEndDrag;
            TreeView.ItemDoubleClick += OnDoubleClick;
            // Created here because ResetTreeView calls Clear on it.
            dataItems = new System.Collections.Generic.List<GameObject>();
            ResetTreeView();
        }

        private void OnLoadLevel(object sender, System.EventArgs e)
        {
            ResetTreeView();
            // The list is emptied first so a reload starts fresh; each level object's GameObject
            // is then added to both dataItems and the tree.
            foreach (var levelObject in ((OnLoadedLevelEventArgs)e).level.LevelObjects)
            {
                dataItems.Add(levelObject.Instance.gameObject);
                TreeView.Add(levelObject.Instance.gameObject);
            }
        }

        private void ResetTreeView()
        {
            dataItems.Clear();
            TreeView.Items = dataItems;
        }

        private void OnObjectSelectedInScene(object sender, LE_ObjectSelectedEvent e)
        {
            TreeView.SelectedItem = null;
            TreeView.SelectedItem = e.SelectedObject?.gameObject;
        }

        private void OnDoubleClick(object sender, ItemArgs e)
        {
            if (LE_GUIInterface.Instance.events.OnSelectedObjectFocusBtn != null)
            {
                LE_GUIInterface.Instance.events.OnSelectedObjectFocusBtn.Invoke(this, System.EventArgs.Empty);
            }
        }

        private void OnObjectRemoved(object sender, ObjectRemovedEvent e)
        {
            TreeView.Remove(e.Object.gameObject);
            dataItems.Remove(e.Object.gameObject);
        }

        private void OnObjectPlaced(object sender, ObjectPlacedEvent e)
        {
            // The new object joins the list and the tree, then becomes the tree's selection.
            dataItems.Add(e.Object.gameObject);
            TreeView.Add(e.Object.gameObject);
            TreeView.SelectedItem = e.Object.gameObject;
        }

        private void OnItemBeginDrop(object sender, ItemDropCancelArgs e)
        {

        }

        private void OnDestroy()
        {
            if (!TreeView)
            {
                return;
            }

            LE_EventInterface.OnObjectPlaced -= OnObjectPlaced;
            LE_EventInterface.OnObjectRemoved -= OnObjectRemoved;
            LE_EventInterface.OnObjectSelectedInScene -= OnObjectSelectedInScene;
            LE_EventInterface.OnLoadedLevelInEditor -= OnLoadLevel;
            TreeView.ItemDataBinding -= OnItemDataBinding;
            TreeView.SelectionChanged -= OnSelectionChanged;
            TreeView.ItemsRemoved -= OnItemsRemoved;
            TreeView.ItemExpanding -= OnItemExpanding;
            TreeView.ItemBeginDrag -= OnItemBeginDrag;
            TreeView.ItemBeginDrop -= OnItemBeginDrop;
            TreeView.ItemDrop -= OnItemDrop;
            TreeView.ItemEndDrag -= OnItemEndDrag;
        }

        private void OnItemExpanding(object sender, ItemExpandingArgs e)
        {
            // Only direct children that carry a LevelEditorObject become tree children; when none
            // do, Children is set to null. With no transform children, Children is left untouched.
            var go = (GameObject)e.Item;
            if (go.transform.childCount > 0)
            {
                var children = new GameObject[go.transform.childCount];
                var childsList = new System.Collections.Generic.List<GameObject>();
                for (int i = 0; i < children.Length; ++i)
                {
                    var child = go.transform.GetChild(i);
                    if (child.GetComponent<LevelEditorObject>())
                    {
                        childsList.Add(child.gameObject);
                    }
                }

                if (childsList.Count > 0)
                {
                    e.Children = childsList;
                }
                else
                {
                    e.Children = null;
                }
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedArgs e)
        {
            // Only the first newly selected GameObject is sent to the editor; an empty selection
            // sends null, which clears the editor's selection.
            var selectedItems = e.NewItems.OfType<GameObject>().ToArray();
            if (selectedItems.Length > 0)
            {
                LevelEditorMain.SelectObject(selectedItems[0].GetComponent<LevelEditorObject>());
            }
            else
            {
                LevelEditorMain.SelectObject(null);
            }
        }

        private void OnItemsRemoved(object sender, ItemsRemovedArgs e)
        {
            // Items removed from the tree are destroyed in the scene; dataItems is not changed
            // here.
            for (int i = 0; i < e.Items.Length; ++i)
            {
                var go = ((GameObject)e.Items[i]);
                if (go != null)
                {
                    Destroy(go);
                }

            }
        }

        System.Collections.Generic.List<GameObject> dataItems;

        private void OnItemDataBinding(object sender, TreeViewItemDataBindingArgs e)
        {
            var go = e.Item as GameObject;
            if (go != null)
            {
                e.ItemPresenter.GetComponentInChildren<Text>(true).text = go.name;
                e.ItemPresenter.GetComponentsInChildren<Image>()[4].sprite = Resources.Load<Sprite>("cube");
                if (go.name != "TreeView") //wenn das root treeview gameobject nicht ansonsten die child objekte mit wegbinden
                {
                    // The search includes go itself. For an object carrying LevelEditorObject, a
                    // count above one therefore means at least one descendant also carries it.
                    LevelEditorObject[] childs = go.GetComponentsInChildren<LevelEditorObject>();
                    e.HasChildren = childs.Count() > 1;
                }
            }
        }

        private void OnItemBeginDrag(object sender, ItemArgs e)
        {

        }

        private void OnItemDrop(object sender, ItemDropArgs e)
        {
            if (e.DropTarget == null)
            {
                return;
            }
            // The cast assumes every tree item is a GameObject, as the data binding expects.
            var target = ((GameObject)e.DropTarget).transform; //the drop target of the ItemDropped Event

            if (e.Action == ItemDropAction.SetLastChild)
            {
                for (int i = 0; i < e.DragItems.Length; ++i)
                {
                    var child = ((GameObject)e.DragItems[i]).transform;
                    // With worldPositionStays true, the moved object keeps its world position
                    // while its local transform changes.
                    child.SetParent(target, true);
                    child.SetAsLastSibling();
                }
            }
            else if (e.Action == ItemDropAction.SetNextSibling)
            {
                // Items go in back to front, each placed right after the target, so they end in
                // their dragged order. Example: target at index 2 with A, B dragged; B goes to 3,
                // then A goes to 3 and pushes B to 4.
                for (int i = e.DragItems.Length - 1; i >= 0; --i)
                {
                    var child = ((GameObject)e.DragItems[i]).transform;
                    var targetIndex = target.GetSiblingIndex();
                    if (child.parent != target.parent)
                    {
                        child.SetParent(target.parent, true);
                        child.SetSiblingIndex(targetIndex + 1);
                    }
                    else
                    {
                        var childIndex = child.GetSiblingIndex();
                        // If the child was after the target, it moves to the slot after the
                        // target. If it was before, taking it out shifts the target down by one,
                        // so targetIndex is already right after it. Example: child at 1, target at
                        // 3 gives index 3, just behind the target now at 2.
                        if (targetIndex < childIndex)
                        {
                            child.SetSiblingIndex(targetIndex + 1);
                        }
                        else
                        {
                            child.SetSiblingIndex(targetIndex);
                        }
                    }
                }
            }
            else if (e.Action == ItemDropAction.SetPrevSibling)
            {
                // Items go front to back, each placed just before the target, so each later item
                // lands between the previous one and the target and dragged order is kept.
                for (int i = 0; i < e.DragItems.Length; ++i)
                {
                    var child = ((GameObject)e.DragItems[i]).transform;
                    if (child.parent != target.parent)
                    {
                        child.SetParent(target.parent, true);
                    }

                    var targetIndex = target.GetSiblingIndex();
                    var childIndex = child.GetSiblingIndex();
                    // A child sitting before the target shifts the target down by one when it
                    // leaves, so targetIndex - 1 lands just ahead of it. Example: child 0, target
                    // 3 gives index 2. A freshly re-parented child is appended last, so it takes
                    // targetIndex.
                    if (targetIndex > childIndex)
                    {
                        child.SetSiblingIndex(targetIndex - 1);
                    }
                    else
                    {
                        child.SetSiblingIndex(targetIndex);
                    }
                }
            }
        }

        private void OnItemEndDrag(object sender, ItemArgs e)
        {

        }

        public void CleanLevel()
        {
            // The clearing runs only in the popup's callback, and only when deletion is confirmed.
            LE_GUIInterface.Instance.delegates.ShowPopupConfirmCreateEmptyLevel.Invoke((bool p_isDeleteConfirmed) =>
            {
                if (p_isDeleteConfirmed)
                {
                    dataItems = new System.Collections.Generic.List<GameObject>();
                    ResetTreeView();

                    // Every LevelEditorObject found in the scene has its GameObject destroyed
                    // immediately, after the tree has been emptied.
                    System.Collections.Generic.List<LevelEditorObject> toDestroy = FindObjectsOfType<LevelEditorObject>().ToList();

                    for (int i = 0; i < toDestroy.Count; i++)
                    {
                        DestroyImmediate(toDestroy[i].gameObject);
                    }
                }
            });
        }

        public void RemoveFromList(string name)
        {
            int matchIndex = -1;
            if (dataItems != null)
            {
                // Matching is by name. Every match is removed from the tree view. Only the last
                // matching index is removed from dataItems, and then Items is reassigned so the
                // tree rebinds to the list.
                for (int i = 0; i < dataItems.Count; i++)
                {
                    if (dataItems[i] != null && dataItems[i].name.Equals(name))
                    {
                        matchIndex = i;
                        this.TreeView.Remove(dataItems[i]);
                    }
                }
                if (matchIndex != -1)
                {
                    dataItems.RemoveAt(matchIndex);
                    this.TreeView.Items = dataItems;
                }
            }
        }
    }
}
