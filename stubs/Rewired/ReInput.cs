// Stand-in for Rewired (Guavaman), namespace Rewired: ReInput, the entry point that lists players and
// controllers and raises the controller connection events. The host or a test adds players and joysticks and
// raises the events; the keyboard and the mouse are always there.
using System;
using System.Collections.Generic;

namespace Rewired
{
    public static class ReInput
    {
        public static bool isReady = true;

        public static readonly PlayerHelper players = new PlayerHelper();
        public static readonly ControllerHelper controllers = new ControllerHelper();

        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        public static void Connect(Joystick joystick)
        {
            controllers.Joysticks.Add(joystick);
            ControllerConnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(joystick));
        }

        public static void Disconnect(Joystick joystick)
        {
            var args = new ControllerStatusChangedEventArgs(joystick);
            ControllerPreDisconnectEvent?.Invoke(args);
            controllers.Joysticks.Remove(joystick);
            foreach (Player player in players.AllPlayers)
            {
                player.controllers.Controllers.Remove(joystick);
            }
            joystick.isConnected = false;
            ControllerDisconnectedEvent?.Invoke(args);
        }

        public class PlayerHelper
        {
            public readonly List<Player> Players = new List<Player>();

            public IList<Player> AllPlayers
            {
                get { return Players; }
            }

            public int playerCount
            {
                get { return Players.Count; }
            }

            public Player GetPlayer(int playerId)
            {
                return Players.Find(p => p.id == playerId);
            }
        }

        public class ControllerHelper
        {
            public readonly List<Joystick> Joysticks = new List<Joystick>();
            public readonly Keyboard Keyboard = new Keyboard { name = "Keyboard" };
            public readonly Mouse Mouse = new Mouse { name = "Mouse" };
            public Controller lastActiveController;

            public ControllerHelper()
            {
                lastActiveController = Keyboard;
            }

            public int joystickCount
            {
                get { return Joysticks.Count; }
            }

            public Controller GetLastActiveController()
            {
                return lastActiveController;
            }
        }
    }
}
