using System;
using System.IO;
using Xunit;

// The game keeps static state (StaticData, singletons): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestEnv
{
    static TestEnv()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(Path.GetTempPath(), "orca-tests-" + Guid.NewGuid() + ".txt"));
    }

    // StaticData loaded from a save of its own, then set back to a new game's values.
    public static void FreshSave()
    {
        StaticData.Init();
        StaticData.LoadDefault();
        StaticData.ally_info.Init(0, 0);
    }
}
