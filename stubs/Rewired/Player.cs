// Stand-in for Rewired (Guavaman), namespace Rewired: Player, its controller list, its actions and vibration.
// No device is read: every button reads as not pressed and every axis as 0. Vibration levels are kept per motor.
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    public class Player
    {
        public readonly int id;
        public readonly string name;
        public readonly ControllerHelper controllers;

        private readonly Dictionary<int, float> vibration = new Dictionary<int, float>();

        public Player(int id, string name)
        {
            this.id = id;
            this.name = name;
            controllers = new ControllerHelper(this);
        }

        public float GetAxis(string action)
        {
            return 0f;
        }

        public bool GetButton(string action)
        {
            return false;
        }

        public bool GetButtonDown(string action)
        {
            return false;
        }

        public bool GetButtonUp(string action)
        {
            return false;
        }

        public void SetVibration(int motorIndex, float motorLevel)
        {
            vibration[motorIndex] = motorLevel;
        }

        // No motor runs here, so nothing stops after the duration.
        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
            SetVibration(motorIndex, motorLevel);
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
