using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The tests change the working directory and share the scripts' static fields: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the program as a player does: a fresh game folder with the stand-in data, the scripts'
// statics as at a new start, then Player's scenes and frames.
static class Run
{
    // The scripts' static fields as at a fresh start, taken before any test runs them.
    static readonly List<(FieldInfo, object)> start = new List<(FieldInfo, object)>();

    static Run()
    {
        foreach (Type type in typeof(TN_Menu).Assembly.GetTypes())
        {
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!f.IsLiteral && !f.IsInitOnly) start.Add((f, Copy(f.GetValue(null))));
            }
        }
    }

    static object Copy(object value)
    {
        if (!(value is Array a)) return value;
        Array c = (Array)a.Clone();
        if (a.Rank == 1) for (int i = 0; i < a.Length; i++) c.SetValue(Copy(a.GetValue(i)), i);
        return c;
    }

    public static string Folder(bool data = true)
    {
        string dir = Path.Combine(Path.GetTempPath(), "univtn-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        if (data) GameData.Write(dir);
        Directory.SetCurrentDirectory(dir);
        Fresh();
        return dir;
    }

    // The scripts' statics and the engine's clock as at a new start of the program.
    public static void Fresh()
    {
        foreach ((FieldInfo f, object value) in start) f.SetValue(null, Copy(value));
        Time.time = 0f;
        Time.realtimeSinceStartup = 0f;
        UnityEngine.Random.Reset();
        Screen.SetResolution(1920, 1080, FullScreenMode.FullScreenWindow);
    }

    // A script's own (private) field or method, for checks the scene does not show otherwise.
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    public static T Get<T>(object script, string name) => (T)script.GetType().GetField(name, Any).GetValue(script);

    public static T Get<T>(Type type, string name) => (T)type.GetField(name, Any).GetValue(null);

    public static object Call(object script, string name, params object[] args) =>
        script.GetType().GetMethod(name, Any).Invoke(script, args);

    // A fresh folder, the menu started, and `return` pressed: the game scene has woken up.
    public static void Game()
    {
        Folder();
        Host.Start(false);
        Host.Frame("return");
        Assert.Equal(Host.GameScene, Host.Scene);
    }

    // Starts the menu and runs the given frames (one input line each, "N:" repeats).
    public static void Lines(params string[] lines)
    {
        Host.Run(new StringReader(string.Join("\n", lines)), false);
        Assert.Equal(0, Host.Exceptions);
    }
}
