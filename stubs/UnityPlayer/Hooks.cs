// The player's hooks into stand-ins of other packages: input actions, the world pointer, the debug sheet, quitting.
using System;
using System.Linq;
using System.Reflection;
using UnityDebugSheet.Runtime.Core.Scripts;
using UnityEngine;
using UnityEngine.InputSystem;
using Object = UnityEngine.Object;

namespace UnityPlayer
{
    internal static class Hooks
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static readonly string[] PointerActions = { "Point", "MousePosition", "Mouse Position" };

        /// <summary>Taps an input action of the game's maps ("Map/Action" or "Action"), with an optional value ("1", "0 1");
        /// "... for N" holds it: press, run N frames, release.</summary>
        public static void Key(string line)
        {
            int frames = 0;
            int hold = line.LastIndexOf(" for ", StringComparison.Ordinal);
            if (hold > 0)
            {
                frames = int.Parse(line.Substring(hold + 5).Trim());
                line = line.Substring(0, hold);
            }
            string[] words = line.Split(' ', 2);
            if (InputAction.Find(words[0]) == null && Enum.TryParse(words[0], out KeyCode key))
            {
                Input.PressKey(key); // a key of the old input manager
                return;
            }
            InputAction action = InputAction.Find(words[0]) ?? throw new ArgumentException($"no input action {words[0]}");
            if (!action.Press(InputAction.ParseValue(words.Length > 1 ? words[1] : null)))
            {
                Console.WriteLine($"  {action} is disabled");
                return;
            }
            for (int i = 0; i < frames; i++)
            {
                PlayerLoopRunner.RunFrame();
            }
            action.Release();
        }

        /// <summary>Puts the mouse over world point (x, 0, z) as seen by the main camera, and moves the enabled pointer actions there.</summary>
        public static void Point(float x, float z)
        {
            Camera camera = Camera.main ?? Object.FindObjectOfType<Camera>() ?? throw new InvalidOperationException("no camera");
            Vector3 screen = camera.WorldToScreenPoint(new Vector3(x, 0f, z));
            var position = new Vector2(screen.x, screen.y);
            Mouse.current.position.value = position;
            foreach (InputAction action in InputAction.all)
            {
                if (action.enabled && PointerActions.Any(n => string.Equals(n, action.name, StringComparison.OrdinalIgnoreCase)))
                {
                    action.Press(position);
                }
            }
            Console.WriteLine($"  pointer at screen {position}");
        }

        public static void Sheet()
        {
            DefaultDebugPageBase page = CurrentPage();
            Console.WriteLine($"  page {page.PageTitle}");
            foreach (DebugCell cell in page.Cells)
            {
                Console.WriteLine("    " + cell);
            }
        }

        /// <summary>Presses the current page's cell with that label; text after the label is the cell's argument.</summary>
        public static void Press(string text)
        {
            DefaultDebugPageBase page = CurrentPage();
            if (string.Equals(text, "Back", StringComparison.OrdinalIgnoreCase) && page.Cells.All(c => c.Label != "Back"))
            {
                DebugSheet.Instance.PopPage(true); // the sheet's own back button
                return;
            }
            DebugCell cell = page.Cells.FirstOrDefault(c => string.Equals(c.Label, text, StringComparison.OrdinalIgnoreCase))
                             ?? page.Cells.Where(c => c.Label.Length > 0 && text.StartsWith(c.Label + " ", StringComparison.OrdinalIgnoreCase))
                                 .OrderByDescending(c => c.Label.Length).FirstOrDefault()
                             ?? throw new ArgumentException($"no cell {text} on page {page.PageTitle}");
            cell.Press(text.Length > cell.Label.Length ? text.Substring(cell.Label.Length + 1) : null);
        }

        private static DefaultDebugPageBase CurrentPage() =>
            DebugSheet.Instance?.CurrentPage ?? throw new InvalidOperationException("no debug sheet open");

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
