/*
 * Exposes three static Action hooks that any code may assign or invoke.
 */
using System;
using UnityEngine;

public class XBoxUser : MonoBehaviour
{
    public static Action OnGametagUpdated;
    public static Action OnAvatarUpdated;
    public static Action OnLogout;
}
