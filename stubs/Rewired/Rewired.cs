// Stand-in for Rewired, the gamepad input asset: four players (ids 0 to 3, no system player), each with one
// vibrating joystick, whose action states the example sets from its input script.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public enum UpdateLoopType { Update }

    public enum InputActionEventType { Update, ButtonJustPressed }

    public struct InputActionEventData
    {
        public string actionName;
        public int playerId;
        internal float value;
        public float GetAxis() => value;
    }

    public static class ReInput
    {
        public static PlayerHelper players { get; internal set; } = new PlayerHelper();
    }

    public class PlayerHelper
    {
        private readonly List<Player> all = Enumerable.Range(0, 4).Select(id => new Player(id)).ToList();

        public Player GetPlayer(int playerId) => all[playerId];
        /// <summary>
        /// includeSystemPlayer is ignored in this stub and only the four players come back, whereas
        /// Rewired also returns its system player when the argument is true.
        /// </summary>
        public IList<Player> GetPlayers(bool includeSystemPlayer) => all;

        /// <summary>Before the scripts' Update: ButtonJustPressed on the frame an action goes down, Update every frame.</summary>
        internal void Tick()
        {
            foreach (Player p in all)
                foreach (Player.Handler h in p.handlers.ToList())
                    if (!h.removed && (h.type == InputActionEventType.Update || p.GetButtonDown(h.action)))
                        Engine.Run(() => h.callback(new InputActionEventData { actionName = h.action, playerId = p.id, value = p.GetAxis(h.action) }), "input event " + h.action);
        }

        internal void EndFrame()
        {
            foreach (Player p in all) p.previous = new Dictionary<string, float>(p.values);
        }
    }

    public class Player
    {
        internal class Handler
        {
            internal Action<InputActionEventData> callback;
            internal InputActionEventType type;
            internal string action;
            internal bool removed;
        }

        public readonly int id;
        public readonly ControllerHelper controllers;
        internal readonly List<Handler> handlers = new List<Handler>();
        internal Dictionary<string, float> values = new Dictionary<string, float>(), previous = new Dictionary<string, float>();

        internal Player(int id)
        {
            this.id = id;
            controllers = new ControllerHelper { Joysticks = new List<Joystick> { new Joystick { id = id } } };
        }

        /// <summary>The stand-in's own: sets an action (button 1 or 0, axis -1 to 1) from now on.</summary>
        public void SetAction(string actionName, float value) => values[actionName] = value;

        public float GetAxis(string actionName) => values.TryGetValue(actionName, out float v) ? v : 0;
        public bool GetButtonDown(string actionName) => GetAxis(actionName) != 0 && Previous(actionName) == 0;
        public bool GetButtonUp(string actionName) => GetAxis(actionName) == 0 && Previous(actionName) != 0;
        private float Previous(string actionName) => previous.TryGetValue(actionName, out float v) ? v : 0;

        public void AddInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, InputActionEventType eventType, string actionName) =>
            handlers.Add(new Handler { callback = callback, type = eventType, action = actionName });

        public void RemoveInputEventDelegate(Action<InputActionEventData> callback)
        {
            foreach (Handler h in handlers.Where(h => h.callback == callback)) h.removed = true;
            handlers.RemoveAll(h => h.removed);
        }
    }

    public class ControllerHelper
    {
        public IList<Joystick> Joysticks { get; internal set; }
    }

    public class Joystick
    {
        internal int id;
        /// <summary>
        /// Always true in this stub, and SetVibration only prints, while Rewired reports what each
        /// joystick supports and drives its motors.
        /// </summary>
        public bool supportsVibration => true;

        public void SetVibration(float leftMotorLevel, float rightMotorLevel, float leftMotorDuration, float rightMotorDuration) =>
            Engine.Print($"pad {id} vibrates left {leftMotorLevel:0.##} right {rightMotorLevel:0.##} for {leftMotorDuration:0.##} s");
    }
}
