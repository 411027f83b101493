// The start's command reader: turns typed lines into the player's input and runs the engine's frames.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Commands
{
    /// <summary>
    /// Begin loads Intro before any command is read, so that scene's objects already exist and have
    /// had Awake; their Start runs in the first frame a command asks for.
    /// </summary>
    public static void Main()
    {
        Scenes.Begin();
        Run(Console.In);
    }

    /// <summary>Reads commands, one a line, until the input ends.</summary>
    public static void Run(TextReader input)
    {
        // Reads until ReadLine gives null at the end of input.
        for (string line; (line = input.ReadLine()) != null;)
        {
            // Empty entries are dropped, so runs of spaces count as one; a blank line, or one
            // whose first word starts with #, is skipped as a comment.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            // The remaining words are rejoined with single spaces, so "show Champion UI" looks up
            // the path "Champion UI"; a name holding two spaces in a row cannot be typed.
            string rest = string.Join(" ", words.Skip(1));
            switch (words[0])
            {
                // Arguments are read by position and are not checked: a missing or non-numeric
                // word throws out of Run.
                case "frames": Frames(int.Parse(words[1])); break;
                // The key word must name a KeyCode member with exact case; an optional third word
                // is the frame count, as in "key Space 3".
                case "key": Hold(Enum.Parse<KeyCode>(words[1]), words); break;
                case "click": Hold(int.Parse(words[1]), words); break;
                // Sets the pointer at once without running a frame; the next frame that runs reads
                // it.
                case "mouse": Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0); break;
                // Unlike mouse, scroll runs one frame straight after setting it.
                case "scroll": Input.Scroll(Number(words[1])); Engine.Frame(); break;
                case "call": Call(words.Skip(1).ToArray()); break;
                case "connect": Unity.Netcode.NetworkManager.Singleton.ConnectClient(); break;
                case "seed": UnityEngine.Random.InitState(int.Parse(words[1])); break;
                case "show": Show(rest); break;
                default: Console.WriteLine("unknown command: " + line); break;
            }
        }
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses the same under any system locale.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    static void Frames(int count)
    {
        // A count of zero or less runs no frame.
        for (int i = 0; i < count; i++) Engine.Frame();
    }

    /// <summary>Down on the first frame, held for N frames, up after the last.</summary>
    static void Hold(object keyOrButton, string[] words)
    {
        // For "click 0 2": press button 0, run two frames, then release, so the release is seen by
        // whichever frame runs next.
        Input.Press(keyOrButton);
        Frames(words.Length > 2 ? int.Parse(words[2]) : 1);
        Input.Release(keyOrButton);
    }

    /// <summary>The first part names a live active object; each later part after '/' a child, or #N the child N.</summary>
    public static GameObject Find(string path)
    {
        // For "Canvas/Champion UI/#0": the live Canvas, then its child named Champion UI, then
        // that child's first child. Once a step finds nothing, t stays null to the end, and #N
        // with N at or past childCount also gives null.
        string[] parts = path.Split('/');
        Transform t = GameObject.Find(parts[0])?.transform;
        foreach (string part in parts.Skip(1))
            t = t == null ? null : !part.StartsWith("#") ? t.Find(part) : int.Parse(part.Substring(1)) < t.childCount ? t.GetChild(int.Parse(part.Substring(1))) : null;
        return t?.gameObject;
    }

    static void Call(string[] words)
    {
        // The first word holding a dot is Component.Method; the words before it form the object
        // path and the words after it the arguments. A call with no dotted word leaves at at -1,
        // and words[at] throws; a path containing a dot is split there instead.
        int at = Array.FindIndex(words, w => w.Contains('.'));
        GameObject target = Find(string.Join(" ", words.Take(at)));
        string[] name = words[at].Split('.');
        string[] arguments = words.Skip(at + 1).ToArray();
        // Matches the component by its exact class name and takes the first one on the object; a
        // base class name does not match a derived component.
        Component component = target?.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == name[0]);
        // The method is chosen by name and argument count only, public or not. Private methods of
        // base classes are not returned, and between overloads with the same count the first one
        // found wins.
        MethodInfo method = component?.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .FirstOrDefault(m => m.Name == name[1] && m.GetParameters().Length == arguments.Length);
        if (method == null)
        {
            Console.WriteLine("no such call: " + string.Join(" ", words));
            return;
        }
        // Each argument is converted to its parameter's type by Parse; a conversion error is
        // raised outside the try below, so it throws out of Call.
        object[] values = method.GetParameters().Select((p, i) => Parse(arguments[i], p.ParameterType)).ToArray();
        // Invoke wraps the method's own exception in TargetInvocationException; printing the inner
        // exception keeps the run going.
        try { method.Invoke(component, values); }
        catch (TargetInvocationException e) { Console.WriteLine($"{e.InnerException.GetType().Name}: {e.InnerException.Message}"); }
    }

    static object Parse(string word, Type type)
    {
        if (type == typeof(string)) return word;
        // Takes "x,y", so "1.5,-2" gives (1.5, -2).
        if (type == typeof(Vector2)) return new Vector2(Number(word.Split(',')[0]), Number(word.Split(',')[1]));
        // Splits on commas and parses each item by the element type, so an int[] parameter takes
        // "1,2,3"; an item can't itself hold a comma.
        if (type.IsArray)
        {
            string[] items = word.Split(',');
            Array array = Array.CreateInstance(type.GetElementType(), items.Length);
            for (int i = 0; i < items.Length; i++) array.SetValue(Parse(items[i], type.GetElementType()), i);
            return array;
        }
        // Everything else goes through Convert.ChangeType with invariant culture, such as numbers,
        // or bool from "true" or "false".
        return Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
    }

    /// <summary>Prints the object's state and each component's type and public fields.</summary>
    static void Show(string path)
    {
        // Uses Find, so an inactive or destroyed object is reported as not found.
        GameObject g = Find(path);
        if (g == null)
        {
            Console.WriteLine("not found: " + path);
            return;
        }
        Transform t = g.transform;
        // Rotation shows only the z Euler angle, to at most two decimals.
        Console.WriteLine($"{g.name}: active {g.activeSelf}, position {t.position}, local {t.localPosition}, rotation {t.eulerAngles.z:0.##}, scale {t.localScale}");
        foreach (Component c in g.GetComponents<Component>().Where(c => !(c is Transform)))
        {
            // Public instance fields include inherited ones; properties are limited to writable
            // ones declared on the component's own class, which leaves out those of its base
            // classes.
            var fields = c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Select(f => f.Name + "=" + Text(f.GetValue(c)));
            var properties = c.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
                .Where(p => p.CanWrite).Select(p => p.Name + "=" + Text(p.GetValue(c)));
            Console.WriteLine($"  {c.GetType().Name} {string.Join(" ", fields.Concat(properties))}");
        }
    }

    /// <summary>
    /// Unity objects are tested with their bool conversion, so a destroyed one prints null although
    /// the reference is set; arrays print their items recursively, and strings are quoted.
    /// </summary>
    static string Text(object value) => value switch
    {
        null => "null",
        UnityEngine.Object o => o ? o.name : "null",
        Array a => "[" + string.Join(", ", a.Cast<object>().Select(Text)) + "]",
        string s => "\"" + s + "\"",
        _ => Convert.ToString(value, CultureInfo.InvariantCulture),
    };
}
