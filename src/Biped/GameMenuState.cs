/*
 * Keeps a stack of UI node states for one menu state. Pushing a node checks that it is valid and
 * not already present, attaches it to this menu state and enters it. Popping or removing a node
 * exits it, and leaving the menu state exits every node in push order and then empties the stack.
 * Update ticks the nodes from top to bottom, and the top node's menu type can be recorded and read
 * back later.
 */
using System.Collections.Generic;

namespace Biped
{
    public abstract class GameMenuState
    {
        /// <summary>
        /// The list is a stack whose last element is the top, as GetTopUINodeState and
        /// PopMenuNodeState read it.
        /// </summary>
        List<GameUINodeState> curNodeStateList = new List<GameUINodeState>();
        private MenuUINodeState preStateType;
        private bool bShowGameCmd;

        public abstract GameMenuStateType mainMenuState { get; }

        public virtual void Update() {
            // Iterating from the end means a node that removes itself during its Update does not
            // shift the entries still to be visited.
            for (int i = curNodeStateList.Count - 1; i >= 0; i--) {
                curNodeStateList[i].Update();
            }
        }

        public virtual void EnterState(GameMenuStateType state) {
        }

        public virtual void ExitState() {
            for (int i = 0; i < curNodeStateList.Count; i++) {
                curNodeStateList[i].ExitState();
            }
            curNodeStateList.Clear();
        }

        public virtual void AddSubState(GameUINodeState subState) {
            // Invalid or already-present nodes are ignored, so pushing the same node twice neither
            // duplicates it nor re-enters it; it is added before EnterState, so it is already the
            // top when it enters.
            if (subState.IsValidate() && !curNodeStateList.Contains(subState)) {
                curNodeStateList.Add(subState);
                subState.SetGameMenuState(this);
                subState.EnterState();
            }
        }

        public virtual void RemoveSubState(GameUINodeState subState) {
            if (curNodeStateList.Contains(subState)) {
                subState.ExitState();
                curNodeStateList.Remove(subState);
            }
        }

        public GameUINodeState GetTopUINodeState() {
            if (curNodeStateList.Count > 0) {
                return curNodeStateList[curNodeStateList.Count - 1];
            }
            return null;
        }

        public bool IsMenuNodeStateExist(MenuUINodeState nodeState)
        {
            for (int i = 0; i < curNodeStateList.Count; i++)
            {
                if (curNodeStateList[i].menuNodeState == nodeState)
                {
                    return true;
                }
            }
            return false;
        }

        public void PopMenuNodeState()
        {
            if (curNodeStateList.Count > 0)
            {
                int lastIndex = curNodeStateList.Count - 1;
                curNodeStateList[lastIndex].ExitState();
                curNodeStateList.RemoveAt(lastIndex);
            }
        }

        public void RecordCurNodeState() {
            if (curNodeStateList.Count > 0) { 
                int lastIndex = curNodeStateList.Count - 1;
                // Only the top node's enum value is stored; with an empty stack the earlier record
                // is left unchanged.
                preStateType = curNodeStateList[lastIndex].menuNodeState;
            }
        }

        public MenuUINodeState GetPreTopMenuUiNodeState()
        {
            // Returns the default enum value until RecordCurNodeState has found a node at least
            // once.
            return preStateType;
        }

        public void PushMenuNodeState(GameUINodeState state)
        {
            this.AddSubState(state);
        }

        public int GetUINodeStateCount()
        {
            return curNodeStateList.Count;
        }
    }
}
