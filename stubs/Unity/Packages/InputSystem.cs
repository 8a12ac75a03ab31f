// Stand-in for UnityEngine.InputSystem (Input System package): actions, maps, assets, the mouse.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase
    {
        Disabled,
        Waiting,
        Started,
        Performed,
        Canceled
    }

    public enum InputActionType
    {
        Value,
        Button,
        PassThrough
    }

    public class InputAction
    {
        public struct CallbackContext
        {
            internal InputAction _action;
            internal InputActionPhase _phase;
            internal object _value;

            public InputAction action => _action;
            public InputActionPhase phase => _phase;
            public bool started => _phase == InputActionPhase.Started;
            public bool performed => _phase == InputActionPhase.Performed;
            public bool canceled => _phase == InputActionPhase.Canceled;

            public TValue ReadValue<TValue>() where TValue : struct
            {
                return InputAction.Convert<TValue>(_value);
            }

            public object ReadValueAsObject()
            {
                return _value;
            }

            public override string ToString()
            {
                return $"{_action?.name} {_phase} {_value}";
            }
        }

        private static readonly List<InputAction> s_all = new List<InputAction>();
        private object _value;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        /// <summary>
        /// Binding, interactions and processors are ignored, so no device control ever drives the
        /// action. Unity binds them, but here only Press and Release change its phase and value.
        /// </summary>
        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null,
            string interactions = null, string processors = null, string expectedControlType = null)
        {
            this.name = name;
            this.type = type;
            this.expectedControlType = expectedControlType;
            // Each action constructed stays in this list for the life of the process, even once
            // its map is gone, so Find and all can still return it.
            lock (s_all)
            {
                s_all.Add(this);
            }
        }

        public string name { get; }
        public InputActionType type { get; }
        public string expectedControlType { get; set; }
        public InputActionMap actionMap { get; internal set; }
        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;
        public bool enabled { get; private set; }
        public bool triggered { get; private set; }

        public void Enable()
        {
            enabled = true;
            if (phase == InputActionPhase.Disabled)
            {
                phase = InputActionPhase.Waiting;
            }
        }

        public void Disable()
        {
            enabled = false;
            phase = InputActionPhase.Disabled;
        }

        public TValue ReadValue<TValue>() where TValue : struct
        {
            return Convert<TValue>(_value);
        }

        public bool IsPressed()
        {
            return phase == InputActionPhase.Started || phase == InputActionPhase.Performed;
        }

        // Console player: press the action (started, then performed) with a value; a button without a value reads 1.
        public bool Press(object value = null)
        {
            if (!enabled)
            {
                return false;
            }
            // A Value action pressed without a value keeps null, so ReadValue returns the type's
            // default. A Button reads 1f, so ReadValue<float> gives 1.
            _value = value ?? (type == InputActionType.Button ? (object)1f : null);
            triggered = true;
            // Both phases carry the same value, and the action stays Performed until Release.
            Raise(InputActionPhase.Started, started);
            Raise(InputActionPhase.Performed, performed);
            return true;
        }

        // Console player: release the action (canceled, value back to default).
        public bool Release()
        {
            if (!enabled)
            {
                return false;
            }
            _value = null;
            triggered = false;
            // Handlers see the canceled phase with a null value, and only after that does the
            // phase return to Waiting.
            Raise(InputActionPhase.Canceled, canceled);
            phase = InputActionPhase.Waiting;
            return true;
        }

        // Console player: press then release, as one key tap.
        public bool Perform(object value = null)
        {
            return Press(value) && Release();
        }

        // Every action made so far; the console player finds the game's actions here.
        public static List<InputAction> all
        {
            get
            {
                lock (s_all)
                {
                    return new List<InputAction>(s_all);
                }
            }
        }

        // "Map/Action" or "Action"; enabled actions first.
        public static InputAction Find(string path)
        {
            InputAction found = null;
            foreach (InputAction action in all)
            {
                bool match = string.Equals(action.name, path, StringComparison.OrdinalIgnoreCase)
                    || (action.actionMap != null && string.Equals(action.actionMap.name + "/" + action.name, path, StringComparison.OrdinalIgnoreCase));
                // When the same name matches more than once, the first enabled match wins. If none
                // are enabled, the first match in creation order is used.
                if (match && (found == null || (!found.enabled && action.enabled)))
                {
                    found = action;
                }
            }
            return found;
        }

        // "1" -> float, "1 0" -> Vector2, "1 0 0" -> Vector3, "true"/"false" -> bool; empty -> null.
        public static object ParseValue(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            // "True" is parsed as a bool before any number. Otherwise spaces and commas both
            // split: "0.5,1" gives Vector2(0.5, 1). Past three numbers, only the first three are
            // used. A part that is not a number makes float.Parse throw FormatException.
            if (bool.TryParse(text.Trim(), out bool flag))
            {
                return flag;
            }
            string[] parts = text.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            float[] n = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                n[i] = float.Parse(parts[i], System.Globalization.CultureInfo.InvariantCulture);
            }
            switch (n.Length)
            {
                case 1: return n[0];
                case 2: return new Vector2(n[0], n[1]);
                default: return new Vector3(n[0], n[1], n[2]);
            }
        }

        public override string ToString()
        {
            return actionMap != null ? actionMap.name + "/" + name : name;
        }

        private void Raise(InputActionPhase newPhase, Action<CallbackContext> handlers)
        {
            phase = newPhase;
            var context = new CallbackContext { _action = this, _phase = newPhase, _value = _value };
            handlers?.Invoke(context);
            // The map's actionTriggered runs after the action's own handlers for the same phase.
            actionMap?.RaiseActionTriggered(context);
        }

        /// <summary>
        /// Converts loosely where Unity throws on a type mismatch. A bool read as float gives 1 or
        /// 0. IConvertible values go through ChangeType, so a stored 1f read as int gives 1.
        /// Vector3 to Vector2 drops z, Vector2 to Vector3 adds z 0, and any other mismatch gives
        /// default.
        /// </summary>
        internal static TValue Convert<TValue>(object value) where TValue : struct
        {
            switch (value)
            {
                case null:
                    return default;
                case TValue typed:
                    return typed;
                case bool b when typeof(TValue) == typeof(float):
                    return (TValue)(object)(b ? 1f : 0f);
                case IConvertible convertible when typeof(IConvertible).IsAssignableFrom(typeof(TValue)):
                    return (TValue)System.Convert.ChangeType(convertible, typeof(TValue), System.Globalization.CultureInfo.InvariantCulture);
                case Vector3 v when typeof(TValue) == typeof(Vector2):
                    return (TValue)(object)new Vector2(v.x, v.y);
                case Vector2 v when typeof(TValue) == typeof(Vector3):
                    return (TValue)(object)new Vector3(v.x, v.y, 0f);
                default:
                    return default;
            }
        }
    }

    public class InputActionMap
    {
        private readonly List<InputAction> _actions = new List<InputAction>();

        public event Action<InputAction.CallbackContext> actionTriggered;

        public InputActionMap(string name = null)
        {
            this.name = name;
        }

        public string name { get; }
        public InputActionAsset asset { get; internal set; }
        public bool enabled { get; private set; }
        public IReadOnlyList<InputAction> actions => _actions;

        public InputAction this[string actionNameOrId] => FindAction(actionNameOrId, true);

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null,
            string interactions = null, string processors = null, string groups = null, string expectedControlLayout = null)
        {
            var action = new InputAction(name, type, binding, interactions, processors, expectedControlLayout);
            action.actionMap = this;
            if (enabled)
            {
                action.Enable();
            }
            _actions.Add(action);
            return action;
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            foreach (InputAction action in _actions)
            {
                if (string.Equals(action.name, actionNameOrId, StringComparison.OrdinalIgnoreCase))
                {
                    return action;
                }
            }
            if (throwIfNotFound)
            {
                throw new ArgumentException($"No action '{actionNameOrId}' in map '{name}'");
            }
            return null;
        }

        public void Enable()
        {
            enabled = true;
            foreach (InputAction action in _actions)
            {
                action.Enable();
            }
        }

        public void Disable()
        {
            enabled = false;
            foreach (InputAction action in _actions)
            {
                action.Disable();
            }
        }

        internal void RaiseActionTriggered(InputAction.CallbackContext context)
        {
            actionTriggered?.Invoke(context);
        }
    }

    public class InputActionAsset : ScriptableObject
    {
        private readonly List<InputActionMap> _actionMaps = new List<InputActionMap>();

        public IReadOnlyList<InputActionMap> actionMaps => _actionMaps;

        public InputActionMap AddActionMap(string name)
        {
            var map = new InputActionMap(name) { asset = this };
            _actionMaps.Add(map);
            return map;
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            foreach (InputActionMap map in _actionMaps)
            {
                if (string.Equals(map.name, nameOrId, StringComparison.OrdinalIgnoreCase))
                {
                    return map;
                }
            }
            if (throwIfNotFound)
            {
                throw new ArgumentException($"No action map '{nameOrId}'");
            }
            return null;
        }

        // "Map/Action" or an action name looked up in every map.
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            int slash = actionNameOrId.IndexOf('/');
            if (slash >= 0)
            {
                InputActionMap map = FindActionMap(actionNameOrId.Substring(0, slash), throwIfNotFound);
                return map?.FindAction(actionNameOrId.Substring(slash + 1), throwIfNotFound);
            }
            foreach (InputActionMap map in _actionMaps)
            {
                InputAction action = map.FindAction(actionNameOrId);
                if (action != null)
                {
                    return action;
                }
            }
            if (throwIfNotFound)
            {
                throw new ArgumentException($"No action '{actionNameOrId}'");
            }
            return null;
        }

        public void Enable()
        {
            foreach (InputActionMap map in _actionMaps)
            {
                map.Enable();
            }
        }

        public void Disable()
        {
            foreach (InputActionMap map in _actionMaps)
            {
                map.Disable();
            }
        }

        // The .inputactions JSON: { "maps": [ { "name", "actions": [ { "name", "type", "expectedControlType" } ] } ] }.
        public static InputActionAsset FromJson(string json)
        {
            var asset = CreateInstance<InputActionAsset>();
            JObject root = JObject.Parse(json);
            asset.name = (string)root["name"];
            // Only map names, action names, types and expected control types are read. Bindings in
            // the JSON are dropped, unlike Unity's FromJson, which loads them.
            foreach (JToken mapToken in (JArray)root["maps"] ?? new JArray())
            {
                InputActionMap map = asset.AddActionMap((string)mapToken["name"]);
                foreach (JToken actionToken in (JArray)mapToken["actions"] ?? new JArray())
                {
                    // A missing or unknown type leaves the parse result at its default, Value.
                    Enum.TryParse((string)actionToken["type"], out InputActionType type);
                    map.AddAction((string)actionToken["name"], type, null, null, null, null, (string)actionToken["expectedControlType"]);
                }
            }
            return asset;
        }
    }

    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();

        // The console player sets the pointer's screen position here.
        public Controls.Vector2Control position { get; } = new Controls.Vector2Control();
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class Vector2Control
    {
        /// <summary>
        /// Holds whatever was last set, never a real pointer position.
        /// </summary>
        public Vector2 value { get; set; }

        public Vector2 ReadValue()
        {
            return value;
        }
    }
}
