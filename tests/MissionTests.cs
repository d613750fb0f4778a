/*
 * Plays missions through TaskController, which keeps the parsed list of tasks and the Current_task
 * with its action, required keys and counts, target point, description and reward. Open starts a
 * mission with a seeded Random so that creature placement repeats, and the kill, eat and move
 * steps act on Current_task.point. Progress, rewards and titles are read from the screen dump.
 * Later tests cover winning, saving the highest level, the editor commands that build the
 * missions, parsing, and the zone radius for each action.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MissionTests
{
    static TaskController TC => Play.Find("TaskController").GetComponent<TaskController>();
    static Transform Player => PlayerController.Instance.transform;
    static SetObjActiveOnLevel Soal => Play.Find("Missions").GetComponent<SetObjActiveOnLevel>();

    // Opens a mission from the menu, paging to its block first.
    static string Open(int mission, int level = 1, int gold = 0)
    {
        // Seeding with the mission number makes its random choices repeat on every run.
        Random.InitState(mission);
        string printed = Play.Mission(mission, level, gold);
        // Every description starts with the mission number in brackets, which confirms that the
        // right mission opened.
        Assert.StartsWith("[" + mission + "]", TC.Current_task.description);
        return printed;
    }

    // Swims up to the mission's target and bites it until it dies; tapping Eat too when asked.
    static string KillTarget(bool eat = false)
    {
        var target = TC.Current_task.point.GetComponent<NPCBehaviour>();
        string printed = "";
        // At most ten rounds, so a target that never dies fails the assertion instead of looping
        // forever.
        for (int i = 0; i < 10 && !target.Dead; i++)
        {
            // The player is placed 3 behind the target again each round because the target may
            // move between bites.
            Player.position = target.transform.position + new Vector3(0, 0, -3);
            printed += Play.Run("wait 0.1", "tap Attack", "wait 1");
        }
        Assert.True(target.Dead);
        if (eat)
        {
            Player.position = target.transform.position + new Vector3(0, 0, -3);
            printed += Play.Run("wait 0.1", "tap Eat", "wait 0.1");
        }
        return printed;
    }

    [Fact]
    public void OpeningALevelShowsTheSaveTheMissionAnInterstitialAndCreaturesAround()
    {
        string opened = Open(1, level: 3, gold: 250);
        // Opening a level shows an interstitial ad.
        Assert.Contains("[ad] interstitial shown", opened);
        var spawned = new List<Vector3>();
        // OnSpawn records each creature placed during the 3 s wait. Each must be 40–120 away on x
        // and z and between y -60 and 0.
        BotController.Instance.OnSpawn += f => spawned.Add(f.transform.position);
        string screen = Play.Run("screen", "wait 3", "screen");
        Assert.Contains("text Gold: 250", screen);
        Assert.Contains("text Level: 3", screen);
        // PopupText and MissionText both show the mission title, and the counter starts at 0/3.
        Assert.Contains("text PopupText: [1] Kill 3 Tuna Point 1", screen);
        Assert.Contains("text MissionText: [1] Kill 3 Tuna Point 1", screen);
        Assert.Contains("text MissionProgress: 0/3", screen);
        Assert.Contains("time running", screen);
        Assert.Contains("creature Tuna(Clone)", screen);
        Assert.True(spawned.Count >= 2);
        foreach (var p in spawned)
        {
            float d = new Vector2(p.x - Player.position.x, p.z - Player.position.z).magnitude;
            Assert.InRange(d, 40, 120);
            Assert.InRange(p.y, -60, 0);
        }
    }

    [Fact]
    public void TheVeryFirstGameOpensTheTutorial()
    {
        // With the tutorial not yet seen, the first game opens paused on the tutorial text.
        Play.NewRun(() => Play.Save(tutorial: false));
        string screen = Play.Run("tap Level1", "wait 0.5", "screen");
        Assert.Contains("scene Game, time stopped", screen);
        Assert.Contains("text TutorialText", screen);
    }

    [Fact]
    public void EveryMissionOpensAndRunsFiveSecondsWithoutAnException()
    {
        // Each of missions 0 to 40 runs for five seconds and must leave Engine.Exceptions
        // unchanged.
        for (int m = 0; m <= 40; m++)
        {
            int before = Engine.Exceptions;
            Open(m);
            Play.Run("wait 5");
            Assert.True(Engine.Exceptions == before, "mission " + m);
        }
    }

    [Fact]
    public void KillCountsEachTargetFindsTheNextAndTheLastWins()
    {
        Open(1);
        // The direction arrow shows for a mission that has a target.
        Assert.True(Play.Find("Arrow").activeSelf);
        var first = TC.Current_task.point;
        Assert.Equal("Tuna", first.GetComponent<NPCBehaviour>().task_keys[0]);
        // The first target is a flagged Tuna. Each kill adds one, the next target is a different
        // living creature, and the third kill wins the 100 reward.
        Assert.True(first.GetComponent<NPCBehaviour>().DotReturnPullWhileNotEated);
        KillTarget();
        Assert.Contains("text MissionProgress: 1/3", Play.Run("screen"));
        Assert.Equal(3, TC.tasks[1].TotalReq);
        var next = TC.Current_task.point.GetComponent<NPCBehaviour>();
        Assert.NotSame(first, next.transform);
        Assert.False(next.Dead);
        KillTarget();
        KillTarget();
        string screen = Play.Run("screen");
        Assert.Contains("text MissionProgress: 3/3", screen);
        Assert.Contains("text Reward: 100", screen);
    }

    [Fact]
    public void EatCountsEachEatenTargetAndTheLastWins()
    {
        Open(3);
        KillTarget();
        // In an Eat mission a kill counts nothing; only eating the dead target adds one.
        Assert.Contains("text MissionProgress: 0/2", Play.Run("screen"));
        Player.position = TC.Current_task.point.position + new Vector3(0, 0, -3);
        Play.Run("wait 0.1", "tap Eat", "wait 0.1");
        Assert.Contains("text MissionProgress: 1/2", Play.Run("screen"));
        // After the eat, Current_task.point has moved to a living target. Killing and eating it
        // plays the Eat sound and wins the 300 reward.
        Assert.False(TC.Current_task.point.GetComponent<NPCBehaviour>().Dead);
        string printed = KillTarget(eat: true);
        Assert.Contains("[sound] Eat", printed);
        string screen = Play.Run("screen");
        Assert.Contains("text MissionProgress: 2/2", screen);
        Assert.Contains("text Reward: 300", screen);
    }

    [Fact]
    public void SaveCountsTheAttackersRoundTheBabyDolphin()
    {
        Open(4);
        var mission = Soal.setActiveObj[4].transform;
        var dolphin = mission.GetComponentsInChildren<NPCBehaviour>().Single(n => n.name.StartsWith("Dolphin"));
        // The two attackers are the QuestItem creatures. Both are within 10 of the baby dolphin,
        // one of them is the current target, and the zone radius is 5.
        var attackers = mission.GetComponentsInChildren<QuestItem>().Select(q => q.GetComponent<NPCBehaviour>()).ToArray();
        Assert.Equal(2, attackers.Length);
        Assert.Contains(TC.Current_task.point.GetComponent<NPCBehaviour>(), attackers);
        Assert.All(attackers, a => Assert.True(Vector3.Distance(a.transform.position, dolphin.transform.position) < 10));
        Assert.Equal(5, TC.GetComponent<SphereCollider>().radius);
        Play.Run("send TaskController TelepotFromMissionTarget");
        // Fourteen rounds cover both attackers. After the first dies the counter must read 1/2,
        // and with both dead the mission pays 400.
        for (int i = 0; i < 14 && !attackers.All(a => a.Dead); i++)
        {
            Player.position = attackers.First(a => !a.Dead).transform.position + new Vector3(0, 0, -3);
            Play.Run("wait 0.1", "tap Attack", "wait 1");
            if (attackers.Count(a => a.Dead) == 1) Assert.Contains("text MissionProgress: 1/2", Play.Run("screen"));
        }
        string screen = Play.Run("screen");
        Assert.Contains("text MissionProgress: 2/2", screen);
        Assert.Contains("text Reward: 400", screen);
    }

    [Fact]
    public void ReachFollowsTheShoalAndCompletesInItsZone()
    {
        Open(7);
        var center = TC.Current_task.point;
        Assert.Equal("Center M:(7)", center.name);
        var shoal = Soal.setActiveObj[7].GetComponentsInChildren<NPCDance>();
        Assert.Equal(3, shoal.Length);
        // A Reach mission prints an empty progress line.
        Assert.Contains("text MissionProgress: \n", Play.Run("wait 3", "screen").Replace("\r", ""));
        // After 3 s each dancer is within 8 of its target and the task zone within 8 of the
        // centre, so the zone moves with the shoal; entering it pays 600.
        Assert.All(shoal, d => Assert.True(Vector3.Distance(d.transform.position, d.target.position) < 8));
        Assert.True(Vector3.Distance(TC.transform.position, center.position) < 8);
        Player.position = center.position;
        Assert.Contains("text Reward: 600", Play.Run("wait 0.2", "screen"));

        Open(2);
        // Mission 2's Reach zone is 50 around UnderWaterPoint and pays 200.
        Assert.Equal(50, TC.GetComponent<SphereCollider>().radius);
        Player.position = Play.Find("UnderWaterPoint").transform.position;
        Assert.Contains("text Reward: 200", Play.Run("wait 0.2", "screen"));
    }

    [Fact]
    public void BringCompletesWhenTheBabyReachesItsMother()
    {
        Open(6);
        var mother = TC.Current_task.point;
        var baby = Play.Find("LostBaby").transform;
        Assert.Equal("Mother 6", mother.name);
        // The teleport puts the player 44 along z from the mother, with the following baby 40
        // further on.
        Assert.Contains("followers 1: LostBaby", Play.Run("send TaskController TelepotFromMissionTarget", "screen"));
        Assert.Equal(mother.position + new Vector3(0, 0, 44), Player.position);
        Assert.Equal(Player.position + new Vector3(0, 0, 40), baby.position);
        // Pushing the stick forward for 2.2 s, releasing it and waiting 4 s brings the baby to its
        // mother, which sets TofindMother and pays 550.
        string screen = Play.Run("stick 0 1", "wait 2.2", "stick 0 0", "wait 4", "screen");
        Assert.True(baby.GetComponent<FollwingAnimals>().TofindMother);
        Assert.Contains("text Reward: 550", screen);
    }

    [Fact]
    public void WinShowsTheRewardAddsGoldSavesTheHighestAndItsButtonsWork()
    {
        Open(3, gold: 40);
        // Winning mission 3 with 40 gold shows the rate-us line and an ad, pays 300 for a total of
        // 340, stops time and saves 4 as HigestLevel.
        string won = Play.Run("tap Win", "screen");
        Assert.Contains("[rate-us] shown", won);
        Assert.Contains("[ad] interstitial shown", won);
        Assert.Contains("text Reward: 300", won);
        Assert.Contains("time stopped", won);
        Assert.Equal(340, StaticData.GoldCurrent);
        Assert.Equal(4, PlayerPrefs.GetInt("HigestLevel"));
        Assert.Contains("text MissionText: [4] Save", Play.Run("tap Next", "wait 0.5", "screen"));
        Assert.Equal(4, PlayerPrefs.GetInt("MissionLevel"));
        // Restarting mission 4 and winning it raises HigestLevel to 5 without a rate-us line;
        // going back to the menu keeps 5.
        string restarted = Play.Run("tap Win", "tap Restart", "wait 0.5", "screen");
        Assert.DoesNotContain("[rate-us]", restarted);
        Assert.Contains("text MissionText: [4] Save", restarted);
        Assert.Contains("time running", restarted);
        Assert.Equal(5, PlayerPrefs.GetInt("HigestLevel"));
        Assert.Contains("scene Menu", Play.Run("tap Win", "tap Menu", "wait 0.5", "screen"));
        Assert.Equal(5, PlayerPrefs.GetInt("HigestLevel"));
        // The last mission has no Next button. Its 2250 reward on 0 gold leaves 2250, and
        // HigestLevel stays at 40.
        Open(40, level: 30);
        Assert.DoesNotContain("button Next", Play.Run("tap Win", "screen"));
        Assert.Equal(2250, PlayerPrefs.GetInt("GoldCurrent"));
        Assert.Equal(40, StaticData.HigestLevel);
    }

    [Fact]
    public void TheRateUsLineFollowsOnlyMissionsThreeFiveAndSeven()
    {
        for (int m = 1; m <= 8; m++)
        {
            Open(m);
            bool rated = Play.Run("tap Win").Contains("[rate-us] shown");
            // Among missions 1–8, only 3, 5 and 7 show the rate-us line on winning.
            Assert.True(rated == (m == 3 || m == 5 || m == 7), "mission " + m);
        }
    }

    [Fact]
    public void TheEditorCommandsBuildTheMissions()
    {
        Open(1);
        // The editor shows every mission's objects; SetPointTarget finds the mothers only then.
        foreach (var g in Soal.setActiveObj) g.SetActive(true);
        var mp = Play.Find("MissionaPoints").GetComponent<MissionaPoints>();
        // ParseMissions yields 41 tasks and SetReward fills their rewards. Mission 7 first points
        // at the MissionaPoints entry "7" until the Reach set-up swaps in the shoal's centre.
        Play.Run("send TaskController ParseMissions", "send TaskController SetReward");
        Assert.Equal(41, TC.tasks.Count);
        Assert.Equal(new[] { 0, 100, 500, 550, 2250 }, new[] { 0, 1, 5, 6, 40 }.Select(i => TC.tasks[i].reward));
        Assert.Equal(mp["7"], TC.tasks[7].point);
        Play.Run("send Missions SetReach", "send Missions SetSave", "send TaskController SetCenterInReachMissions", "send TaskController SetPointTarget");
        Assert.Equal("Center M:(7)", TC.tasks[7].point.name);
        Assert.Equal(new[] { "Tuna (1) M:(7)", "Tuna (2) M:(7)", "Tuna (3) M:(7)" }, Soal.setActiveObj[7].GetComponentsInChildren<NPCDance>().Select(d => d.name));
        Assert.Equal(3, Soal.setActiveObj[15].GetComponentsInChildren<QuestItem>().Length);
        Assert.Equal("Mother 17", TC.tasks[17].point.name);

        // One line per mission, so ParseDescriptions replaces each description with its own line.
        var descriptions = string.Join("\n", Enumerable.Range(0, 41).Select(i => "Mission " + i));
        TC.Mission = new TextAsset(descriptions);
        Play.Run("send TaskController ParseDescriptions");
        Assert.Equal("Mission 12", TC.tasks[12].description);

        var last = Soal.transform.GetChild(Soal.transform.childCount - 1);
        last.SetAsFirstSibling();
        // InitSetActiveObj does not follow sibling order: the child moved to the front still lands
        // at index 40.
        Play.Run("send Missions InitSetActiveObj");
        Assert.Equal(last.gameObject, Soal.setActiveObj[40]);
        // InstatuateSetActiveObj rebuilds 41 children, the last named " (40)", with no NPCDance
        // left among them.
        Play.Run("send Missions InstatuateSetActiveObj");
        Assert.Equal(41, Soal.transform.childCount);
        Assert.Equal(" (40)", Soal.transform.GetChild(40).name);
        Assert.Empty(Soal.GetComponentsInChildren<NPCDance>());

        mp.Point = "5";
        // Init and SetToPoint move the player onto the point that Point names.
        Play.Run("send MissionaPoints Init", "send MissionaPoints SetToPoint");
        Assert.Equal(mp["5"].position, Player.position);
    }

    [Fact]
    public void TaskAuxZonesSetTheirMissionAndReportTheZoneReached()
    {
        Open(1);
        var aux = Play.Find("TaskAux").GetComponent<TaskAuxScript>();
        var col = aux.GetComponent<SphereCollider>();
        int reached = 0;
        aux.OnZoneReached += () => reached++;
        // SetMission(1) puts the aux zone on the East village with radius 30. The East cheat moves
        // the player into it, which fires OnZoneReached once and sets correct_zone.
        aux.SetMission(1);
        Assert.Equal(GameObject.Find("Willages/East").transform.position, aux.transform.position);
        Assert.Equal(30, col.radius);
        Assert.False(aux.correct_zone);
        Play.Run("tap East", "wait 0.2");
        Assert.Equal(1, reached);
        Assert.True(aux.correct_zone);
        // Mission 0 disables the collider and hides AuxArrow, and DebugActivateTask(2) re-enables
        // the zone on the South village.
        aux.SetMission(0);
        Assert.False(col.enabled);
        Assert.False(Play.Find("AuxArrow").activeSelf);
        aux.DebugActivateTask(2);
        Assert.True(col.enabled);
        Assert.Equal(GameObject.Find("Willages/South").transform.position, aux.transform.position);
    }

    [Fact]
    public void CheatsRaiseTheLevelAddGoldMoveToTheVillagesAndWin()
    {
        Open(1, level: 2, gold: 0);
        // CheatLevel adds one level and CheatGold sets gold to 10000.
        Play.Run("tap CheatLevel");
        Assert.Equal(3, StaticData.PlayerLevel);
        Play.Run("tap CheatGold");
        Assert.Equal(10000, StaticData.GoldCurrent);
        foreach (var v in new[] { "North", "East", "South" })
        {
            Play.Run("tap " + v);
            Assert.Equal(GameObject.Find("Willages/" + v).transform.position, Player.position);
        }
        // Winning mission 1 pays 100 and stores 2 as the highest level.
        string won = Play.Run("tap Win", "screen");
        Assert.Contains("text Reward: 100", won);
        Assert.Equal(2, StaticData.HigestLevel);
    }

    [Fact]
    public void ParseMissionsReadsEachActionItsKeyCountAndPoint()
    {
        Open(1);
        // Each line has the form "Action,count Key,Point name". Task 0, "[0] Survive!" with no
        // point, comes first, so six lines make seven tasks.
        TC.Mission = new TextAsset("Kill,3 Tuna,Point 1\nReach,1 Whale,Point 9\nEat,2 Seal,Point 3\nSave,2 Shark,Point 4\nBring,1 Dolphin,Point 5\nReach,Tuna,Point 6\n");
        Play.Run("send TaskController ParseMissions");
        var t = TC.tasks;
        Assert.Equal(7, t.Count);
        Assert.Equal("[0] Survive!", t[0].description);
        Assert.Null(t[0].point);
        Assert.Equal(new[] { TaskAction.Kill, TaskAction.Kill, TaskAction.Reach, TaskAction.Eat, TaskAction.Save, TaskAction.Bring, TaskAction.Reach }, t.Select(x => x.action_req));
        Assert.Equal("[1] Kill 3 Tuna Point 1", t[1].description);
        Assert.Equal(new[] { "Tuna:3", "Whale:1", "Seal:2", "Shark:2", "Dolphin:1" }, t.Skip(1).Take(5).Select(x => x.task_keys_values.Single()).Select(k => k.task_key + ":" + k.value));
        // A key with no count yields no task key, but the task still keeps its point.
        Assert.Empty(t[6].task_keys_values);
        Assert.Equal("Point 1", t[1].point.name);
        // The second line's Reach resolves to UnderWaterPoint rather than "Point 9".
        Assert.Equal("UnderWaterPoint", t[2].point.name);
        Assert.Equal("Point 6", t[6].point.name);
    }

    [Fact]
    public void ProgressCountsOnlyTheMissionsKeyAndAction()
    {
        Open(1);
        var bots = BotController.Instance;
        // A killed Seal does not count toward a Tuna kill mission, while a killed Tuna does.
        bots.Spawn("Seal").TakeDamage(1000);
        Assert.Contains("text MissionProgress: 0/3", Play.Run("wait 0.1", "screen"));
        bots.Spawn("Tuna").TakeDamage(1000);
        Assert.Contains("text MissionProgress: 1/3", Play.Run("wait 0.1", "screen"));

        Open(3);
        bots = BotController.Instance;
        var tuna = bots.Spawn("Tuna");
        // In mission 3 a Tuna counts only once eaten. Kelp given the Tuna key and passed straight
        // to ItemEated still leaves 1/2.
        tuna.TakeDamage(1000);
        Assert.Contains("text MissionProgress: 0/2", Play.Run("wait 0.1", "screen"));
        tuna.Eated();
        Assert.Contains("text MissionProgress: 1/2", Play.Run("wait 0.1", "screen"));
        var kelp = Play.Find("Kelp").GetComponent<Food>();
        kelp.task_keys = new[] { "Tuna" };
        TC.ItemEated(kelp);
        Assert.Contains("text MissionProgress: 1/2", Play.Run("screen"));
    }

    [Fact]
    public void TheZoneRadiusFollowsTheAction()
    {
        // Expected SphereCollider radius for each mission, each of which has ZoneReq set; mission
        // 0 has no zone and no arrow.
        var radius = new Dictionary<int, float> { [1] = 10, [3] = 10, [4] = 5, [7] = 6, [12] = 6, [27] = 2, [2] = 50, [6] = 20 };
        foreach (var r in radius)
        {
            Open(r.Key);
            Assert.True(TC.Current_task.ZoneReq, "mission " + r.Key);
            Assert.Equal(r.Value, TC.GetComponent<SphereCollider>().radius);
        }
        Open(0);
        Assert.False(TC.Current_task.ZoneReq);
        Assert.False(Play.Find("Arrow").activeSelf);
    }
}
