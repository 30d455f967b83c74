/*
 * Bundles a UI notification type with up to three optional arguments, which default to null.
 */
using UnityEngine;

public class UINoitfyParam {
	public UINotifyType notifyType;
	private object param1;
	private object param2;
	private object param3 ;

	public UINoitfyParam(UINotifyType type ,object arg1 = null , object arg2 = null ,object arg3 = null )
	{
		param1 = arg1;
		param2 = arg2;
		param3 = arg3 ;
		notifyType = type ;	
	}

}
