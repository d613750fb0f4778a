/*
 * Tests the game's rules in isolation, with no frames run: StaticData's gold, levels, prices and
 * ally places on a fresh save; PlayerStats clamping and its change event; and Task's zone
 * requirement, required total and copying. xUnit builds a new class instance for each test, so
 * each StaticData test starts from FreshSave and each PlayerStats test from a new object.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StaticDataTests
{
    public StaticDataTests()
    {
        Play.FreshSave();
    }

    [Fact]
    public void AddGoldPastTheLevelsGoldRaisesTheLevelAndCarriesTheRest()
    {
        // 100 gold is not enough for level 2; the next 50 raise it and carry 50 forward, and a
        // further 100 leaves 20 at level 3.
        StaticData.AddGold(100);
        Assert.Equal(1, StaticData.PlayerLevel);
        StaticData.AddGold(50);
        Assert.Equal(2, StaticData.PlayerLevel);
        Assert.Equal(50, StaticData.GoldTotal);
        Assert.Equal(150, StaticData.GoldCurrent);
        StaticData.AddGold(100);
        Assert.Equal(3, StaticData.PlayerLevel);
        Assert.Equal(20, StaticData.GoldTotal);
        // Level 30 stays the top level however much gold is added.
        StaticData.PlayerLevel = 30;
        StaticData.AddGold(30000);
        Assert.Equal(30, StaticData.PlayerLevel);
    }

    [Fact]
    public void PriceAndValueFollowTheStatLevel()
    {
        StaticData.StatLevels[StatType.water] = 10;
        // Water at level 10 costs 1100 to upgrade and is worth 280; health, at level 1 on a fresh
        // save, costs 200 and is worth 100.
        Assert.Equal(1100, StaticData.GetUpgradePrice(StatType.water));
        Assert.Equal(280, StaticData.GetStatValue(StatType.water));
        Assert.Equal(200, StaticData.GetUpgradePrice(StatType.health));
        Assert.Equal(100, StaticData.GetStatValue(StatType.health));
    }

    [Fact]
    public void AllyInfoOpensPlacesByPlayerLevel()
    {
        StaticData.AllyInfo info = StaticData.ally_info;
        StaticData.PlayerLevel = 4;
        // Below level 5 there are no places at all, and level 5 opens the first.
        Assert.Equal(0, info.AllyCapacity);
        Assert.Equal(5, info.NextAllyLevel);
        Assert.False(info.AllyAllowed);
        StaticData.PlayerLevel = 26;
        Assert.Equal(3, info.AllyCapacity);
        Assert.Equal(35, info.NextAllyLevel);
        Assert.Equal(2, info.ChildCapacity);
        Assert.Equal(30, info.NextChildLevel);
        Assert.True(info.AllyAllowed && info.ChildAllowed);
        // Init marks all places as taken, so nothing more is allowed until the level opens more.
        info.Init(3, 2);
        Assert.False(info.AllyAllowed || info.ChildAllowed);
        StaticData.PlayerLevel = 35;
        Assert.Equal(4, info.AllyCapacity);
        Assert.Equal(3, info.ChildCapacity);
        info.Init(4, 3);
        // With every place filled at level 35, the next levels stay at 35 and 30.
        Assert.Equal(35, info.NextAllyLevel);
        Assert.Equal(30, info.NextChildLevel);
    }
}

public class PlayerStatsTests
{
    /// <summary>
    /// The arguments are the four maximums, and each value starts at its maximum: health 100,
    /// energy 50, hunger 80, water 60.
    /// </summary>
    PlayerStats stats = new PlayerStats(100, 50, 80, 60);

    [Fact]
    public void ValuesStayBetweenZeroAndMax()
    {
        stats[StatType.health] = 150;
        Assert.Equal(100, stats[StatType.health]);
        stats[StatType.health] = -5;
        Assert.Equal(0, stats[StatType.health]);
        // Decrementing at zero stays at zero instead of going negative.
        stats.Decriment(StatType.health);
        Assert.Equal(0, stats[StatType.health]);

        stats.AddValue(StatType.energy, 30);
        Assert.Equal(50, stats[StatType.energy]);
        stats.AddValue(StatType.energy, -20);
        Assert.Equal(30, stats[StatType.energy]);
        stats.AddValue(StatType.energy, -70);
        Assert.Equal(0, stats[StatType.energy]);

        // Incrementing at the maximum leaves hunger at 80.
        stats.Incriment(StatType.hunger);
        Assert.Equal(80, stats[StatType.hunger]);
        stats.Decriment(StatType.hunger);
        Assert.Equal(79, stats[StatType.hunger]);
    }

    [Fact]
    public void OnValueChangedGetsTheClampedValue()
    {
        var seen = new List<(StatType, int)>();
        stats.OnValueChanged += (type, value) => seen.Add((type, value));
        stats[StatType.water] = 999;
        stats.AddValue(StatType.hunger, -100);
        stats.Decriment(StatType.energy);
        // The event reports the value after clamping: 999 water comes in as 60, and hunger minus
        // 100 as 0.
        Assert.Equal(new List<(StatType, int)> { (StatType.water, 60), (StatType.hunger, 0), (StatType.energy, 49) }, seen);
    }
}

public class TaskTests
{
    [Fact]
    public void ZoneReqNeedsPointAndRadius()
    {
        var task = new Task();
        task.radius = 10;
        // A zone needs both a point and a radius above zero.
        Assert.False(task.ZoneReq);
        task.point = new GameObject("point").transform;
        Assert.True(task.ZoneReq);
        task.radius = 0;
        Assert.False(task.ZoneReq);
    }

    [Fact]
    public void TotalReqSumsTheCounts()
    {
        var task = new Task("Kill", TaskAction.Kill, null, new Task.TaskKeyValuePair("Shark", 2));
        task.task_keys_values.Add(new Task.TaskKeyValuePair("Seal", 3));
        Assert.Equal(5, task.TotalReq);
        task.task_keys_values = null;
        // With no list the total is 0 rather than an error.
        Assert.Equal(0, task.TotalReq);
    }

    [Fact]
    public void CopyHasAListOfItsOwn()
    {
        var task = new Task("Eat", TaskAction.Eat, null, new Task.TaskKeyValuePair("Fish", 4));
        task.reward = 300;
        Task copy = task.Copy();
        copy.task_keys_values.Add(new Task.TaskKeyValuePair("Seal", 1));
        // Adding to the copy's list leaves the original's total at 4, so the two lists are
        // separate objects.
        Assert.Equal(4, task.TotalReq);
        Assert.Equal(5, copy.TotalReq);
        Assert.Equal(300, copy.reward);
        Assert.Equal(TaskAction.Eat, copy.action_req);
    }
}
