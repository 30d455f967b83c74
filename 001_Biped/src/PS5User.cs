using Sony.NP;
using Sony.NP.Core;
using Sony.NP.Internal;
using Sony.NP.Profile;
using Sony.NP.Profile.Avatar;
using UnityEngine;
using Sony.NP.Auth;

/// <summary>
/// Holds no members or behaviour.
/// </summary>
public class PS5User
{
}
