// Stand-in for Battlehub UIControls (namespace Battlehub.UIControls): TreeView, TreeViewItem, the item event
// arguments and ItemDropAction. Nothing is drawn. The tree holds its items; Add/Remove change them and setting
// SelectedItem raises SelectionChanged. The other events are raised by whoever drives the tree.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battlehub.UIControls
{
    public enum ItemDropAction
    {
        None,
        SetLastChild,
        SetPrevSibling,
        SetNextSibling
    }

    public class TreeViewItem : MonoBehaviour
    {
    }

    public class ItemArgs : EventArgs
    {
        public object[] Items { get; private set; }

        public ItemArgs(object[] items)
        {
            Items = items;
        }
    }

    public class ItemsRemovedArgs : EventArgs
    {
        public object[] Items { get; private set; }

        public ItemsRemovedArgs(object[] items)
        {
            Items = items;
        }
    }

    /// <summary>
    /// Carries only NewItems, whereas Battlehub's SelectionChangedArgs also gives the deselected
    /// items as OldItems.
    /// </summary>
    public class SelectionChangedArgs : EventArgs
    {
        public object[] NewItems { get; private set; }

        public SelectionChangedArgs(object[] newItems)
        {
            NewItems = newItems;
        }
    }

    public class ItemExpandingArgs : EventArgs
    {
        public object Item { get; private set; }
        public IEnumerable Children { get; set; }

        public ItemExpandingArgs(object item)
        {
            Item = item;
        }
    }

    public class TreeViewItemDataBindingArgs : EventArgs
    {
        public object Item { get; set; }
        public GameObject ItemPresenter { get; set; }
        public bool HasChildren { get; set; }
    }

    public class ItemDropArgs : EventArgs
    {
        public object[] DragItems { get; private set; }
        public object DropTarget { get; private set; }
        public ItemDropAction Action { get; private set; }

        public ItemDropArgs(object[] dragItems, object dropTarget, ItemDropAction action)
        {
            DragItems = dragItems;
            DropTarget = dropTarget;
            Action = action;
        }
    }

    public class ItemDropCancelArgs : ItemDropArgs
    {

        public ItemDropCancelArgs(object[] dragItems, object dropTarget, ItemDropAction action)
            : base(dragItems, dropTarget, action)
        {
        }
    }

    public class TreeView : MonoBehaviour
    {
        public event EventHandler<TreeViewItemDataBindingArgs> ItemDataBinding;
        public event EventHandler<SelectionChangedArgs> SelectionChanged;
        public event EventHandler<ItemsRemovedArgs> ItemsRemoved;
        public event EventHandler<ItemExpandingArgs> ItemExpanding;
        public event EventHandler<ItemArgs> ItemBeginDrag;
        public event EventHandler<ItemDropCancelArgs> ItemBeginDrop;
        public event EventHandler<ItemDropArgs> ItemDrop;
        public event EventHandler<ItemArgs> ItemEndDrag;
        public event EventHandler<ItemArgs> ItemDoubleClick;

        private readonly List<object> items = new List<object>();
        private object selectedItem;

        public IEnumerable Items
        {
            get { return items; }
            set
            {
                items.Clear();
                if (value != null)
                {
                    foreach (object item in value)
                    {
                        items.Add(item);
                    }
                }
            }
        }

        public object SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (Equals(selectedItem, value))
                {
                    return;
                }
                selectedItem = value;
                object[] newItems = value == null ? new object[0] : new[] { value };
                SelectionChanged?.Invoke(this, new SelectionChangedArgs(newItems));
            }
        }

        public void Add(object item)
        {
            items.Add(item);
        }

        public void Remove(object item)
        {
            items.Remove(item);
            if (Equals(selectedItem, item))
            {
                SelectedItem = null;
            }
        }
    }
}
