// Stand-in for a UnityEvent's persistent (prefab-wired) call: target object, method name, optional constant argument.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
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
            object target = ResolveTarget();
            if (target == null || string.IsNullOrEmpty(_methodName))
            {
                return;
            }
            var methods = target.GetType()
                .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(m => m.Name == _methodName)
                .ToList();
            var dynamicCall = methods.FirstOrDefault(m => eventArgs.Length > 0 && m.GetParameters().Length == eventArgs.Length && _argument == null);
            if (dynamicCall != null)
            {
                dynamicCall.Invoke(target, eventArgs);
                return;
            }
            var oneArg = methods.FirstOrDefault(m => m.GetParameters().Length == 1);
            if (_argument != null && oneArg != null)
            {
                oneArg.Invoke(target, new[] { Convert(_argument, oneArg.GetParameters()[0].ParameterType) });
                return;
            }
            var noArg = methods.FirstOrDefault(m => m.GetParameters().Length == 0);
            if (noArg != null)
            {
                noArg.Invoke(target, null);
                return;
            }
            Debug.LogWarning($"UnityEvent: no method {_methodName} on {target.GetType().Name}");
        }

        private object ResolveTarget()
        {
            if (_target == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(_targetType) || _target.GetType().FullName == _targetType)
            {
                return _target;
            }
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(_targetType, false))
                .FirstOrDefault(t => t != null);
            if (type == null)
            {
                return _target;
            }
            if (_target is GameObject go)
            {
                return type == typeof(GameObject) ? go : go.GetComponent(type);
            }
            if (_target is Component component && !type.IsInstanceOfType(component))
            {
                return component.GetComponent(type);
            }
            return _target;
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
