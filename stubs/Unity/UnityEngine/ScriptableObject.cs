// Stand-in for UnityEngine.ScriptableObject.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = "";
            PlayerLoopRunner.Invoke(instance, "Awake", null);
            PlayerLoopRunner.Invoke(instance, "OnEnable", null);
            return instance;
        }
    }
}
