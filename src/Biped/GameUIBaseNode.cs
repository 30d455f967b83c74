/*
 * Base behaviour for a menu's root UI object, holding its child nodes and a table of event
 * handlers. While the node is visible, UpdateMenuCore first routes input: to the focused child if
 * it is visible, otherwise to visible children in list order until one handles it, and finally to
 * FireInputEvent. It then runs logic on the children and on UpdateMenu. InitMenu collects the
 * children and the Animator used for transitions. InitShowMenu makes the node visible and
 * registers the data-setting handler, and DisposeMenu hides it and drops all handlers.
 */
using UnityEngine;
using System.Collections.Generic;
using Biped;
using DG.Tweening;

namespace Biped
{
    // the ui node in menu (serve for every sub-menu)
    public abstract class GameUIBaseNode : MonoBehaviour
    {
        // interface
        public abstract GameMenuType menuType{get;}

        private GameUIChildNode focusChild;

        /// <summary>
        /// Filled by InitMenu from the same GameObject; GameMenuTransition reads it to fire the
        /// Open and Close triggers.
        /// </summary>
        [System.NonSerialized]
        public Animator transitionAnim;
        // child ui-node
        protected List<GameUIChildNode> listUiChildNodes = new List<GameUIChildNode>();

        /// <summary>
        /// Starts true, so input and logic run even before InitShowMenu; DisposeMenu sets it to
        /// false.
        /// </summary>
        private bool bVisible=true;

        private const int evtCount = 8;
        /// <summary>
        /// Maps each event type to one delegate; RegisterMenuEvent combines multiple handlers for
        /// the same type into it.
        /// </summary>
        InstanceDataDictionary<MenuEventType, HandleEventMessage> dicEvtData = new InstanceDataDictionary<MenuEventType, HandleEventMessage>(evtCount);

        private bool UpdateInputEventHandle(){

            bool isEventHandled = false;

            if (bVisible){

                // A visible focused child takes all input, and other children are skipped even
                // when it does not handle the event.
                if (focusChild != null && focusChild.IsVisible())
                {
                    isEventHandled = focusChild.HandleInputEventCore();
                } else {
                    for(int i = 0; i < listUiChildNodes.Count; i ++) {

                        if (!listUiChildNodes[i].IsVisible())
                            continue;

                        // Invisible children are skipped, and the first visible child in list
                        // order that returns true stops the search.
                        isEventHandled = listUiChildNodes[i].HandleInputEventCore();
                        
                        if (isEventHandled){
                            break;
                        }
                    }
                }

                // The node's own input handler runs only when no child has handled the event.
                if (!isEventHandled) {
                    isEventHandled = FireInputEvent();
                }
            }

            return isEventHandled;
        }

        private void UpdateMenuLogic(){

            if (bVisible){

                // Logic runs on every child, whether or not that child is visible.
                for(int i = 0; i < listUiChildNodes.Count; i ++) {
                    listUiChildNodes[i].UpdateMenuLogicCore();
                }

                UpdateMenu();
            }
        }

        public bool UpdateMenuCore(){

            // Input is handled before logic, so this frame's logic sees any changes the input
            // made.
            bool isEvtHandled = UpdateInputEventHandle();

            UpdateMenuLogic();

            return isEvtHandled;
        }
        // Methods
        public virtual void InitMenu() {

            // Clearing first lets InitMenu be called again without duplicating entries.
            listUiChildNodes.Clear();
            // Passing true also collects inactive children anywhere below this object, not only
            // its direct children.
            GameUIChildNode[] allNode = GetComponentsInChildren<GameUIChildNode>(true);

            for(int i = 0; i < allNode.Length; i ++) {
                listUiChildNodes.Add(allNode[i]);
            }

            // This is null when the object has no Animator; GameMenuTransition then skips the
            // animations and switches immediately.
            transitionAnim = GetComponent<Animator>();
        }

        protected virtual void UpdateMenu() {
        }

        protected virtual bool FireInputEvent() {
            return false;
        }

        public virtual bool CanAcceptClose()
        {
            return true;
        }
        public virtual void DoCloseMenu()
        {
            gameObject.SetActive(false);
        }
        // 切入子状态调用
        public virtual void InitShowMenu() {

            bVisible = true;

            // Each call adds another handler, so calling this twice without DisposeMenu makes
            // HandleDataSettingEvent run twice per event.
            RegisterMenuEvent(MenuEventType.Evt_Data_Setting,
                new HandleEventMessage(this.HandleDataSettingEvent));
        }
        // 淡出自己状态时调用
        public virtual void DisposeMenu() {
            bVisible  = false;

            // Removes every registered handler, including ones registered by subclasses.
            ClearMenuEvent();
        }

