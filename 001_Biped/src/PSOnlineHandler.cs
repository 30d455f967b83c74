using UnityEngine;

using Unity.Collections;

using Resolve.RTM.Types;
using Resolve.RTM;

using Resolve.VoiceChat;
using Resolve.VoiceChat.Types;

using Transceive.GS2;
using Transceive.GS2.Types;

using BehaviorDesigner.Runtime.Tasks;
using Biped;
using Photon.Pun;
using Slate;


/// <summary>
/// Holds only a static instance field.
/// </summary>
public class PSOnlineHandler : MonoBehaviour
{
    /// <summary>
    /// Nothing shown here assigns this field, so it stays null unless set elsewhere.
    /// </summary>
    public static PSOnlineHandler Instance;
}
