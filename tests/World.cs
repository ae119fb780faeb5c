using System;
using System.IO;
using System.Reflection;
using SecureMe;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the host's scenes through the engine stand-in's frame loop, as the example does.</summary>
public static class World
{
    public const int EmptyScene = 2;

    static World()
    {
        Scenes.Register();
        EngineHost.RegisterScene(EmptyScene, () => { });
    }

    /// <summary>A prefs file of the test's own, then the saved values the test relies on.</summary>
    public static void Saved(float money = 0, float best = 0, string selected = "")
    {
        Environment.SetEnvironmentVariable("SECUREPREFS_FILE", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt"));
        typeof(SecurePrefs).GetField("values", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        StaticDataStore.TotalMoney = money;
        StaticDataStore.BestScore = best;
        StaticDataStore.SelectedSkateId = selected;
    }

    public static void Start(int scene)
    {
        EngineHost.Start(scene);
        Frames(2);
    }

    public static SkateListMenuController Menu(float money = 0, float best = 0, string selected = "Basic")
    {
        Saved(money, best, selected);
        Start(0);
        return Find<SkateListMenuController>();
    }

    /// <summary>The ride on the Basic board, its tutorial ended with Space, riding for a few frames.</summary>
    public static SkateScript Ride()
    {
        Menu();
        Find<MenuManager>().LoadLevel();
        Frames(2);
        Key();
        Frames(5);
        return Find<SkateScript>();
    }

    public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    public static void Frames(int count) { for (int i = 0; i < count; i++) EngineHost.Frame(); }

    /// <summary>Runs frames until the condition holds, at most limit.</summary>
    public static bool Until(Func<bool> condition, int limit)
    {
        for (int i = 0; i < limit && !condition(); i++) EngineHost.Frame();
        return condition();
    }

    public static void Tap(float x, float y)
    {
        Input.SetMouse(true, new Vector2(x, y));
        Frames(1);
        Input.SetMouse(false);
        Frames(1);
    }

    public static void Key()
    {
        Input.SetKey(KeyCode.Space, true);
        Frames(1);
        Input.SetKey(KeyCode.Space, false);
    }

    public static string Log(Action action)
    {
        var previous = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { action(); } finally { Console.SetOut(previous); }
        return log.ToString();
    }
}