        public virtual void AddChildUINode(GameUIChildNode uiNode)
        {
            if (!listUiChildNodes.Contains(uiNode))
            {
                listUiChildNodes.Add(uiNode);
            }
        }

        public virtual void RemoveChildUINode(GameUIChildNode uiNode)
        {
            if (listUiChildNodes.Contains(uiNode))
            {
                listUiChildNodes.Remove(uiNode);
            }
          
        }

        public virtual void ShowChildNodeByChildType(ChildMenuType type)
        {

            // Every child of the matching type is shown, not only the first one.
            for (int i = 0; i < listUiChildNodes.Count; i++)
            {
                if (listUiChildNodes[i].menuType == type)
                {
                    listUiChildNodes[i].gameObject.SetActive(true);
                    listUiChildNodes[i].InitShowMenu();
                    listUiChildNodes[i].SetVisible(true);
                }
            }
        }

        public virtual void HideChildNodeByChildType(ChildMenuType type) {
            
            for(int i = 0; i < listUiChildNodes.Count; i ++) {
                if (listUiChildNodes[i].menuType == type) {
                    // The reverse of the show order: exit logic runs while the object is still
                    // active, and the object is deactivated last.
                    listUiChildNodes[i].ExitHideMenu();
                    listUiChildNodes[i].SetVisible(false);
                    listUiChildNodes[i].gameObject.SetActive(false);
                }
            }
        }

        public virtual void HideAllChildNode(){
            for(int i = 0; i < listUiChildNodes.Count; i ++) {

                listUiChildNodes[i].ExitHideMenu();
                listUiChildNodes[i].SetVisible(false);
                listUiChildNodes[i].gameObject.SetActive(false);
            }
        }

        public virtual bool IsVisible(){
            return this.bVisible;
        }

        public virtual void ClearMenuEvent(){
            int nCount = dicEvtData.GetListLength();
            for (int i = 0; i < nCount; i++){
                HandleEventMessage param = dicEvtData.GetValueDataByIndex(i);
            }
            dicEvtData.ClearData();
        }

        public virtual void RegisterMenuEvent(MenuEventType evt, HandleEventMessage param)
        {
            // For a known event type, the new handler is combined onto the stored delegate so that
            // all handlers run in registration order.
            int nIndex = dicEvtData.FindInsData(evt);
            if(nIndex >= 0)
            {
                HandleEventMessage msg = dicEvtData.GetValueDataByIndex(nIndex);
                if(msg == null)
                    msg = new HandleEventMessage(param);
                
                msg += param;
                dicEvtData.SetValueDataByIndex(nIndex, msg);
            }
            else
            {
                HandleEventMessage msg = new HandleEventMessage(param);
                dicEvtData.AddInsData(evt, msg);
            }
        }

        public virtual void SendMenuEvent(MenuEventType evt, int nParam, string strParam){
            int nIndex = dicEvtData.FindInsData(evt);
            if(nIndex >= 0){
                HandleEventMessage param = dicEvtData.GetValueDataByIndex(nIndex);

                // Unknown event types are ignored; otherwise every combined handler receives the
                // event type and both parameters.
                if(param.GetInvocationList().Length != 0){
                    param(evt, nParam, strParam);
                }
            }
        }

        public GameUIChildNode GetChildNodeByChildType(ChildMenuType type) {
            for(int i = 0; i < listUiChildNodes.Count; i ++) {
                if (listUiChildNodes[i].menuType == type) {
                    return listUiChildNodes[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike HideChildNodeByChildType, only the first match is deactivated, and ExitHideMenu
        /// and SetVisible are not called.
        /// </summary>
        public void CloseChildNodeByChildType(ChildMenuType type) {

            for(int i = 0; i < listUiChildNodes.Count; i ++) {
                if (listUiChildNodes[i].menuType == type) {
                    listUiChildNodes[i].gameObject.SetActive(false);
                    return;
                }
            }
        }

        public GameUIChildNode GetChildNodeByIndex(int index){
            // An index out of range returns null instead of throwing.
            if(index >= 0 && index < listUiChildNodes.Count)
                return listUiChildNodes[index];

            return null;
        }

        public virtual void HandleDataSettingEvent(MenuEventType evtType, int nParam, string strParam){
        }
    }
}
