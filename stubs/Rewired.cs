// Stand-in for the Rewired input library: ReInput.players/controllers, Player buttons and axes,
// Controller/Joystick, ControllerType and the last-active-controller delegate. There is no device:
// the host sets the input (Player.SetButton/SetAxis, ReInput.controllers.SetLastActiveController).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard, Mouse, Joystick, Custom }

    public delegate void ActiveControllerChangedDelegate(Controller controller);

    public class Controller
    {
        public ControllerType type { get; }
        public string name { get; }
        public Controller(ControllerType type, string name) { this.type = type; this.name = name; }
    }

    public sealed class Keyboard : Controller { public Keyboard() : base(ControllerType.Keyboard, "Keyboard") { } }
    public sealed class Mouse : Controller { public Mouse() : base(ControllerType.Mouse, "Mouse") { } }

    public sealed class Joystick : Controller
    {
        public Guid hardwareTypeGuid { get; }
        public Joystick(string name, Guid hardwareTypeGuid) : base(ControllerType.Joystick, name) { this.hardwareTypeGuid = hardwareTypeGuid; }
    }

    public sealed class Player
    {
        readonly Dictionary<string, bool> _now = new Dictionary<string, bool>(), _prev = new Dictionary<string, bool>();
        readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        public int id { get; }
        internal Player(int id) { this.id = id; }

        public bool GetButton(string action) => _now.GetValueOrDefault(action);
        // True in the frame the button went down (the state is kept from one end of frame to the next).
        public bool GetButtonDown(string action) => GetButton(action) && !_prev.GetValueOrDefault(action);
        public float GetAxisRaw(string action) => _axes.GetValueOrDefault(action);

        // Host-facing: the state of an action, held until changed.
        public void SetButton(string action, bool down) => _now[action] = down;
        public void SetAxis(string action, float value) => _axes[action] = value;

        internal bool AnyButtonUp()
        {
            foreach (var p in _prev) if (p.Value && !GetButton(p.Key)) return true;
            return false;
        }
        internal void EndFrame() { _prev.Clear(); foreach (var p in _now) _prev[p.Key] = p.Value; }
        internal void Clear() { _now.Clear(); _prev.Clear(); _axes.Clear(); }
    }

    public static class ReInput
    {
        public static bool isReady => true;
        public static readonly PlayerHelper players = new PlayerHelper();
        public static readonly ControllerHelper controllers = new ControllerHelper();

        static ReInput()
        {
            Host.endOfFrame += () => { foreach (var p in players.all.Values) p.EndFrame(); };
            Host.onReset += () => { foreach (var p in players.all.Values) p.Clear(); controllers.Reset(); };
        }

        public sealed class PlayerHelper
        {
            internal readonly Dictionary<int, Player> all = new Dictionary<int, Player>();
            public Player GetPlayer(int playerId)
            {
                if (!all.TryGetValue(playerId, out var p)) all[playerId] = p = new Player(playerId);
                return p;
            }
        }

        public sealed class ControllerHelper
        {
            public Keyboard Keyboard { get; } = new Keyboard();
            public Mouse Mouse { get; } = new Mouse();
            Controller _last;
            ActiveControllerChangedDelegate _changed;
            internal ControllerHelper() { _last = Keyboard; }

            public void AddLastActiveControllerChangedDelegate(ActiveControllerChangedDelegate d) => _changed += d;
            public void RemoveLastActiveControllerChangedDelegate(ActiveControllerChangedDelegate d) => _changed -= d;
            public Controller GetLastActiveController() => _last;
            public ControllerType GetLastActiveControllerType() => _last.type;
            // True in the frame any button of any player was released.
            public bool GetAnyButtonUp()
            {
                foreach (var p in players.all.Values) if (p.AnyButtonUp()) return true;
                return false;
            }

            // Host-facing: the controller last used; raises the delegate when it changes. Starts on Keyboard.
            public void SetLastActiveController(Controller controller)
            {
                if (controller == null || controller == _last) return;
                _last = controller;
                _changed?.Invoke(controller);
            }
            internal void Reset() { _last = Keyboard; _changed = null; }
        }
    }
}

// The namespace is imported by src (HideInControllerMode) and nothing from it is used.
namespace Rewired.Data { }
