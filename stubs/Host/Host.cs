// Stand-in for the Unity engine's player: loads scene Main, runs frames paced to the clock and
// takes typed commands on standard input (listed in README.md). The tests use the same commands.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    public const float FrameLength = 1f / 30f;

    public static int Main(string[] args)
    {
        string prefs = "playerprefs.json";
        for (int i = 0; i < args.Length - 1; i++)
            if (args[i] == "--prefs") prefs = args[i + 1];
        Start(prefs);

        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();

        var clock = Stopwatch.StartNew();
        double last = 0, waitUntil = 0;
        while (true)
        {
            double now = clock.Elapsed.TotalSeconds;
            if (now >= waitUntil)
            {
                if (lines.TryTake(out string line))
                {
                    string[] words = line.Trim().Split(' ', 2);
                    if (words[0] == "quit") break;
                    if (words[0] == "wait") waitUntil = now + double.Parse(words[1], CultureInfo.InvariantCulture);
                    else Console.Write(Execute(line));
                    continue;
                }
                if (lines.IsCompleted) break;
            }
            // Gaps longer than 0.1 s reach the frame as 0.1 s, whereas Unity caps Time.deltaTime
            // at Time.maximumDeltaTime, which is a third of a second by default.
            Engine.Frame((float)Math.Min(now - last, 0.1));
            last = now;
            double sleep = FrameLength - (clock.Elapsed.TotalSeconds - now);
            if (sleep > 0) Thread.Sleep(TimeSpan.FromSeconds(sleep));
        }
        return 0;
    }

    /// <summary>Loads the game's assembly and scene Main, with the player prefs kept in the given file.</summary>
    public static void Start(string prefsFile)
    {
        PlayerPrefs.UseFile(prefsFile);
        Assembly.Load("Game");
        Engine.LoadScene("Main");
        Engine.Frame(0);
    }

    /// <summary>Runs every command but wait and quit; gives what it prints.</summary>
    public static string Execute(string line)
    {
        string[] words = line.Trim().Split(' ');
        try
        {
            switch (words[0])
            {
                case "call": return Call(words[1], words[2]);
                case "type":
                    Find(words[1]).GetComponent<InputField>().text = string.Join(" ", words.Skip(2));
                    return "";
                case "stick":
                    Joystick.Hold(Number(words[1]), Number(words[2]));
                    return "";
                case "mouse":
                    Input.SetMouse(words[1] != "up", words[1] == "up" ? Input.mousePosition : new Vector3(Number(words[2]), Number(words[3]), 0));
                    return "";
                case "pause":
                case "resume":
                    Engine.ApplicationPause(words[0] == "pause");
                    return "";
                case "network":
                    Application.internetReachability = words[1] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                    return "";
                case "show": return Show(words.Length > 1 ? string.Join(" ", words.Skip(1)) : null);
                case "get": return Get(words[1], words[2]) + "\n";
                case "": return "";
                default: return "unknown command " + words[0] + "\n";
            }
        }
        catch (Exception e)
        {
            return "command failed: " + (e.InnerException ?? e).Message + "\n";
        }
    }

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>The first active object with that name; "(Clone)" may be left off.</summary>
    public static GameObject Find(string name) =>
        Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && (g.name == name || g.name == name + "(Clone)"))
        ?? throw new ArgumentException("no active object named " + name);

    /// <summary>A button press: calls that public method.</summary>
    public static string Call(string name, string componentMethod)
    {
        string[] parts = componentMethod.Split('.');
        Component component = FindComponent(Find(name), parts[0]);
        MethodInfo method = component.GetType().GetMethod(parts[1], BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null)
            ?? throw new ArgumentException(parts[0] + " has no public method " + parts[1]);
        method.Invoke(component, null);
        return "";
    }

    static Component FindComponent(GameObject go, string typeName) =>
        go.GetComponentsInChildren<Component>().FirstOrDefault(c => c.gameObject == go && c.GetType().Name == typeName)
        ?? throw new ArgumentException(go.name + " has no " + typeName);

    /// <summary>One field's (or property's) value.</summary>
    public static string Get(string name, string componentField)
    {
        string[] parts = componentField.Split('.');
        Component component = FindComponent(Find(name), parts[0]);
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        for (Type t = component.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(parts[1], flags | BindingFlags.DeclaredOnly);
            if (f != null) return Format(f.GetValue(component));
            PropertyInfo p = t.GetProperty(parts[1], flags | BindingFlags.DeclaredOnly);
            if (p != null) return Format(p.GetValue(component));
        }
        throw new ArgumentException(parts[0] + " has no field " + parts[1]);
    }

    static string Format(object value) => value is Array a ? "[" + string.Join(", ", a.Cast<object>().Select(Format)) + "]" : value == null ? "null" : value.ToString();

    /// <summary>The screen: active objects under NAME (or all) with what they show.</summary>
    public static string Show(string name)
    {
        var text = new StringBuilder();
        if (name != null) Show(Find(name).transform, 0, text);
        else foreach (GameObject root in Engine.SceneObjects().Where(g => g.transform.parent == null).ToList()) Show(root.transform, 0, text);
        return text.ToString();
    }

    static void Show(Transform t, int depth, StringBuilder text)
    {
        GameObject go = t.gameObject;
        if (!go.activeInHierarchy) return;
        var line = new StringBuilder(new string(' ', depth * 2) + go.name);
        foreach (Component c in go.GetComponentsInChildren<Component>().Where(c => c.gameObject == go))
        {
            if (c is Text label) line.Append(" [" + label.text + "]");
            if (c is InputField field) line.Append(" {" + field.text + "}");
            if (c is Image image) line.Append(" <" + (image.sprite == null ? "" : image.sprite.name) + (image.fillAmount < 1 ? " " + image.fillAmount.ToString("0.00") : "") + ">");
            if (c is Animator animator && animator.state != "") line.Append(" (" + animator.state + ")");
        }
        text.Append(line).Append('\n');
        for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i), depth + 1, text);
    }
}
