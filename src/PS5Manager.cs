/*
 * Component with a static instance reference, a static PremiumZone flag and an avatar image
 * assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Biped;
using Photon.Realtime;
using UnityEngine.UI;

public class PS5Manager : MonoBehaviour
{
    public static PS5Manager I;

    public static bool PremiumZone;
    
    [SerializeField] RawImage m_Avatar;
}
