/*
 * Keeps a case-insensitive table of commands, each bound by reflection to a method or a field on a
 * target object. Registering a command creates the console GameObject if none exists yet.
 * ExecuteLine splits the typed line with quote handling, echoes it, and looks up the first word.
 * It then either sets the field or parses the remaining words into the method's parameters and
 * invokes it. All output goes out through LineAdded, so its subscribers decide how lines are
 * shown.
 */
namespace MBEvents
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Reflection;
    using System.Text;
    using UnityEngine;

    // The developer console: commands registered by the game, run from a typed line ("name arg1 \"arg 2\"").
    // It is created on demand by the first registration and kept across scene loads.
    public class MBConsole : MonoBehaviourSingleton<MBConsole>
    {
        public class Command
        {
            public string Name;
            public object Target;
            public MethodInfo Method;
            public FieldInfo Field;
            public Action Changed;
            public Func<List<string>> AutocompleteDelegate;
        }

        /// <summary>
        /// Non-public and static members are found as well, and FlattenHierarchy adds static
        /// members of base types; an overloaded method name makes GetMethod throw
        /// AmbiguousMatchException.
        /// </summary>
        private const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;

        // Every line the console writes, with its colour (default when none was given).
        public static event Action<string, Color> LineAdded;

        public static bool IsOpen { get; set; }

        private readonly Dictionary<string, Command> commands = new Dictionary<string, Command>(StringComparer.OrdinalIgnoreCase);

        private static MBConsole Live
        {
            // AddComponent runs Awake at once, so the new console registers itself as the
            // singleton before Live returns it.
            get { return Instance != null ? Instance : new GameObject("MBConsole").AddComponent<MBConsole>(); }
        }

        protected override void Awake()
        {
            base.Awake();
            // A duplicate has already destroyed itself in base.Awake, so only the kept console
            // survives scene loads.
            if (!isDuplicate)
                DontDestroyOnLoad(gameObject);
        }

        public static Command AddCommandMethod(object target, string methodName)
        {
            var method = target.GetType().GetMethod(methodName, Members);
            if (method == null)
            {
                Debug.LogError("MBConsole: no method " + methodName + " on " + target.GetType().Name);
                // The returned Command is never added to the table, so callers can still set its
                // members without a null check, but it can never run.
                return new Command();
            }

            return Add(new Command { Name = methodName, Target = target, Method = method });
        }

        public static Command AddCommandAction(Action action)
        {
            // The command takes the delegate's method name, and an instance method runs on the
            // delegate's own target.
            return Add(new Command { Name = action.Method.Name, Target = action.Target, Method = action.Method });
        }

        public static Command AddCommandField(object target, string fieldName, Action changed = null)
        {
            var field = target.GetType().GetField(fieldName, Members);
            if (field == null)
            {
                Debug.LogError("MBConsole: no field " + fieldName + " on " + target.GetType().Name);
                return new Command();
            }

            return Add(new Command { Name = fieldName, Target = target, Field = field, Changed = changed });
        }

        private static Command Add(Command command)
        {
            // The indexer replaces any command registered under the same name, ignoring case.
            Live.commands[command.Name] = command;
            return command;
        }

        public static void AddToConsole(string line, Color color = default)
        {
            // With no subscriber the line is dropped; a call without a colour passes default,
            // which is (0,0,0,0).
            LineAdded?.Invoke(line, color);
        }

        public void CloseConsole()
        {
            IsOpen = false;
        }

        // Runs a typed line: the command's name, then its arguments (quote an argument holding spaces).
        public static void ExecuteLine(string line)
        {
            var words = Split(line);
            // An empty or whitespace-only line is not echoed.
            if (words.Count == 0)
                return;

            AddToConsole("> " + line);
            if (!Live.commands.TryGetValue(words[0], out var command))
            {
                AddToConsole("Unknown command: " + words[0], Color.red);
                return;
            }

            words.RemoveAt(0);
            // Unity's overloaded == reports a destroyed object as null, which catches targets
            // destroyed since registration; targets that are plain C# objects skip this check.
            if (command.Target is UnityEngine.Object owner && owner == null)
            {
                AddToConsole(command.Name + ": its object was destroyed", Color.red);
                return;
            }

            try
            {
                if (command.Field != null)
                    SetField(command, words);
                else
                    Invoke(command, words);
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps an exception thrown inside the command, so the inner
                // exception's message is the one shown.
                AddToConsole(command.Name + " failed: " + e.InnerException.Message, Color.red);
            }
        }

        private static void Invoke(Command command, List<string> words)
        {
            // Words map to parameters in order, and missing trailing ones take their defaults. For
            // Foo(int a, float b = 1), "Foo 5" passes {5, 1f}, while "Foo 5 2 x" prints usage.
            // Parse errors are reported before surplus words.
            var parameters = command.Method.GetParameters();
            var args = new object[parameters.Length];
            for (var i = 0; i < parameters.Length; i++)
            {
                if (i < words.Count)
                {
                    if (!TryParse(words[i], parameters[i].ParameterType, out args[i]))
                    {
                        AddToConsole($"{command.Name}: '{words[i]}' is not a {parameters[i].ParameterType.Name} ({parameters[i].Name})", Color.red);
                        return;
                    }
                }
                else if (parameters[i].HasDefaultValue)
                    args[i] = parameters[i].DefaultValue;
                else
                {
                    Usage(command, parameters);
                    return;
                }
            }

            if (words.Count > parameters.Length)
            {
                Usage(command, parameters);
                return;
            }

            // A static method is invoked with no target.
            command.Method.Invoke(command.Method.IsStatic ? null : command.Target, args);
        }

        private static void Usage(Command command, ParameterInfo[] parameters)
        {
            var usage = new StringBuilder("Usage: " + command.Name);
            foreach (var p in parameters)
                usage.Append($" <{p.ParameterType.Name} {p.Name}>");
            AddToConsole(usage.ToString(), Color.red);
            if (command.AutocompleteDelegate != null)
                AddToConsole("Options: " + string.Join(", ", command.AutocompleteDelegate()));
        }

        // A bool field without an argument is toggled.
        private static void SetField(Command command, List<string> words)
        {
            var type = command.Field.FieldType;
            object value;
            // For a bool field that is true, typing its name alone sets it to false, and typing it
            // again sets it back to true.
            if (words.Count == 0 && type == typeof(bool))
                value = !(bool)command.Field.GetValue(command.Target);
            else if (words.Count != 1 || !TryParse(words[0], type, out value))
            {
                AddToConsole($"Usage: {command.Name} <{type.Name}>", Color.red);
                return;
            }

            command.Field.SetValue(command.Field.IsStatic ? null : command.Target, value);
            AddToConsole(command.Name + " = " + value);
            // Changed runs only after a successful set, never after a usage error.
            command.Changed?.Invoke();
        }

        /// <summary>
        /// Only string, bool, int and float are supported; any other type always fails. A bool
        /// accepts 1/0 or true/false in any case. Numbers use the invariant culture, so 1.5 parses
        /// and 1,5 does not.
        /// </summary>
        private static bool TryParse(string word, Type type, out object value)
        {
            value = null;
            var culture = CultureInfo.InvariantCulture;
            if (type == typeof(string))
                value = word;
            else if (type == typeof(bool) && (word == "1" || word == "0"))
                value = word == "1";
            else if (type == typeof(bool) && bool.TryParse(word, out var b))
                value = b;
            else if (type == typeof(int) && int.TryParse(word, NumberStyles.Integer, culture, out var i))
                value = i;
            else if (type == typeof(float) && float.TryParse(word, NumberStyles.Float, culture, out var f))
                value = f;
            return value != null;
        }

        /// <summary>
        /// Quotes toggle grouping without ending a word. For example, give "red apple" 3 gives
        /// [give, red apple, 3], a"b c"d gives one word "ab cd", "" gives an empty word, and an
        /// unclosed quote runs to the end of the line.
        /// </summary>
        private static List<string> Split(string line)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool quoted = false, any = false;
            foreach (var c in line ?? "")
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any)
                        words.Add(word.ToString());
                    word.Clear();
                    any = false;
                }
                else
                {
                    word.Append(c);
                    any = true;
                }
            }

            if (any)
                words.Add(word.ToString());
            return words;
        }
    }
}
