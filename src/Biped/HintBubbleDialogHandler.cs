/*
 * Connects one hint bubble dialog to the network. Show and hide calls act on the local dialog, and
 * on the server they are broadcast with this handler's packed ID, so DialogSystem on each client
 * can route them to its matching handler.
 */
using UnityEngine;

namespace Biped {
public class HintBubbleDialogHandler : MonoBehaviour
{
    public int handlerID;
    public HintBubbleDialog dialog;

    public void Init(){
        // Registers this handler as DialogSystem's single hint handler. This is separate from the
        // ID that RegisterHandler assigns.
        DialogSystem.Instance.hintDialogHandler=this;
    }

    void Show()
    {
         dialog.Show();
    }

    public void Hide()
    {
         dialog.Hide();
        if(Game.isServer)
        {
            DialogHideMessage message=Message.CreateMessage(NetMsgId.DialogHide) as DialogHideMessage;
            message.handleID=handlerID;
            GameNetWorkSystem.BroadcastMessage(message);
        }
    }

    public void DisplayText(string content, float targetCharDisplayInterval = 0, bool targetShakeTag = false)
    {
        Show();
        // The key is localized only for local display. The raw key is broadcast, so each receiver
        // localizes it for itself. An interval of 0 is raised to 0.0001 by the dialog.
        dialog.DisplayText(SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString(content) , targetCharDisplayInterval, targetShakeTag);
        // A registered ID always has nonzero low bits, so 0 means RegisterHandler has not assigned
        // one. The server would then broadcast an ID no client can resolve.
        if(handlerID==0)
        {
            Logger.LogError("please register dialog handler  first",gameObject);
        }

        if(Game.isServer)
        {
            DialogShowMessage message=Message.CreateMessage(NetMsgId.DialogShow) as DialogShowMessage;
            message.handleID=handlerID;
            message.content=content;
            message.displayInterval=targetCharDisplayInterval;
            message.shakeTag=targetShakeTag;
            GameNetWorkSystem.BroadcastMessage(message);
        }
    }
    /// <summary>
    /// Used by DialogSystem.OnDialogShowMsg. It forwards to the overload above, which localizes the
    /// content and rebroadcasts only when Game.isServer.
    /// </summary>
    public void DisplayText(DialogShowMessage show)
    {
        Show();
        DisplayText(show.content , show.displayInterval, show.shakeTag);
    }

}
}
