/*
 * Owns the dialog canvas and a pool of bubble dialog objects keyed by component type, and routes
 * network show and hide messages to scene handlers. Init instantiates the canvas, registers each
 * dialog type's prefab and warms the pool with one inactive instance per type. After that, Require
 * hands out an inactive pooled object or instantiates a new one, and Reclaim deactivates it for
 * reuse. RegisterHandler numbers the scene's overlay, hint and object handlers with packed IDs,
 * which the static message handlers decode to find the target handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped {
[GameMessageSink]
public class DialogSystem : MonoBehaviour
{
    public static DialogSystem Instance;

    [NonSerialized]
    public Transform rootTrans;
    [NonSerialized]
    public OverlayBubbleDialogHandler overlayDialogHandler;    //Maximum only one overlay widget bubble.
    [NonSerialized]
    public HintBubbleDialogHandler hintDialogHandler;    //The equipment prompt has only one column.
    /// <summary>
    /// Filled by RegisterHandler in the order GetComponentsInChildren returns them. A handler's
    /// position is packed into its ID, so an ID names the same handler on each side only when the
    /// hierarchy order matches.
    /// </summary>
    OverlayBubbleDialogHandler [] allOverlayHandlers;
    HintBubbleDialogHandler [] allhintHandlers;
    ObjectBubbleDialogHandler [] allobjhandlers;
    Dictionary<System.Type, List<GameObject>> pool = new Dictionary<System.Type, List<GameObject>>();   //Any dialog boxes that are instantiated.
    Dictionary<System.Type, GameObject> dialogPrefabLookup = new Dictionary<System.Type, GameObject>();    //All dialog prefabs for initialization.

    public const string DIRECTORY_DIALOGCANVAS   = "Prefab/UI/Dialog/DialogCanvas";

    /// <summary>
    /// Must run before any Require, because Require reads dialogPrefabLookup. Registering the same
    /// type twice would make Dictionary.Add throw.
    /// </summary>
    public void Init(Transform root) {
        GameObject canvas = GameObject.Instantiate(Resources.Load(DIRECTORY_DIALOGCANVAS) as GameObject,root);
        rootTrans = canvas.transform;

        overlayDialogHandler = canvas.GetComponent<OverlayBubbleDialogHandler>();
        overlayDialogHandler.Init();

        hintDialogHandler = canvas.GetComponent<HintBubbleDialogHandler>();
        hintDialogHandler.Init();

        //dialog prefab lookup
        GameObject candidate =  Resources.Load("Prefab/UI/Dialog/IconBubbleDialog") as GameObject;
        dialogPrefabLookup.Add(typeof(IconBubbleDialog),candidate);
        candidate =  Resources.Load("Prefab/UI/Dialog/ObjectBubbleDialog") as GameObject;
        dialogPrefabLookup.Add(typeof(ObjectBubbleDialog),candidate);
        candidate =  Resources.Load("Prefab/UI/Dialog/ExpressBubbleDialog") as GameObject;
        // ChatBubbleDialog is served by the ExpressBubbleDialog prefab.
        dialogPrefabLookup.Add(typeof(ChatBubbleDialog),candidate);
        candidate =  Resources.Load("Prefab/UI/Dialog/LimbHintDialog") as GameObject;
        dialogPrefabLookup.Add(typeof(LimbHintBubbleDialog),candidate);
        candidate =  Resources.Load("Prefab/UI/Dialog/LimbCountBubbleDialog") as GameObject;
        dialogPrefabLookup.Add(typeof(LimbCountBubbleDialog),candidate);
        candidate =  Resources.Load("Prefab/UI/Dialog/CheckMarkBubbleDialog") as GameObject;
        dialogPrefabLookup.Add(typeof(CheckMarkBubbleDialog),candidate);

        //instantiate and cache here
        var iconBubbleDialog = Require<IconBubbleDialog>();
        var objBubbleDialog = Require<ObjectBubbleDialog>();
        var expBubbleDialog = Require<ChatBubbleDialog>();
        var limbBubbleDialog = Require<LimbHintBubbleDialog>();
        var neoBubbleDialog = Require<LimbCountBubbleDialog>();
        var checkBubbleDialog = Require<CheckMarkBubbleDialog>();
        Reclaim(iconBubbleDialog);
        Reclaim(objBubbleDialog);
        Reclaim(expBubbleDialog);
        Reclaim(limbBubbleDialog);
        Reclaim(neoBubbleDialog);
        Reclaim(checkBubbleDialog);
    }
    public void RegisterHandler(Transform root)
    {
        allOverlayHandlers= root.gameObject.GetComponentsInChildren<OverlayBubbleDialogHandler>();
        for(int i=0;i<allOverlayHandlers.Length;i++)
        {
            // The type goes in the upper 16 bits and position plus one in the lower 16. For i = 2
            // the low bits are 3, and the message handlers recover the index as (3 & 65535) - 1 =
            // 2. The +1 keeps the low bits of every registered ID nonzero.
            allOverlayHandlers[i].handlerID=(int)DialogType.Ovelay<<16 | (65535 & (i+1));
        }

        allhintHandlers= root.gameObject.GetComponentsInChildren<HintBubbleDialogHandler>();
        for(int i=0;i<allhintHandlers.Length;i++)
        {
            allhintHandlers[i].handlerID=(int)DialogType.Hint<<16 | (65535 & (i+1));
        }

        allobjhandlers= root.gameObject.GetComponentsInChildren<ObjectBubbleDialogHandler>();
        for(int i=0;i<allobjhandlers.Length;i++)
        {
            allobjhandlers[i].handlerID=(int)DialogType.Object<<16 | (65535 & (i+1));
        }
    }

    [GameMessageHandler(NetMsgId.DialogHide)]
    public static void OnDialogHideMsg(NetHost svr, Message msg)
    {
        DialogHideMessage data=msg as DialogHideMessage;
        if(data!=null&&Instance)
        {
            // An ID whose type or index matches no registered handler, such as an unset ID of 0
            // (index -1), is logged instead of used as an array index.
            int type=data.handleID>>16;
            int index=(data.handleID&65535) -1;
            if(type==(int)DialogType.Ovelay && index <Instance.allOverlayHandlers.Length && index >=0)
            {
                Instance.allOverlayHandlers[index].Hide();
            }
            else if(type==(int)DialogType.Hint&& index <Instance.allhintHandlers.Length && index >=0)
            {
                Instance.allhintHandlers[index].Hide();
            }
            else if(type==(int)DialogType.Object&& index <Instance.allobjhandlers.Length && index >=0)
            {
                Instance.allobjhandlers[index].Hide();
            }
            else
            {
                Logger.LogError("hide err not find dialog handler "+type +" "+index);
            }
        }
    }

    [GameMessageHandler(NetMsgId.DialogShow)]
    public static void OnDialogShowMsg(NetHost svr, Message msg)
    {
        DialogShowMessage data=msg as DialogShowMessage;
        if(data!=null&&Instance)
        {
            // Uses the same decoding as OnDialogHideMsg. The whole message is passed on so the
            // handler can read its content, interval and shake flag.
            int type=data.handleID>>16;
            int index=(data.handleID&65535) -1;
            if(type==(int)DialogType.Ovelay && index <Instance.allOverlayHandlers.Length && index >=0)
            {
                Instance.allOverlayHandlers[index].DisplayText(data);
            }
            else if(type==(int)DialogType.Hint&& index <Instance.allhintHandlers.Length && index >=0)
            {
                Instance.allhintHandlers[index].DisplayText(data);
            }
            else if(type==(int)DialogType.Object&& index <Instance.allobjhandlers.Length && index >=0)
            {
                Instance.allobjhandlers[index].DisplayText(data);
            }
            else
            {
                Logger.LogError("show err not find dialog handler "+type +" "+index);
            }
        }
    }

    /// <summary>
    /// Searches the pool list for exactly T and reactivates the first inactive object. If none is
    /// free, it instantiates T's prefab under Instance.rootTrans and adds it to the list. A type
    /// with no prefab entry makes the dictionary indexer throw KeyNotFoundException.
    /// </summary>
    public T Require<T>() where T : MonoBehaviour
    {
        Type type= typeof(T);
        T candidate = default(T);
        if(pool.ContainsKey(type))
        {
            for (int i = 0; i < pool[type].Count; i++)
            {
                // An object counts as free when it is inactive, which is the state Reclaim leaves
                // it in.
                if(pool[type][i].gameObject.activeInHierarchy==false)
                {
                    pool[type][i].gameObject.SetActive(true);
                    candidate = pool[type][i].gameObject.GetComponent<T>();
                    break;
                }
            }
        }
        // This uses Unity's object truth test, so a null component means nothing free was found.
        if (!candidate)
        {
            //this type list not exist
            if(pool.ContainsKey(type)==false)
            {
                pool.Add(type,new List<GameObject>());
            }
            GameObject dialogObject = GameObject.Instantiate<GameObject>(dialogPrefabLookup[type], Instance.rootTrans);
            dialogObject.SetActive(true);
            candidate = dialogObject.GetComponent<T>();
            pool[type].Add(dialogObject);
        }
        return candidate;
    }
    /// <summary>
    /// Only deactivates the object. It stays in its pool list and is returned by a later Require of
    /// the same type.
    /// </summary>
    public void Reclaim<T>(T candidate) where T : MonoBehaviour {
        candidate.gameObject.SetActive(false);
    }

    /// <summary>
    /// Drops the references to the handlers, pooled objects and prefabs without destroying any of
    /// them. Init has to run again before Require can work.
    /// </summary>
    public void OnLevelDestroy()
    {
        overlayDialogHandler = null;
        hintDialogHandler = null;
        pool.Clear();
        dialogPrefabLookup.Clear();
    }
}
}
