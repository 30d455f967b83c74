using Sony.NP;

using Sony.NP.SessionInvitation.Manager;
using Sony.NP.SessionInvitation;
using Sony.NP.Core;
using UnityEngine;
/// <summary>
/// Holds no members or behaviour.
/// </summary>
public class PS5InviteSystem {


}
