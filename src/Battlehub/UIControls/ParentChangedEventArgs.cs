/*
 * Carries the previous and new parent TreeViewItem of a re-parented tree item, both fixed at
 * construction and read-only afterwards.
 */
using System;
using UnityEngine;

namespace Battlehub.UIControls
{
    public class ParentChangedEventArgs : EventArgs
    {
        public TreeViewItem OldParent
        {
            get;
            private set;
        }

        public TreeViewItem NewParent
        {
            get;
            private set;
        }

        public ParentChangedEventArgs(TreeViewItem oldParent, TreeViewItem newParent)
        {
            OldParent = oldParent;
            NewParent = newParent;
        }
    }
}
