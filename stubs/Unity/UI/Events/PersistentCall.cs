// Stand-in for a UnityEvent's persistent (prefab-wired) call: target object, method name, optional constant argument.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    /// <summary>
    /// Looks the method up by name each time the event is invoked. With event arguments and no
    /// stored argument, it calls an overload with that many parameters; otherwise it calls a
    /// one-parameter method with the stored text converted to its type; otherwise a parameterless
    /// one. Unity instead stores the exact method and argument mode and calls only that.
    /// </summary>
    [Serializable]
    public class PersistentCall
    {
        [SerializeField] private Object _target;
        [SerializeField] private string _targetType;
        [SerializeField] private string _methodName;
        [SerializeField] private string _argument;

        public Object Target => _target;
        public string MethodName => _methodName;

        public PersistentCall()
        {
        }

        public PersistentCall(Object target, string methodName, string argument = null)
        {
            _target = target;
            _methodName = methodName;
            _argument = argument;
        }

        internal void Invoke(object[] eventArgs)
        {
            if (string.IsNullOrEmpty(_methodName))
            {
                return;
            }
            foreach (var target in Candidates())
            {
                if (TryInvoke(target, eventArgs))
                {
                    return;
                }
            }
            Debug.LogWarning($"UnityEvent: no method {_methodName} on {(_target == null ? "null" : _target.name)}");
        }

        private bool TryInvoke(object target, object[] eventArgs)
        {
            var methods = target.GetType()
                .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(m => m.Name == _methodName)
                .ToList();
            var dynamicCall = methods.FirstOrDefault(m => eventArgs.Length > 0 && string.IsNullOrEmpty(_argument) && m.GetParameters().Length == eventArgs.Length);
            if (dynamicCall != null)
            {
                dynamicCall.Invoke(target, eventArgs);
                return true;
            }
            var oneArg = methods.FirstOrDefault(m => m.GetParameters().Length == 1);
            if (!string.IsNullOrEmpty(_argument) && oneArg != null)
            {
                oneArg.Invoke(target, new[] { Convert(_argument, oneArg.GetParameters()[0].ParameterType) });
                return true;
            }
            var noArg = methods.FirstOrDefault(m => m.GetParameters().Length == 0);
            if (noArg != null)
            {
                noArg.Invoke(target, null);
                return true;
            }
            return false;
        }

        /// <summary>The target, or, for a GameObject or a named type, the components that may hold the method.</summary>
        private IEnumerable<object> Candidates()
        {
            if (_target == null)
            {
                yield break;
            }
            var type = string.IsNullOrEmpty(_targetType)
                ? null
                : AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(_targetType, false)).FirstOrDefault(t => t != null);
            var go = _target as GameObject ?? (_target as Component)?.gameObject;
            if (type != null && !type.IsInstanceOfType(_target) && go != null)
            {
                var component = type == typeof(GameObject) ? (object)go : go.GetComponent(type);
                if (component != null)
                {
                    yield return component;
                }
                yield break;
            }
            yield return _target;
            if (_target is GameObject && type == null)
            {
                foreach (var component in go.GetComponents<Component>())
                {
                    yield return component;
                }
            }
        }

        private static object Convert(string value, Type type)
        {
            if (type == typeof(string))
            {
                return value;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, value);
            }
            return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
