// Stand-in for Rewired (Guavaman), namespace Rewired: Player, its controller list, its actions and vibration.
// Buttons and axes return what the host or a test sets with SetButton/SetAxis; a press or release counts as
// "down"/"up" during the frame it was set. Vibration levels are kept per motor.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        public readonly int id;
        public readonly string name;
        public readonly ControllerHelper controllers;

        private readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private readonly Dictionary<string, bool> buttons = new Dictionary<string, bool>();
        private readonly Dictionary<string, int> buttonFrames = new Dictionary<string, int>();
        private readonly Dictionary<int, float> vibration = new Dictionary<int, float>();

        public Player(int id, string name)
        {
            this.id = id;
            this.name = name;
            controllers = new ControllerHelper(this);
        }

        public void SetAxis(string action, float value)
        {
            axes[action] = value;
        }

        public void SetButton(string action, bool pressed)
        {
            if (GetButton(action) != pressed)
            {
                buttonFrames[action] = Time.frameCount;
            }
            buttons[action] = pressed;
        }

        public float GetAxis(string action)
        {
            float value;
            return axes.TryGetValue(action, out value) ? value : 0f;
        }

        public bool GetButton(string action)
        {
            bool value;
            return buttons.TryGetValue(action, out value) && value;
        }

        public bool GetButtonDown(string action)
        {
            return GetButton(action) && ChangedThisFrame(action);
        }

        public bool GetButtonUp(string action)
        {
            return !GetButton(action) && ChangedThisFrame(action);
        }

        private bool ChangedThisFrame(string action)
        {
            int frame;
            return buttonFrames.TryGetValue(action, out frame) && frame == Time.frameCount;
        }

        public void SetVibration(int motorIndex, float motorLevel)
        {
            vibration[motorIndex] = motorLevel;
        }

        public float GetVibration(int motorIndex)
        {
            float value;
            return vibration.TryGetValue(motorIndex, out value) ? value : 0f;
        }

        public void StopVibration()
        {
            vibration.Clear();
        }

        public class ControllerHelper
        {
            private readonly Player owner;
            private readonly List<Controller> controllers = new List<Controller>();

            internal ControllerHelper(Player owner)
            {
                this.owner = owner;
            }

            public IList<Controller> Controllers
            {
                get { return controllers; }
            }

            public IList<Joystick> Joysticks
            {
                get { return controllers.OfType<Joystick>().ToList(); }
            }

            public int joystickCount
            {
                get { return controllers.OfType<Joystick>().Count(); }
            }

            public bool hasKeyboard
            {
                get { return controllers.OfType<Keyboard>().Any(); }
            }

            public bool hasMouse
            {
                get { return controllers.OfType<Mouse>().Any(); }
            }

            public Mouse Mouse
            {
                get { return controllers.OfType<Mouse>().FirstOrDefault(); }
            }

            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (removeFromOtherPlayers)
                {
                    foreach (Player player in ReInput.players.AllPlayers)
                    {
                        if (player != owner)
                        {
                            player.controllers.controllers.Remove(controller);
                        }
                    }
                }
                if (!controllers.Contains(controller))
                {
                    controllers.Add(controller);
                }
            }

            public void ClearControllersOfType(ControllerType controllerType)
            {
                controllers.RemoveAll(c => c.type == controllerType);
            }
        }
    }
}
