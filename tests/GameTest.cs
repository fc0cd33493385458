using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the example's scene afresh, as the host does, with its own settings file.</summary>
public abstract class GameTest : IDisposable
{
    readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");

    protected GameTest(int scene = 0)
    {
        PlayerPrefs.FilePath = prefs;
        Engine.Out = TextWriter.Null;
        Host.Start(scene);
    }

    public void Dispose() => File.Delete(prefs);

    protected static void Do(params string[] commands)
    {
        foreach (var c in commands) Host.Execute(c);
    }

    protected static bool Saw(string text) => Engine.Lines.Any(l => l.Contains(text));

    /// <summary>The game time of the first line that contains text.</summary>
    protected static float At(string text) =>
        float.Parse(Engine.Lines.First(l => l.Contains(text)).Substring(1).Split(']')[0], System.Globalization.CultureInfo.InvariantCulture);

    protected static int Count(string text) => Engine.Lines.Count(l => l.Contains(text));

    protected static GameObject Player => GameManager.gameManager.LocalPlayer;

    protected static T[] All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>();

    protected static GameObject Find(string name) => All<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);

    protected static object Field(object target, string name)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
            if (t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) is FieldInfo f) return f.GetValue(target);
        throw new MissingFieldException(name);
    }

    protected static void SinglePlayer() => Do("wait 0.5", "ui Menu UI_OnSingleplayerClicked", "wait 1.5");

    protected static void CreateRoom(string name, string password) =>
        Do("wait 0.5", "ui Menu UI_EnableMenu 2", $"type RoomName {name}", $"type RoomPassword {password}", "ui Rooms CreateRoom", "wait 1.5");

    /// <summary>Turns the body right (1) or left (-1) for the given time, at mouse speed 1.</summary>
    protected static void Turn(float seconds, int direction) => Do($"axis \"Mouse X\" {direction}", $"wait {seconds}", "axis \"Mouse X\" 0");

    /// <summary>Turns the view down for the given time, at mouse speed 1.</summary>
    protected static void LookDown(float seconds) => Do("axis \"Mouse Y\" -1", $"wait {seconds}", "axis \"Mouse Y\" 0");

    /// <summary>Opens the spawn menu, the category's page, clicks the floater and closes the menu; returns what came.</summary>
    protected static GameObject Spawn(string category, string label, string prefab)
    {
        Do("key Q", $"ui {category} UI_OnClick", $"ui \"{label}\" UI_OnClick", "key Q");
        return Find(prefab + "(Clone)");
    }
}
