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
        StaticData.AddGold(100);
        Assert.Equal(1, StaticData.PlayerLevel);
        StaticData.AddGold(50);
        Assert.Equal(2, StaticData.PlayerLevel);
        Assert.Equal(50, StaticData.GoldTotal);
        Assert.Equal(150, StaticData.GoldCurrent);
        StaticData.AddGold(100);
        Assert.Equal(3, StaticData.PlayerLevel);
        Assert.Equal(20, StaticData.GoldTotal);
    }

    [Theory]
    [InlineData(1, 200, 100)]
    [InlineData(3, 400, 140)]
    [InlineData(10, 1100, 280)]
    public void PriceAndValueFollowTheStatLevel(int level, int price, int value)
    {
        StaticData.StatLevels[StatType.water] = level;
        Assert.Equal(price, StaticData.GetUpgradePrice(StatType.water));
        Assert.Equal(value, StaticData.GetStatValue(StatType.water));
        Assert.Equal(100, StaticData.GetStatValue(StatType.health));
    }

    [Theory]
    [InlineData(1, 0, 5, 0, 10)]
    [InlineData(5, 1, 15, 0, 10)]
    [InlineData(10, 1, 15, 1, 20)]
    [InlineData(26, 3, 35, 2, 30)]
    public void AllyInfoOpensPlacesByPlayerLevel(int level, int allies, int nextAlly, int children, int nextChild)
    {
        StaticData.PlayerLevel = level;
        StaticData.AllyInfo info = StaticData.ally_info;
        Assert.Equal(allies, info.AllyCapacity);
        Assert.Equal(nextAlly, info.NextAllyLevel);
        Assert.Equal(children, info.ChildCapacity);
        Assert.Equal(nextChild, info.NextChildLevel);
        Assert.Equal(allies > 0, info.AllyAllowed);
        Assert.Equal(children > 0, info.ChildAllowed);
        info.Init(allies, children);
        Assert.False(info.AllyAllowed);
        Assert.False(info.ChildAllowed);
    }
}

public class PlayerStatsTests
{
    PlayerStats stats = new PlayerStats(100, 50, 80, 60);

    [Fact]
    public void ValuesStayBetweenZeroAndMax()
    {
        stats[StatType.health] = 150;
        Assert.Equal(100, stats[StatType.health]);
        stats[StatType.health] = -5;
        Assert.Equal(0, stats[StatType.health]);
        stats.Decriment(StatType.health);
        Assert.Equal(0, stats[StatType.health]);

        stats.AddValue(StatType.energy, 30);
        Assert.Equal(50, stats[StatType.energy]);
        stats.AddValue(StatType.energy, -20);
        Assert.Equal(30, stats[StatType.energy]);
        stats.AddValue(StatType.energy, -70);
        Assert.Equal(0, stats[StatType.energy]);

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
        Assert.Equal(0, task.TotalReq);
    }

    [Fact]
    public void CopyHasAListOfItsOwn()
    {
        var task = new Task("Eat", TaskAction.Eat, null, new Task.TaskKeyValuePair("Fish", 4));
        task.reward = 300;
        Task copy = task.Copy();
        copy.task_keys_values.Add(new Task.TaskKeyValuePair("Seal", 1));
        Assert.Equal(4, task.TotalReq);
        Assert.Equal(5, copy.TotalReq);
        Assert.Equal(300, copy.reward);
        Assert.Equal(TaskAction.Eat, copy.action_req);
    }
}
