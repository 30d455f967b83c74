// Stand-in for Rewired (Guavaman), namespace Rewired: controllers (Controller, Joystick, Keyboard, Mouse),
// ControllerType and ControllerStatusChangedEventArgs. No device is read: each controller keeps the values it
// was made with (ReInput makes the keyboard and the mouse), so it is never active and the mouse never moves.
using System;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard,
        Mouse,
        Joystick,
        Custom
    }

    public abstract class Controller
    {
        public int id;
        public string name;
        public bool isConnected = true;
        public Guid hardwareTypeGuid;
        public Guid deviceInstanceGuid = Guid.NewGuid();
        public double lastTimeActive;

        public abstract ControllerType type { get; }

        public double GetLastTimeActive()
        {
            return lastTimeActive;
        }
    }

    public class Joystick : Controller
    {
        public override ControllerType type
        {
            get { return ControllerType.Joystick; }
        }
    }

    public class Keyboard : Controller
    {
        public override ControllerType type
        {
            get { return ControllerType.Keyboard; }
        }
    }

    public class Mouse : Controller
    {
        public Vector2 screenPosition;

        public override ControllerType type
        {
            get { return ControllerType.Mouse; }
        }
    }

    public class ControllerStatusChangedEventArgs : EventArgs
    {
        public readonly Controller controller;

        public ControllerStatusChangedEventArgs(Controller controller)
        {
            this.controller = controller;
        }

        public string name
        {
            get { return controller.name; }
        }

        public int controllerId
        {
            get { return controller.id; }
        }

        public ControllerType controllerType
        {
            get { return controller.type; }
        }
    }
}
