// Stand-in for Rewired (Guavaman), namespace Rewired: ReInput, the entry point that lists players and
// controllers and holds the controller connection events. No joystick connects, so the events are never
// raised; the keyboard and the mouse are always there.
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
