// Stand-in for Rewired (Rewired): ReInput, controllers (keyboard, mouse, joysticks with vibration) and connection events.
using System;
using System.Collections.Generic;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard,
        Mouse,
        Joystick
    }

    public class Controller
    {
        public int id;
        public string name;
        public ControllerType type;
        public Guid hardwareTypeGuid;

        public Controller(int id, string name, ControllerType type, Guid hardwareTypeGuid)
        {
            this.id = id;
            this.name = name;
            this.type = type;
            this.hardwareTypeGuid = hardwareTypeGuid;
        }

        public override string ToString() { return name; }
    }

    public class Joystick : Controller
    {
        /// <summary>
        /// Both values are fixed here for every joystick, while Rewired reports them for each
        /// device.
        /// </summary>
        public bool supportsVibration = true;
        public int vibrationMotorCount = 2;

        public Joystick(int id, string name, Guid hardwareTypeGuid) : base(id, name, ControllerType.Joystick, hardwareTypeGuid) { }

        /// <summary>
        /// The body is empty here, so nothing vibrates, while Rewired drives the given motor at
        /// that level for the duration.
        /// </summary>
        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
        }

        public void SetVibration(float leftMotorLevel, float rightMotorLevel, float leftMotorDuration, float rightMotorDuration)
        {
            SetVibration(0, leftMotorLevel, leftMotorDuration);
            SetVibration(1, rightMotorLevel, rightMotorDuration);
        }
    }

    public class ControllerStatusChangedEventArgs : EventArgs
    {
        public readonly string name;
        public readonly int controllerId;
        public readonly ControllerType controllerType;

        public ControllerStatusChangedEventArgs(Controller controller)
        {
            name = controller.name;
            controllerId = controller.id;
            controllerType = controller.type;
        }

        public override string ToString() { return controllerType + " " + controllerId + " (" + name + ")"; }
    }

    public static class ReInput
    {
        public class PlayerHelper
        {
            internal readonly List<Player> players = new List<Player>();

            /// <summary>The player with that id, created on first use (the game configures player 0).</summary>
            public Player GetPlayer(int playerId)
            {
                while (players.Count <= playerId) players.Add(new Player());
                return players[playerId];
            }
        }

        public class ControllerHelper
        {
            internal readonly List<Controller> controllers = new List<Controller>();
            internal readonly List<Joystick> joysticks = new List<Joystick>();
            public Controller Keyboard { get; }
            public Controller Mouse { get; }

            internal ControllerHelper()
            {
                Keyboard = new Controller(0, "Keyboard", ControllerType.Keyboard, Guid.Empty);
                Mouse = new Controller(0, "Mouse", ControllerType.Mouse, Guid.Empty);
                controllers.Add(Keyboard);
                controllers.Add(Mouse);
            }

            public IList<Controller> Controllers { get { return controllers; } }
            public IList<Joystick> Joysticks { get { return joysticks; } }
        }

        public static PlayerHelper players { get; private set; } = new PlayerHelper();
        public static ControllerHelper controllers { get; private set; } = new ControllerHelper();

        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        /// <summary>
        /// This stub never raises this event because nothing here disconnects a joystick, while
        /// Rewired raises it when a controller is unplugged.
        /// </summary>
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        /// <summary>Stand-in only: plugs in a joystick, assigns it to player 0 and raises ControllerConnectedEvent.</summary>
        public static Joystick ConnectJoystick(string name, Guid hardwareTypeGuid)
        {
            var joystick = new Joystick(controllers.joysticks.Count, name, hardwareTypeGuid);
            controllers.joysticks.Add(joystick);
            controllers.controllers.Add(joystick);
            players.GetPlayer(0).controllers.joysticks.Add(joystick);
            ControllerConnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(joystick));
            return joystick;
        }

        /// <summary>Stand-in only: forgets players, joysticks, input state and event listeners (between tests).</summary>
        public static void Reset()
        {
            players = new PlayerHelper();
            controllers = new ControllerHelper();
            ControllerConnectedEvent = null;
            ControllerDisconnectedEvent = null;
        }
    }
}
