// Stand-in for the Unity player: loads the boot prefab, runs the player loop and takes commands between frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace UnityPlayer
{
    internal static class Program
    {
        private const string BootAddress = "Moonfrost/Boot";
        private const int MaxDiffLines = 40;

        private static int Main(string[] args)
        {
            int script = Array.IndexOf(args, "--script");
            TextReader input = script >= 0 && script + 1 < args.Length ? new StreamReader(args[script + 1]) : Console.In;
            Assembly.Load("Moonfrost");
            PlayerLoopRunner.InstallContext();
            // The real Unity player starts by loading the first scene in its build list; this
            // player instead loads one prefab by its Addressables address and waits for it
            // synchronously before any frame runs.
            GameObject boot = Addressables.LoadAssetAsync<GameObject>(BootAddress).WaitForCompletion();
            if (boot == null)
            {
                Console.Error.WriteLine($"No boot prefab at address {BootAddress}");
                return 1;
            }
            Console.WriteLine($"> boot {BootAddress}");
            Changes(() =>
            {
                // Unity names an instantiated copy with a "(Clone)" suffix, so the prefab's own
                // name is set back here to keep paths used by tree and click starting with that
                // name.
                Object.Instantiate(boot).name = boot.name;
                PlayerLoopRunner.RunFrame();
            });
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                Console.WriteLine("> " + line);
                if (line == "quit")
                {
                    Quit();
                    return 0;
                }
                try
                {
                    Run(line);
                }
                catch (Exception e)
                {
                    Console.WriteLine($"! {e.GetType().Name}: {e.Message}");
                }
            }
            Console.WriteLine("> quit");
            Quit();
            return 0;
        }

        private static void Run(string line)
        {
            string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string rest = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "frames":
                    Changes(() => Frames(int.Parse(rest)));
                    break;
                case "wait":
                    Changes(() => Wait(float.Parse(rest, CultureInfo.InvariantCulture)));
                    break;
                case "tree":
                    foreach ((string path, string details) in Tree())
                    {
                        Console.WriteLine(new string(' ', 2 * path.Count(c => c == '/')) + path.Substring(path.LastIndexOf('/') + 1) + details);
                    }
                    break;
                case "click":
                    Changes(() => Interact(() => Click(Find(rest))));
                    break;
                case "type":
                    Changes(() => Interact(() => TypeText(rest)));
                    break;
                case "key":
                    Changes(() => Interact(() => Hooks.Key(rest)));
                    break;
                case "point":
                    string[] xz = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    Changes(() => Interact(() => Hooks.Point(float.Parse(xz[0], CultureInfo.InvariantCulture), float.Parse(xz[1], CultureInfo.InvariantCulture))));
                    break;
                case "sheet":
                    Hooks.Sheet();
                    break;
                case "press":
                    Changes(() => Interact(() => Hooks.Press(rest)));
                    break;
                default:
                    Console.WriteLine("! commands: frames N, wait SECONDS, tree, click PATH, type PATH TEXT, key ACTION, point X Z, sheet, press LABEL, quit");
                    break;
            }
        }

        /// <summary>
        /// Unlike the real player, which runs frames continuously, frames here advance only when a
        /// command asks for them, so game time stands still between commands.
        /// </summary>
        private static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                PlayerLoopRunner.RunFrame();
            }
            Console.WriteLine($"  frame {Time.frameCount}, time {Time.time:0.##}s");
        }

        private static void Wait(float seconds)
        {
            float end = Time.time + seconds;
            // The loop stops after four times the frames the span should take, plus two, even if
            // game time has not reached the end yet; for example, a span that should take ten
            // steps allows at most 42 frames.
            int limit = (int)(seconds / PlayerLoopRunner.FrameStep) * 4 + 2;
            for (int i = 0; i < limit && Time.time < end; i++)
            {
                PlayerLoopRunner.RunFrame();
            }
            Console.WriteLine($"  frame {Time.frameCount}, time {Time.time:0.##}s");
        }

        /// <summary>An input takes effect inside a frame, as the event system's does.</summary>
        private static void Interact(Action input)
        {
            input();
            PlayerLoopRunner.RunFrame();
        }

        /// <summary>Runs an action and prints the lines of the active hierarchy it removed and added.</summary>
        private static void Changes(Action action)
        {
            List<string> before = Tree().Select(e => e.path + e.details).ToList();
            action();
            List<string> after = Tree().Select(e => e.path + e.details).ToList();
            var removed = new List<string>(before);
            var added = new List<string>();
            foreach (string entry in after)
            {
                if (!removed.Remove(entry))
                {
                    added.Add(entry);
                }
            }
            foreach (string entry in removed.Take(MaxDiffLines))
            {
                Console.WriteLine("  - " + entry);
            }
            foreach (string entry in added.Take(MaxDiffLines))
            {
                Console.WriteLine("  + " + entry);
            }
            int hidden = Math.Max(0, removed.Count - MaxDiffLines) + Math.Max(0, added.Count - MaxDiffLines);
            if (hidden > 0)
            {
                Console.WriteLine($"  ... {hidden} more changes (see tree)");
            }
        }

        private static IEnumerable<GameObject> Roots() =>
            Object.FindObjectsOfType(typeof(GameObject), false).Cast<GameObject>().Where(go => go.transform.parent == null);

        /// <summary>The active hierarchy: each object's path and its details (components, text, button label).</summary>
        private static List<(string path, string details)> Tree()
        {
            var lines = new List<(string, string)>();
            foreach (GameObject root in Roots())
            {
                AddLines(root.transform, root.name, lines);
            }
            return lines;
        }

        private static void AddLines(Transform t, string path, List<(string, string)> lines)
        {
            Component[] components = t.gameObject.GetComponents<Component>().Where(c => !(c is Transform)).ToArray();
            string line = "";
            if (components.Length > 0)
            {
                line += " [" + string.Join(", ", components.Select(c => c.GetType().Name + (c is Behaviour b && !b.enabled ? "(off)" : ""))) + "]";
            }
            string text = t.gameObject.GetComponent<TMP_Text>()?.text;
            if (text != null)
            {
                line += $" \"{text}\"";
            }
            Image image = t.gameObject.GetComponent<Image>();
            if (image != null && image.fillAmount < 1f)
            {
                line += $" <fill {image.fillAmount:0.00}>";
            }
            foreach (AudioSource audio in t.gameObject.GetComponents<AudioSource>().Where(a => a.isPlaying))
            {
                line += $" <playing {audio.clip.name} {audio.volume:0.##}>";
            }
            foreach (AudioSource audio in t.gameObject.GetComponents<AudioSource>().Where(a => a.oneShotClip != null))
            {
                line += $" <one-shot {audio.oneShotClip.name}>";
            }
            if (t.gameObject.GetComponent<Button>() != null)
            {
                string label = t.GetComponentsInChildren<TMP_Text>().Select(c => c.text).FirstOrDefault(s => !string.IsNullOrEmpty(s));
                line += $" <button \"{label}\">";
            }
            lines.Add((path, line));
            foreach (Transform child in t)
            {
                if (child.gameObject.activeSelf)
                {
                    AddLines(child, path + "/" + child.gameObject.name, lines);
                }
            }
        }

        /// <summary>The active GameObject at a path "Root/Child/Grandchild"; a step "Name#N" is the N-th active object of that name.</summary>
        internal static GameObject Find(string path)
        {
            return Find(Roots().Select(r => r.transform), path.Split('/'), 0)?.gameObject
                   ?? throw new ArgumentException($"no active object at {path}");
        }

        private static Transform Find(IEnumerable<Transform> among, string[] steps, int step)
        {
            string name = steps[step];
            int hash = name.LastIndexOf('#');
            int nth = hash > 0 && int.TryParse(name.Substring(hash + 1), out int n) ? n : 0;
            IEnumerable<Transform> named = among.Where(t => t.gameObject.activeSelf && t.gameObject.name == (nth > 0 ? name.Substring(0, hash) : name));
            foreach (Transform candidate in nth > 0 ? named.Skip(nth - 1).Take(1) : named)
            {
                Transform found = step + 1 == steps.Length ? candidate : Find(candidate.Cast<Transform>(), steps, step + 1);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>Sends a pointer click as the event system does: down, up and click to the object or its nearest parent with a down or click handler.</summary>
        private static void Click(GameObject target)
        {
            // Unity's event system picks its target by raycasting under the pointer, honouring
            // blocking and raycast-target settings; here the target comes from a path, and no
            // raycast or blocking check is made before the handlers are called.
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                IPointerClickHandler[] handlers = t.gameObject.GetComponents<IPointerClickHandler>()
                    .Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
                IPointerDownHandler[] downHandlers = t.gameObject.GetComponents<IPointerDownHandler>()
                    .Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
                if (handlers.Length > 0 || downHandlers.Length > 0)
                {
                    var data = new PointerEventData(EventSystem.current) { pointerPress = t.gameObject, button = PointerEventData.InputButton.Left };
                    // A press and release come before the click (views that act on pointer down, e.g. item slots).
                    foreach (IPointerDownHandler handler in downHandlers)
                    {
                        handler.OnPointerDown(data);
                    }
                    foreach (IPointerUpHandler handler in t.gameObject.GetComponents<IPointerUpHandler>())
                    {
                        handler.OnPointerUp(data);
                    }
                    foreach (IPointerClickHandler handler in handlers)
                    {
                        handler.OnPointerClick(data);
                    }
                    return;
                }
            }
            throw new ArgumentException($"{target.name} has no click handler");
        }

        /// <summary>Sets an input field's text (its onValueChanged runs).</summary>
        private static void TypeText(string rest)
        {
            string[] parts = rest.Split(' ', 2);
            GameObject target = Find(parts[0]);
            Slider slider = target.GetComponent<Slider>();
            if (slider != null)
            {
                slider.value = float.Parse(parts[1], CultureInfo.InvariantCulture);
                return;
            }
            TMP_InputField field = target.GetComponent<TMP_InputField>() ?? throw new ArgumentException($"{target.name} has no input field");
            field.text = parts.Length > 1 ? parts[1] : "";
        }

        /// <summary>Quits as the player does: OnApplicationQuit, Application.quitting, then every object destroyed.</summary>
        private static void Quit()
        {
            Hooks.Quit();
            PlayerLoopRunner.DestroyAll();
        }
    }
}
