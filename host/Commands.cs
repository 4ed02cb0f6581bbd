// The player's commands, one a line ("#" starts a comment). Each command is echoed; after it the game runs
// half a second of game time so that its callbacks land. The game otherwise advances only with "wait".
//   wait S                       run S seconds of game time (the server stand-in's clock moves on with it)
//   call Type.Method [args]      a public method of the active object of that type (or a static one);
//                                Type[i] is the i-th active one (rows of a list), here and in show
//   type Type.field text         type text into that TMP_InputField / InputField of the active object
//   type NAME text               type text into the TMP_InputField of the object of that name
//   press NAME                   pointer down and up on the object of that name; NAME[i] is the i-th active
//                                one of that name (rows of a list), here and in hold and drag
//   hold NAME S                  pointer down on the object of that name, held S seconds, then up
//   drag NAME NAME               pointer down on the first, moved over frames, released on the second
//   show Type.member[.member]    print a value (static, or of the active object of that type)
//   scene                        the active scene and its root objects
//   quit
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class Commands
{
    const float AfterCommand = 0.5f;
    const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    public void Run(TextReader input)
    {
        StandInEngine.Run(AfterCommand);
        string line;
        while (!StandInEngine.QuitRequested && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words[0] == "quit") break;
            try
            {
                Do(words, line);
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e));
            }
            if (words[0] != "show" && words[0] != "scene") StandInEngine.Run(AfterCommand);
        }
        if (StandInEngine.QuitRequested) Console.WriteLine("Application.Quit");
    }

    void Do(string[] words, string line)
    {
        switch (words[0])
        {
            case "wait": Host.AdvanceServerClock(Number(words[1])); StandInEngine.Run(Number(words[1])); break;
            case "call": Call(words[1], words.Skip(2).ToArray()); break;
            case "type": Type(words[1], Rest(line, 2)); break;
            case "press": Press(words[1]); break;
            case "hold": Hold(words[1], Number(words[2])); break;
            case "drag": Drag(words[1], words[2]); break;
            case "show": Console.WriteLine(words[1] + " = " + Format(Show(words[1]))); break;
            case "scene": Scene(); break;
            default: Console.WriteLine("unknown command: " + words[0]); break;
        }
    }

    // ------------------------------------------------------------------ call, type, show

    void Call(string target, string[] args)
    {
        SplitMember(target, out System.Type type, out string name);
        MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .Where(m => m.Name == name && m.GetParameters().Length >= args.Length
                        && m.GetParameters().Skip(args.Length).All(p => p.IsOptional))
            .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
        if (method == null) throw new ArgumentException("no public method " + target + " taking " + args.Length + " argument(s)");
        ParameterInfo[] parameters = method.GetParameters();
        object[] values = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
            values[i] = i < args.Length ? Convert(args[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
        object result = method.Invoke(method.IsStatic ? null : Active(type, Index(target)), values);
        if (method.ReturnType != typeof(void)) Console.WriteLine(target + " returned " + Format(result));
    }

    /// <summary>Sets the text as the player types it, then fires the field's change and end-edit events.</summary>
    void Type(string target, string text)
    {
        object field = target.Contains('.') ? Show(target) : GameObject.Find(target)?.GetComponent<TMPro.TMP_InputField>();
        if (field == null) throw new ArgumentException(target + " is not set");
        System.Type t = field.GetType();
        t.GetProperty("text").SetValue(field, text);
        foreach (string evt in new[] { "onValueChanged", "onEndEdit" })
        {
            object e = (object)t.GetField(evt)?.GetValue(field) ?? t.GetProperty(evt)?.GetValue(field);
            e?.GetType().GetMethod("Invoke", new[] { typeof(string) })?.Invoke(e, new object[] { text });
        }
    }

    /// <summary>Type.member[.member...]: the first member is static or of the active object of that type.</summary>
    object Show(string path)
    {
        string[] parts = path.Split('.');
        System.Type type = GameType(parts[0]);
        object value = null;
        for (int i = 1; i < parts.Length; i++)
        {
            System.Type on = i == 1 ? type : value?.GetType();
            if (on == null) throw new ArgumentException(string.Join(".", parts, 0, i) + " is null");
            MemberInfo member = on.GetMember(parts[i], MemberTypes.Field | MemberTypes.Property, Members).FirstOrDefault();
            if (member == null) throw new ArgumentException(on.Name + " has no field or property " + parts[i]);
            bool isStatic = member is FieldInfo f ? f.IsStatic : ((PropertyInfo)member).GetGetMethod(true).IsStatic;
            object owner = i == 1 && !isStatic ? Active(type, Index(parts[0])) : value;
            value = member is FieldInfo fi ? fi.GetValue(owner) : ((PropertyInfo)member).GetValue(owner);
        }
        return value;
    }

    static string Format(object value)
    {
        if (value == null || (value is Object o && !o)) return "null";
        if (value is string s) return s;
        if (value is IDictionary dict)
            return "{" + string.Join(", ", dict.Keys.Cast<object>().Select(k => Format(k) + ": " + Format(dict[k]))) + "}";
        if (value is IEnumerable list)
            return "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]";
        return System.Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    // ------------------------------------------------------------------ pointer

    void Press(string name)
    {
        Vector3 at = Position(name);
        StandInEngine.SetPointer(at, true, true, false);
        StandInEngine.Frame();
        StandInEngine.SetPointer(at, false, false, true);
        StandInEngine.Frame();
    }

    void Hold(string name, float seconds)
    {
        Vector3 at = Position(name);
        StandInEngine.SetPointer(at, true, true, false);
        StandInEngine.Run(seconds);
        StandInEngine.SetPointer(at, false, false, true);
        StandInEngine.Frame();
    }

    void Drag(string from, string to)
    {
        Vector3 a = Position(from), b = Position(to);
        StandInEngine.SetPointer(a, true, true, false);
        StandInEngine.Frame();
        const int steps = 10;
        for (int i = 1; i <= steps; i++)
        {
            StandInEngine.SetPointer(Vector3.Lerp(a, b, (float)i / steps), false, true, false);
            StandInEngine.Frame();
        }
        StandInEngine.SetPointer(b, false, false, true);
        StandInEngine.Frame();
    }

    /// <summary>
    /// The screen position of the named active object (screen x, y are world x, y in the stand-in); NAME[i] is the
    /// i-th active one of that name or path, in creation order.
    /// </summary>
    static Vector3 Position(string name)
    {
        string path = name.Split('[')[0];
        GameObject go = name.Contains('[')
            ? Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => Named(g.transform, path)).ElementAtOrDefault(Index(name))
            : GameObject.Find(name);
        if (go == null) throw new ArgumentException("no active object named " + name);
        return go.transform.position;
    }

    /// <summary>Whether the object's name and its parents' names end with the path "A/B".</summary>
    static bool Named(Transform t, string path)
    {
        string[] parts = path.Split('/');
        for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
            if (t == null || t.name != parts[i]) return false;
        return true;
    }

    // ------------------------------------------------------------------ scene

    static void Scene()
    {
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
        foreach (var root in Object.FindObjectsOfType<Component>().Where(c => c.transform.parent == null).GroupBy(c => c.gameObject))
            Console.WriteLine("  " + root.Key.name + ": " + string.Join(", ", root.Where(c => !(c is Transform)).Select(c => c.GetType().Name)));
    }

    // ------------------------------------------------------------------ helpers

    static System.Type GameType(string name)
    {
        name = name.Split('[')[0];
        System.Type type = B.Game.GetTypes().FirstOrDefault(t => t.Name == name)
            ?? typeof(GameObject).Assembly.GetTypes().FirstOrDefault(t => t.Name == name && t.IsPublic);
        if (type == null) throw new ArgumentException("unknown type " + name);
        return type;
    }

    static void SplitMember(string target, out System.Type type, out string member)
    {
        int dot = target.LastIndexOf('.');
        if (dot < 0) throw new ArgumentException("expected Type.member: " + target);
        type = GameType(target.Substring(0, dot));
        member = target.Substring(dot + 1);
    }

    /// <summary>The active object of that type; Type[i] names the i-th one (in creation order), e.g. a row of a list.</summary>
    static Object Active(System.Type type, int index = 0)
    {
        Object o = Object.FindObjectsOfType<Object>().Where(type.IsInstanceOfType).ElementAtOrDefault(index);
        if (o == null) throw new ArgumentException("no active " + type.Name);
        return o;
    }

    /// <summary>An argument as the parameter's type: numbers, bools, enums, strings, or an object by name or type.</summary>
    static object Convert(string arg, System.Type type)
    {
        if (type == typeof(string)) return arg;
        if (type.IsEnum) return Enum.Parse(type, arg, true);
        if (type == typeof(bool)) return bool.Parse(arg);
        if (type == typeof(GameObject)) return GameObject.Find(arg) ?? throw new ArgumentException("no active object named " + arg);
        if (typeof(Component).IsAssignableFrom(type))
        {
            GameObject go = GameObject.Find(arg);
            Object found = go != null ? (Object)getComponent.MakeGenericMethod(type).Invoke(go, null) : Object.FindObjectOfType(GameType(arg));
            return found ?? throw new ArgumentException("no active " + type.Name + " named " + arg);
        }
        return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
    }

    /// <summary>The i of "Type[i]..." (0 without brackets).</summary>
    static int Index(string target)
    {
        int open = target.IndexOf('[');
        return open < 0 ? 0 : int.Parse(target.Substring(open + 1, target.IndexOf(']') - open - 1), CultureInfo.InvariantCulture);
    }

    static readonly MethodInfo getComponent = typeof(GameObject).GetMethod("GetComponent", System.Type.EmptyTypes);

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>The line after its first n words, as typed.</summary>
    static string Rest(string line, int n)
    {
        string rest = line;
        for (int i = 0; i < n; i++)
        {
            rest = rest.TrimStart();
            int space = rest.IndexOfAny(new[] { ' ', '\t' });
            rest = space < 0 ? "" : rest.Substring(space + 1);
        }
        return rest;
    }
}
