// The host's part: what the Unity player does for the game's scripts. It calls the start-up
// method, builds the scenes, runs frames and turns typed commands into the calls that the game's
// buttons make.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// FlattenHierarchy adds public and protected static members declared on base classes.
    /// </summary>
    const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.FlattenHierarchy;

    public static void Main(string[] args)
    {
        Boot(args);
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                // GetBaseException unwraps reflection's TargetInvocationException, so an error
                // thrown inside a called method shows its own message.
                Console.WriteLine("Error: " + e.GetBaseException().Message);
            }
            // A frame follows every command, failed or not, so Start, Update and coroutines
            // advance between commands.
            Engine.Frame();
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Sets each key=value argument on Application, then starts as the player does.
    /// </summary>
    public static void Boot(params string[] args)
    {
        // Each argument must be name=value naming a public static field of Application, as in
        // targetFrameRate=30; a later '=' stays in the value.
        foreach (var kv in args.Select(a => a.Split('=', 2)))
        {
            var field = typeof(Application).GetField(kv[0]);
            field.SetValue(null, Arg(kv[1], field.FieldType));
        }
        // Scenes must be registered before the load below looks main_menu up by name.
        Scenes.Register();
        GameEnvironment.Init();
        Scenes.Persistent();
        SceneManager.LoadSceneAsync("main_menu");
        Engine.Frame();
    }

    /// <summary>
    /// Type.member[.member|.index]... [args]: calls a method, or sets or prints a field or property.
    /// </summary>
    public static void Run(string line)
    {
        // No argument can hold a space; two quote marks stand for the empty string.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        if (words[0] == "wait")
        {
            Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
            return;
        }
        var path = words[0].Split('.');
        var args = words.Skip(1).ToArray();
        // Types match by simple name, game assembly first; an unknown name throws.
        var type = new[] { typeof(GameManager).Assembly, typeof(Engine).Assembly }.SelectMany(a => a.GetTypes()).First(t => t.Name == path[0]);
        // A component type starts from its first instance on an active object; any other type
        // starts from no target, so its first member must be static.
        object target = typeof(Component).IsAssignableFrom(type) ? UnityEngine.Object.FindObjectOfType(type) : null;
        for (int i = 1; i < path.Length; i++)
        {
            // A numeric segment indexes the current value, which must be an IList.
            if (int.TryParse(path[i], out int index))
            {
                target = ((IList)target)[index];
                continue;
            }
            // Looked up on the current value's runtime type, or on the named type while there is
            // none; a field or property read becomes the next value.
            var members = (target?.GetType() ?? type).GetMember(path[i], All);
            if (members[0] is MethodInfo)
            {
                // Overloads are told apart by argument count alone, and all remaining words go to
                // this method wherever it sits in the path.
                var method = members.OfType<MethodInfo>().First(m => m.GetParameters().Length == args.Length);
                var types = method.GetParameters().Select(p => p.ParameterType).ToArray();
                target = method.Invoke(target, args.Select((a, k) => Arg(a, types[k])).ToArray());
                if (method.ReturnType == typeof(void))
                    return;
            }
            else if (i == path.Length - 1 && args.Length > 0)
            {
                // Only the last segment, given words, is set, from the first word; more words are
                // ignored.
                if (members[0] is FieldInfo f)
                    f.SetValue(target, Arg(args[0], f.FieldType));
                else
                    ((PropertyInfo)members[0]).SetValue(target, Arg(args[0], ((PropertyInfo)members[0]).PropertyType));
                return;
            }
            else
                target = members[0] is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)members[0]).GetValue(target);
        }
        Print(target);
    }

    static object Arg(string text, Type type)
    {
        if (text == "\"\"")
            return string.Empty;
        if (type == typeof(Vector3))
        {
            // Three numbers with commas and no spaces, as in 10,0,0.
            var v = text.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return new Vector3(v[0], v[1], v[2]);
        }
        if (type == typeof(GameObject))
            return Resources.Load<GameObject>(text);
        return type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A list item by item, a plain class field by field, anything else as its text.
    /// </summary>
    static void Print(object value)
    {
        // Strings print whole, not as characters; list items print one by one, recursively, and
        // null prints as an empty line.
        if (value is IEnumerable list && value is not string)
            foreach (var item in list)
                Print(item);
        else if (value != null && value.GetType().IsClass && value is not string && value is not UnityEngine.Object)
            Console.WriteLine(string.Join(" ", value.GetType().GetFields().Select(f => f.Name + "=" + f.GetValue(value))));
        else
            Console.WriteLine(value);
    }
}
