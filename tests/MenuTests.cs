/*
 * Checks the level-select menu through Play.NewRun, optionally seeded by Play.Save, and the screen
 * dump, where each button prints as "button name on|off sprite name". Levels appear in blocks that
 * Forw and Prew page through.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void NewSaveOpensOnlyLevelOneOfTheFirstBlock()
    {
        Play.NewRun();
        string screen = Play.Run("screen");
        // A fresh save opens only Level1, and Level16 belongs to a later block that is not shown.
        Assert.Contains("button Level1 on sprite LevelOpened", screen);
        Assert.Contains("button Level2 off sprite LevelLocked", screen);
        Assert.DoesNotContain("Level16", screen);
    }

    [Fact]
    public void LevelsUpToTheHighestAreOpenWithTheCurrentMarked()
    {
        Play.NewRun(() => Play.Save(higest: 5, mission: 3));
        string screen = Play.Run("screen");
        // With higest 5 and mission 3, levels 1–5 are open: the current level shows LevelOpened,
        // the others LevelCompleted, and Level6 stays locked.
        Assert.Contains("button Level1 on sprite LevelCompleted", screen);
        Assert.Contains("button Level3 on sprite LevelOpened", screen);
        Assert.Contains("button Level5 on sprite LevelCompleted", screen);
        Assert.Contains("button Level6 off sprite LevelLocked", screen);
    }

    [Fact]
    public void ForwAndPrewPageThroughTheBlocksAndStopAtTheEnds()
    {
        Play.NewRun();
        // Two Forw taps reach the last block, which holds Level40 but not Level30, and there Forw
        // turns off. Two Prew taps return to the first block.
        string last = Play.Run("tap Forw", "tap Forw", "screen");
        Assert.Contains("button Level40 off", last);
        Assert.DoesNotContain("Level30", last);
        Assert.Contains("button Forw off", last);
        string first = Play.Run("tap Prew", "tap Prew", "screen");
        Assert.Contains("button Level1 on", first);
        Assert.Contains("button Prew off", first);
    }

    [Fact]
    public void AnOpenLevelLoadsTheGameOnThatMissionAndALockedOneDoesNothing()
    {
        Play.NewRun(() => Play.Save(higest: 2, mission: 2));
        // A locked level only reports that it is not interactable.
        Assert.Contains("Level3 is not interactable", Play.Run("tap Level3"));
        string loading = Play.Run("tap Level2", "screen");
        // The loading screen replaces the menu buttons, and its bar has moved before the Game
        // scene opens.
        Assert.Contains("text LoadingText", loading);
        Assert.DoesNotContain("button Survive", loading);
        Assert.True(Play.Find("ProgressBar").GetComponent<UnityEngine.UI.Slider>().value > 0);
        Assert.Contains("scene Game", Play.Run("wait 0.5", "screen"));
        Assert.Equal(2, StaticData.MissionLevel);
    }

    [Fact]
    public void SurviveOpensMissionZero()
    {
        Play.NewRun();
        string screen = Play.Run("tap Survive", "wait 0.5", "screen");
        Assert.Contains("scene Game", screen);
        Assert.Equal(0, StaticData.MissionLevel);
    }

    [Fact]
    public void EscapeQuitsAndClearDataWipesTheSave()
    {
        Play.NewRun(() => Play.Save(gold: 500));
        // ClearData removes the saved gold key, and Escape asks the engine to quit.
        Play.Run("send MenuController ClearData");
        Assert.False(PlayerPrefs.HasKey("GoldCurrent"));
        Play.Run("key Escape");
        Assert.True(Engine.QuitRequested);
    }
}
