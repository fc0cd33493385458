// The host: what Unity does for the game's scripts here. It loads the scenes (Scenes.cs), runs
// frames of fixed length and turns one command a line into input, clicks and other players' actions.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Photon.Pun;
using TMPro;
using UnityEngine;

public static class Host
{
    public static void Start(int scene = 0)
    {
        Engine.SceneBuilder = Scenes.Build;
        Engine.Start(scene);
    }

    public static void Main()
    {
        Start();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) Execute(line);
    }

    /// <summary>Runs one command: wait, key, hold, release, mouse, axis, ui, type or peer.</summary>
    public static void Execute(string line)
    {
        var args = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
        if (args.Length == 0 || args[0].StartsWith("#")) return;
        string Arg(int i) => i < args.Length ? args[i] : "";
        try
        {
            switch (args[0])
            {
                case "wait": Engine.Run(float.Parse(Arg(1), CultureInfo.InvariantCulture)); break;
                case "key": Input.Press(Key(Arg(1))); Engine.Step(); Input.Release(Key(Arg(1))); Engine.Step(); break;
                case "hold": Input.Press(Key(Arg(1))); Engine.Step(); break;
                case "release": Input.Release(Key(Arg(1))); Engine.Step(); break;
                case "mouse": Input.Click(int.Parse(Arg(1))); Engine.Step(); break;
                case "axis": Input.SetAxis(Arg(1), float.Parse(Arg(2), CultureInfo.InvariantCulture)); break;
                case "ui": Click(Arg(1), Arg(2), args.Length > 3 ? Arg(3) : null); break;
                case "type": Clickable(Arg(1)).GetComponent<TMP_InputField>().text = string.Join(" ", args.Skip(2)); break;
                case "peer" when Arg(1) == "room": PhotonServer.PeerRoom(Arg(2), Arg(3)); break;
                case "peer" when Arg(1) == "join": PhotonServer.PeerJoin(Arg(2)); break;
                case "peer" when Arg(1) == "leave": PhotonServer.PeerLeave(Arg(2)); break;
                default: Engine.Show("host: unknown command: " + line); break;
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidOperationException || e is NullReferenceException)
        {
            Engine.Show($"host: cannot run '{line}': {e.Message}");
        }
    }

    static KeyCode Key(string name) => Enum.Parse<KeyCode>(name, true);

    /// <summary>The active object named or labelled target with no disabled canvas above it, as a click could reach it.</summary>
    public static GameObject Clickable(string target) =>
        UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
            .Where(go => go.name == target || Enumerable.Range(0, go.transform.childCount).Any(i => go.transform.GetChild(i).GetComponent<TMP_Text>()?.text == target))
            .FirstOrDefault(go => go.activeInHierarchy && Shown(go.transform))
        ?? throw new InvalidOperationException($"nothing clickable is named or labelled '{target}'");

    static bool Shown(Transform t) => t == null || (t.GetComponent<Canvas>()?.enabled ?? true) && Shown(t.parent);

    /// <summary>What a button, slider or edit does: a public method or property of the target, with the argument converted.</summary>
    static void Click(string target, string member, string arg)
    {
        var go = Clickable(target);
        foreach (var c in go.GetComponents<Component>())
        {
            var m = c.GetType().GetMethods().FirstOrDefault(x => x.Name == member && x.GetParameters().Length == (arg == null ? 0 : 1));
            var p = c.GetType().GetProperty(member);
            if (m == null && (p == null || !p.CanWrite)) continue;
            var type = m?.GetParameters().FirstOrDefault()?.ParameterType ?? p?.PropertyType;
            var value = arg == null ? null : Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
            try
            {
                if (m != null) m.Invoke(c, arg == null ? new object[0] : new[] { value });
                else p.SetValue(c, value);
                return;
            }
            catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); return; }
        }
        throw new InvalidOperationException($"'{target}' has no {member}");
    }
}
