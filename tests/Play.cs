using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The game keeps static state (StaticData, singletons): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the program as a player would: a new run of the host on a save of its own, typed commands, printed lines.
public static class Play
{
    // A new run of the program: a new save file (written by `save`, if given), statics as a new process has them, the Menu open.
    public static void NewRun(Action save = null)
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(Path.GetTempPath(), "orca-tests-" + Guid.NewGuid() + ".txt"));
        save?.Invoke();
        Restart();
    }

    // The program started again on the same save.
    public static void Restart()
    {
        typeof(StaticData).GetField("loaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        StaticData.MissionLevel = 1;
        StaticData.TutorialCompleted = false;
        Time.timeScale = 1;
        Engine.QuitRequested = false;
        Engine.Log = TextWriter.Null;
        Host.Start();
    }

    // StaticData loaded from a save of its own, then set back to a new game's values.
    public static void FreshSave()
    {
        NewRun();
        StaticData.LoadDefault();
        StaticData.ally_info.Init(0, 0);
    }

    // A save as the game writes it.
    public static void Save(int gold = 0, int level = 1, int higest = 1, int mission = 1, bool tutorial = true)
    {
        PlayerPrefs.SetInt("GoldCurrent", gold);
        PlayerPrefs.SetInt("GoldTotal", 0);
        PlayerPrefs.SetInt("PlayerLevel", level);
        PlayerPrefs.SetInt("HigestLevel", higest);
        PlayerPrefs.SetInt("MissionLevel", mission);
        PlayerPrefs.SetInt("TutorialCompleted", tutorial ? 1 : 0);
        foreach (var stat in new[] { "HealthLevel", "EnergyLevel", "HungerLevel", "WaterLevel" }) PlayerPrefs.SetInt(stat, 1);
    }

    // Runs typed commands and returns what the program printed.
    public static string Run(params string[] commands)
    {
        var old = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { foreach (var c in commands) Host.Run(c); }
        finally { Console.SetOut(old); }
        return output.ToString();
    }

    // Opens a mission from the menu on a save that has it open, and lets the Game scene start.
    public static string Mission(int mission, int level = 1, int gold = 0)
    {
        NewRun(() => Save(gold, level, Math.Max(mission, 1), mission));
        var pages = Enumerable.Repeat("tap Forw", Math.Max(mission - 1, 0) / 15);
        return Run(pages.Append(mission == 0 ? "tap Survive" : "tap Level" + mission).Append("wait 0.5").ToArray());
    }

    public static GameObject Find(string name) { return Host.Find(name); }

    // Runs frames until done holds, ten seconds at most.
    public static void Until(Func<bool> done)
    {
        for (int i = 0; i < 100 && !done(); i++) Run("wait 0.1");
        Assert.True(done());
    }
}
