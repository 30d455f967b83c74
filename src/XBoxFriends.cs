/*
 * A Unity component carrying one static flag shared across all instances.
 */
using UnityEngine;

public class XBoxFriends : MonoBehaviour
{
    public static bool SentSilentInvitation;
}
