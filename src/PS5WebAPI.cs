/*
 * Component holding a static notification callback that takes a string, and a Kick enum with the
 * values Game, Room and LevelSelect.
 */
using System;
using Newtonsoft.Json;
using Photon.Realtime;
using UnityEngine;
using Biped;
using DG.Tweening;
using UnityEngine.SceneManagement;
using BehaviorDesigner.Runtime;

public class PS5WebAPI : MonoBehaviour
{
    public static Action<string> OnNotificationEvent;

    public enum Kick
    {
        Game,
        Room,
        LevelSelect
    }
}
