// The player's hooks into stand-ins of other packages: input actions, the world pointer, the debug sheet, quitting.
using System;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityPlayer
{
    internal static class Hooks
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static void Key(string action) => throw new NotSupportedException("key: no input system hook yet");

        public static void Point(float x, float z) => throw new NotSupportedException("point: no pointer hook yet");

        public static void Sheet() => throw new NotSupportedException("sheet: no debug sheet hook yet");

        public static void Press(string label) => throw new NotSupportedException("press: no debug sheet hook yet");

        /// <summary>OnApplicationQuit on every behaviour in the scene, then Application.Quit (wantsToQuit, quitting, destroy all).</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                for (Type t = behaviour.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo message = t.GetMethod("OnApplicationQuit", AnyInstance | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (message != null)
                    {
                        Call(() => message.Invoke(behaviour, null));
                        break;
                    }
                }
            }
            Application.Quit();
            PlayerLoopRunner.DestroyAll();
        }

        private static void Call(Action action)
        {
            try
            {
                action();
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}
