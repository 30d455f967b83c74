/*
 * Shows a popup when a Rewired controller is about to disconnect and hides it when a controller
 * connects, logging the leaving controller's name, id and type. OnDestroy detaches the three
 * handlers from the ReInput events.
 */
using Rewired;
using UnityEngine;

public class GamepadDisconnectedHandler : MonoBehaviour
{
    [SerializeField] private GameObject m_GamepadDisconectedPopup = null;

    private void Awake()
    {
    }

    private void OnControllerConnected(ControllerStatusChangedEventArgs args)
    {
        m_GamepadDisconectedPopup.SetActive(false);
    }

    private void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
    {
        
    }

    private void OnControllerPreDisconnect(ControllerStatusChangedEventArgs args) {
        m_GamepadDisconectedPopup.SetActive(true);
        Debug.Log("A controller is being disconnected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);
    }

    private void OnDestroy()
    {
        // Unsubscribing on destroy keeps the static ReInput events from calling into a destroyed
        // component.
        ReInput.ControllerConnectedEvent -= OnControllerConnected;
        ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
        ReInput.ControllerPreDisconnectEvent -= OnControllerPreDisconnect;
    }
}
