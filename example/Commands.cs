// The typed commands of the example host (see Program.cs).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Unlight.Example
{
    /// <summary>
    /// Turns each typed line into a call on EngineHost or on a game component found by reflection,
    /// and writes every problem as a line starting with "?".
    /// </summary>
    public class Commands
    {
        readonly TextWriter output;
        /// <summary>
        /// Set by "wait". The host loop in Program.cs runs the game for WaitFor seconds, then
        /// clears this flag before it reads the next line.
        /// </summary>
        public bool Waiting;
        public float WaitFor;

        public Commands(TextWriter output) { this.output = output; }

        /// <summary>Runs one command line; false for quit.</summary>
        public bool Run(string line)
        {
            line = line.Trim();
            // Blank lines and lines starting with '#' are skipped but still return true, so a
            // script may hold comments.
            if (line.Length == 0 || line.StartsWith("#")) return true;
            string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // A missing argument (w[1] past the end of the array), a bad number or enum name, or a
            // failing game method all throw here and are printed, so a bad line never stops the
            // host.
            try
            {
                switch (w[0])
                {
                    case "quit": return false;
                    case "wait": Waiting = true; WaitFor = Float(w[1]); break;
                    case "speed": Time.timeScale = Float(w[1]); break;
                    case "press": Press(w[1], w.Skip(2).ToArray()); break;
                    // The text is cut from the raw line rather than rejoined from w, so inner
                    // spacing survives. For "type Name  a  b", w[1] is found from index 4 at index
                    // 5, the rest after it is "  a  b", and trimming gives "a  b".
                    case "type": Type(w[1], line.Substring(line.IndexOf(w[1], 4, StringComparison.Ordinal) + w[1].Length).Trim()); break;
                    case "pointer": Pointer(w[1], Float(w[2]), Float(w[3])); break;
                    case "key": EngineHost.Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); break;
                    case "show": Show(w.Length > 1 ? w[1] : null); break;
                    default: output.WriteLine("? unknown command " + w[0]); break;
                }
            }
            catch (Exception e)
            {
                // Invoke wraps the called method's own exception, so that inner exception is
                // printed instead. String concatenation uses the exception's ToString, which gives
                // its type, message and stack.
                output.WriteLine("? " + (e is TargetInvocationException ? e.InnerException : e));
            }
            return true;
        }

        /// <summary>
        /// Invariant culture keeps '.' as the decimal mark whatever the machine's locale.
        /// </summary>
        static float Float(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        static void Pointer(string kind, float x, float y)
        {
            // Any kind other than "down" or "move" counts as a pointer release.
            if (kind == "down") EngineHost.PointerDown(x, y);
            else if (kind == "move") EngineHost.PointerMove(x, y);
            else EngineHost.PointerUp(x, y);
        }

        /// <summary>Type[#n].Method: the n-th active component of that type (an inactive one when none is active),
        /// as a button wired to it calls it.</summary>
        void Press(string target, string[] args)
        {
            // The last dot splits the type from the method. With no dot, Substring gets length -1
            // and throws, and Run prints the error.
            int dot = target.LastIndexOf('.');
            string typePart = target.Substring(0, dot), method = target.Substring(dot + 1);
            int n = 0;
            int hash = typePart.IndexOf('#');
            // "#n" picks the n-th match, 0 by default. "Alerter#1.OnOK" gives typePart "Alerter",
            // n 1 and method "OnOK".
            if (hash >= 0) { n = int.Parse(typePart.Substring(hash + 1)); typePart = typePart.Substring(0, hash); }
            var all = EngineHost.ActiveComponents(typePart).ToList();
            // The fallback searches every root, inactive children included, and matches the simple
            // name of the type or of any base class.
            if (all.Count == 0) // a button may call a closed panel's method (one that opens it)
                all = EngineHost.Roots.SelectMany(r => r.GetComponentsInChildren<Component>(true))
                    .Where(c => { for (var t = c.GetType(); t != null; t = t.BaseType) if (t.Name == typePart) return true; return false; }).ToList();
            if (n >= all.Count) { output.WriteLine("? no active " + typePart + "#" + n); return; }
            var comp = all[n];
            // A public or non-public instance method qualifies when the line gives every required
            // argument and no more than all its parameters. The one with the fewest parameters
            // wins, so with one argument Foo(int) beats Foo(int, int b = 0).
            var m = comp.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(x => x.Name == method && x.GetParameters().Count(p => !p.HasDefaultValue) <= args.Length && x.GetParameters().Length >= args.Length)
                .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            if (m == null) { output.WriteLine("? " + typePart + " has no method " + method + " taking " + args.Length + " arguments"); return; }
            var ps = m.GetParameters();
            var values = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                values[i] = i < args.Length ? Convert(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
            m.Invoke(comp, values);
        }

        /// <summary>
        /// Strings pass through, enums parse ignoring case, and bools take "true" or "false" in any
        /// case. Every other type goes through ChangeType with invariant culture, which throws for
        /// a type it cannot convert.
        /// </summary>
        static object Convert(string s, System.Type t)
        {
            if (t == typeof(string)) return s;
            if (t.IsEnum) return Enum.Parse(t, s, true);
            if (t == typeof(bool)) return bool.Parse(s);
            return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }

        void Type(string name, string text)
        {
            var g = EngineHost.FindAny(name);
            if (g == null) { output.WriteLine("? no object " + name); return; }
            if (!EngineHost.TypeInto(g, text)) output.WriteLine("? " + name + " has no input field");
        }

        void Show(string name)
        {
            var sb = new StringBuilder();
            if (name == null)
            {
                // With no name every root is described. The text is built whole and written once.
                foreach (var r in EngineHost.Roots) Describe(r, 0, sb);
            }
            else
            {
                var g = EngineHost.FindAny(name);
                if (g == null) { output.WriteLine("? no object " + name); return; }
                Describe(g, 0, sb);
            }
            output.Write(sb.ToString());
        }

        static void Describe(GameObject g, int depth, StringBuilder sb)
        {
            // An object inactive in the hierarchy is skipped together with its whole subtree.
            if (!g.activeInHierarchy) return;
            sb.Append(' ', depth * 2).Append(g.name);
            foreach (var d in EngineHost.Describe(g)) sb.Append(" ").Append(d);
            Vector2 p = EngineHost.ScreenPosition(g);
            // The position is rounded by F0, so a child at depth 1 at (120.4, 55.6) reads "  Name
            // ... @(120,56)". '\n' ends each line on every platform.
            sb.AppendFormat(CultureInfo.InvariantCulture, " @({0:F0},{1:F0})", p.x, p.y).Append('\n');
            foreach (Transform c in g.transform) Describe(c.gameObject, depth + 1, sb);
        }
    }
}
