// Typed commands of the start program; tests drive the game through the same commands.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// Turns one typed line into an action on the running game: stepping or waiting out frames,
    /// clicking a button, typing into an input field, pressing a key, calling a public method by
    /// reflection, or printing what an object shows. Objects are found by name through Named and
    /// Component, which throw ArgumentException when nothing matches. Run catches that, the parse
    /// errors and an index past the typed words, then prints the message with the help text so the
    /// command loop keeps going. All replies go to the writer passed to the constructor.
    /// </summary>
    public class Commands
    {
        const string Help = "commands: frames N | wait SECONDS | click NAME | type NAME TEXT | key KEY | call OBJECT COMPONENT METHOD [ARGS] | show [NAME] | quit";
        readonly TextWriter output;

        public Commands(TextWriter output) { this.output = output; }

        /// <summary>One frame, paced like a running game.</summary>
        public void Frame()
        {
            Engine.Frame();
            // The pause makes each frame take at least 15 ms, so wait steps a bounded number of
            // frames instead of spinning as fast as the processor allows.
            Thread.Sleep(15);
        }

        /// <summary>Runs one command; false when it asks to quit.</summary>
        public bool Run(string line)
        {
            // Runs of spaces count as one separator, so "click  Play" gives the words click and
            // Play; a blank line has no words and does nothing.
            string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return true;
            try
            {
                switch (w[0])
                {
                    // "frames 3" steps three frames, and zero or a negative count steps none; a
                    // missing or non-numeric count lands in the catch below.
                    case "frames": for (int i = int.Parse(w[1]); i > 0; i--) Frame(); break;
                    case "wait":
                        // The limit is parsed with the invariant culture, so "0.5" means half a
                        // second on any machine; the loop also ends early once the game asks to
                        // quit.
                        Stopwatch watch = Stopwatch.StartNew();
                        while (watch.Elapsed.TotalSeconds < double.Parse(w[1], CultureInfo.InvariantCulture) && !Engine.QuitRequested) Frame();
                        break;
                    case "click": Click(w[1]); break;
                    // The text comes from the raw line rather than the split words, so inner
                    // spaces survive: "type NameField Ann  Lee" sets "Ann  Lee", and "type
                    // NameField" alone sets an empty text.
                    case "type": Component<InputField>(w[1]).text = Regex.Match(line, @"^\s*type\s+\S+ ?(.*)$").Groups[1].Value; break;
                    // The key name is matched case-insensitively against KeyCode, so "space"
                    // works; two frames are stepped after the press before the next command is
                    // read.
                    case "key": Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); Frame(); Frame(); break;
                    case "call": Call(w[1], w[2], w[3], w.Skip(4).ToArray()); break;
                    case "show": Show(w.Length > 1 ? w[1] : null); break;
                    case "quit": return false;
                    default: output.WriteLine(Help); break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is InvalidOperationException)
            {
                // Only these exception types are reported as usage errors; any other exception
                // leaves Run.
                output.WriteLine(e.Message + "\n" + Help);
            }
            // Returns false when a command made the game request quitting, so the caller stops
            // even without a typed quit.
            return !Engine.QuitRequested;
        }

        static GameObject Named(string name)
        {
            GameObject go = Engine.Find(name);
            if (go == null) throw new ArgumentException("no object named " + name);
            return go;
        }

        static T Component<T>(string name)
        {
            T c = Named(name).GetComponent<T>();
            if (c == null) throw new ArgumentException(name + " has no " + typeof(T).Name);
            return c;
        }

        void Click(string name)
        {
            Button button = Component<Button>(name);
            // A hidden or non-interactable button is reported instead of clicked; an exception
            // thrown by a click handler is logged and the command loop continues.
            if (!button.gameObject.activeInHierarchy || !button.interactable) output.WriteLine(name + " is not shown");
            else try { button.onClick.Invoke(); } catch (Exception e) { UnityEngine.Debug.LogException(e); }
        }

        void Call(string name, string component, string method, string[] args)
        {
            // The component is matched by its simple type name, and the first match on the object
            // is used.
            Component target = Named(name).GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == component);
            if (target == null) throw new ArgumentException(name + " has no " + component);
            // Overloads are told apart only by parameter count; each argument string is converted
            // with the invariant culture, so "call CoinManager CoinManager AddCoins 50" passes the
            // int 50.
            MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public)
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
            if (m == null) throw new ArgumentException(component + " has no public " + method + " taking " + args.Length + " arguments");
            object[] values = m.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            object result;
            // A static method is invoked without a target; an exception from inside the method is
            // unwrapped, logged, and nothing is printed.
            try { result = m.Invoke(m.IsStatic ? null : target, values); }
            catch (TargetInvocationException e) { UnityEngine.Debug.LogException(e.InnerException); return; }
            // A non-void method prints "Name = value", for example "get_Coins = 120".
            if (m.ReturnType != typeof(void)) output.WriteLine(method + " = " + result);
        }

        static IEnumerable<string> Texts(GameObject go)
        {
            // Collects non-empty Text strings depth first: the object's own, then each child's
            // subtree in order, inactive children included.
            return go.GetComponents<Text>().Select(t => t.text).Where(t => t != string.Empty).Concat(go.transform.Cast<Transform>().SelectMany(c => Texts(c.gameObject)));
        }

        void Show(string name)
        {
            // Without a name, prints the active scene and the EventSystem's selected object, or
            // "none" when nothing is selected or no EventSystem exists.
            if (name == null)
            {
                GameObject selected = EventSystem.current == null ? null : EventSystem.current.currentSelectedGameObject;
                output.WriteLine("scene " + Engine.ActiveScene + ", selected " + (selected == null ? "none" : selected.name));
                return;
            }
            GameObject go = Named(name);
            string line = name + (go.activeInHierarchy ? " shown" : " hidden");
            string texts = string.Join(" | ", Texts(go));
            if (texts != string.Empty) line += ", text \"" + texts + "\"";
            InputField field = go.GetComponent<InputField>();
            if (field != null) line += ", text \"" + field.text + "\"";
            Slider slider = go.GetComponent<Slider>();
            // A slider value is printed with two decimals, so 0.5 shows as "0.50".
            if (slider != null) line += ", value " + slider.value.ToString("0.00", CultureInfo.InvariantCulture);
            output.WriteLine(line);
        }
    }
}
