/*
 * Drives whole missions of the game through Play's text commands (tap, wait, send, drag, click,
 * screen) and checks the screen dump, PlayerPrefs, statics and scene objects for ally, upgrade,
 * tutorial and world-switch behaviour. Each test first builds a save inside Play.NewRun, mostly
 * through Game, which also seeds Random and starts Level1. The player helpers need that level
 * running, since they move PlayerController.Instance. Beside and Away place the player near or far
 * from an object and let time pass. NextRun resets the statics and restarts, so what survives it
 * shows what the game saved.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AllyTests
{
    // Mission 1 on a save with the tutorial done, tamed allies and babies as given.
    static string Game(int level = 1, int gold = 0, string tamed = null, int babies = 0, Action extra = null)
    {
        // A fixed seed makes Unity's random sequence the same in every test that starts through
        // Game.
        UnityEngine.Random.InitState(8);
        Play.NewRun(() =>
        {
            Play.Save(gold, level);
            // AllyCount follows the comma count: "0,1" gives 2. With tamed null neither key is
            // written here.
            if (tamed != null) { PlayerPrefs.SetString("TamedAllies", tamed); PlayerPrefs.SetInt("AllyCount", tamed.Split(',').Length); }
            PlayerPrefs.SetInt("ChildCount", babies);
            extra?.Invoke();
        });
        // Starting Level1 and waiting 0.5 s lets the mission load; its output is returned so a
        // test can check start-up lines such as the music cue.
        return Play.Run("tap Level1", "wait 0.5");
    }

    static GameObject Find(string name) { return Play.Find(name); }
    static Transform Player { get { return PlayerController.Instance.transform; } }

    static string Beside(string name)
    {
        // The player is put 5 units along z from the object, then 0.2 s passes so the game can
        // react before the screen dump is taken.
        Player.position = Find(name).transform.position + new Vector3(0, 0, 5);
        return Play.Run("wait 0.2", "screen");
    }

    /// <summary>
    /// A fixed spot at z = -100; the tests use it to leave an object before the next Beside.
    /// </summary>
    static void Away() { Player.position = new Vector3(0, -5, -100); Play.Run("wait 0.2"); }

    // The program quit (or stopped without quitting) and started again, its statics as a new process has them.
    static void NextRun(bool quit = true)
    {
        // With quit false Host.Stop is skipped, so the restart sees PlayerPrefs exactly as the
        // last command left them, as the Clear check needs.
        if (quit) Host.Stop();
        StaticData.GoldCurrent = 1000;
        StaticData.GoldTotal = 0;
        StaticData.PlayerLevel = 1;
        StaticData.HigestLevel = 1;
        Play.Restart();
    }

    /// <summary>
    /// Both read non-public fields by reflection through Build.FieldOf; Field returns the value
    /// boxed, so callers cast it.
    /// </summary>
    static FieldInfo Private(Component c, string name) { return Build.FieldOf(c, name); }
    static object Field(Component c, string name) { return Private(c, name).GetValue(c); }

    [Fact]
    public void SaveLastsAcrossRunsAndClearStartsANewSave()
    {
        Game(level: 10, gold: 300);
        // Gold traced: 300 + 200 from Earn - 200 for health = 300 before the first Ally tap, which
        // tames Orca1; the second tap, after leaving and returning, breeds the Child.
        Play.Run("tap Earn", "tap WhaleMenu", "tap UpgradesBtn", "tap BuyHealth");
        Beside("Orca1");
        Play.Run("tap Ally");
        Away();
        Beside("Orca1");
        Play.Run("tap Ally", "tap Win");
        int gold = StaticData.GoldCurrent;
        NextRun();
        Assert.Contains("button Level2 on", Play.Run("screen"));
        string next = Play.Run("tap Level1", "wait 0.5", "screen");
        Assert.Contains("text Gold: " + gold, next);
        Assert.Contains("text Level: 10", next);
        Assert.Contains("health 120/120", next);
        Assert.Contains("allies 2: Orca1, Child", next);
        Assert.Contains("time running", next);
        Assert.Contains("text MissionText: [2]", Play.Run("send MainConroller LoadHigest", "wait 0.2", "screen"));
        // Clear wipes the save, checked on GoldCurrent; the restart without quitting then shows a
        // fresh save at 0 gold and level 1.
        Play.Run("send MainConroller Clear");
        Assert.False(PlayerPrefs.HasKey("GoldCurrent"));
        NextRun(false);
        string fresh = Play.Run("tap Level1", "wait 0.5", "screen");
        Assert.Contains("text Gold: 0", fresh);
        Assert.Contains("text Level: 1", fresh);
    }

    [Fact]
    public void FromLevelFiveTheAllyButtonTamesAWildOrca()
    {
        Game(level: 4);
        string low = Beside("Orca1");
        Assert.Contains("text PopupText: You must be at lest level 5 to get a new ally", low);
        Assert.DoesNotContain("button Ally", low);
        Away();
        // After leaving and 3.5 s, coming back shows no popup at all, so the refusal is not
        // repeated on a second approach.
        Play.Run("wait 3.5");
        Assert.DoesNotContain("PopupText", Beside("Orca1"));
        Away();
        Play.Run("tap CheatLevel");
        Assert.Contains("button Ally on sprite AllyIcon", Beside("Orca1"));
        string tamed = Play.Run("tap Ally", "screen");
        Assert.Contains("allies 1: Orca1", tamed);
        Assert.DoesNotContain("button Ally", tamed);
        Assert.True(Find("Herd1").activeSelf);
        // Tamed orcas are saved by zero-based index, so Orca1 is "0".
        Assert.Equal("0", PlayerPrefs.GetString("TamedAllies"));
        Assert.Equal(1, PlayerPrefs.GetInt("AllyCount"));
    }

    [Fact]
    public void FromLevelTenATamedOrcaGivesAHalfSizeBabyThatFollows()
    {
        Game(level: 9, tamed: "0");
        Assert.Contains("text PopupText: You must be at lest level 10 to breed", Beside("Orca1"));
        Away();
        Play.Run("tap CheatLevel");
        Assert.Contains("button Ally on sprite BabyIcon", Beside("Orca1"));
        Assert.Contains("allies 2: Orca1, Child", Play.Run("tap Ally", "screen"));
        Transform child = Find("Child").transform;
        Assert.Equal(0.5f, child.localScale.x, 3);
        Assert.Equal(1, PlayerPrefs.GetInt("ChildCount"));
        Assert.True(Find("Baby1").activeSelf);
        // Level 15 is set directly, and Orca2 is moved 5 units behind the player instead of moving
        // the player; taming it makes three allies.
        StaticData.PlayerLevel = 15;
        Find("Orca2").transform.position = Player.position + new Vector3(0, 0, -5);
        Assert.Contains("allies 3: Orca1, Orca2, Child", Play.Run("wait 0.2", "tap Ally", "screen"));
        Away();
        // After Away the child must close more than 20 units of its gap to the player within 3 s.
        float far = Vector3.Distance(child.position, Player.position);
        Play.Run("wait 3");
        Assert.True(Vector3.Distance(child.position, Player.position) < far - 20);
    }

    [Fact]
    public void AlliesStartBehindThePlayerJoinItsFightAndCalmDown()
    {
        Game(level: 20);
        Play.Run("send AllyController MaxAllies");
        NextRun();
        Assert.Contains("allies 8", Play.Run("tap Level1", "wait 0.5", "screen"));
        // Start places: orca i at x = 15i - 45, so Orca1..Orca5 sit at -30, -15, 0, 15 and 30, all
        // at y -5, z -25; the Child is further back at z -50.
        for (int i = 1; i <= 5; i++)
            Assert.True(Vector3.Distance(Find("Orca" + i).transform.position, new Vector3(i * 15 - 45, -5, -25)) < 0.01f);
        Assert.True(Vector3.Distance(Find("Child").transform.position, new Vector3(0, -5, -50)) < 0.01f);

        var seal = Find("WildSeal").GetComponent<NPCBehaviour>();
        var orca = Find("Orca1").GetComponent<Ally>();
        // Player 6 units in front of the seal, Orca1 15 behind it; Attack plus 2.5 s must empty
        // the seal's private hp and set the orca fighting, and 4 s more calm it.
        Player.position = seal.transform.position + new Vector3(0, 0, -6);
        orca.transform.position = seal.transform.position + new Vector3(0, 0, -15);
        Play.Run("wait 0.2", "tap Attack", "wait 2.5");
        Assert.Equal(0f, (float)Field(seal, "hp"));
        Assert.True(orca.AttackingEnemy);
        Play.Run("wait 4");
        Assert.False(orca.AttackingEnemy);
        Assert.False(orca.anim.GetBool("Agrro"));

        // ClearAllyData empties the saved herd, so the next run starts with no allies.
        Play.Run("send AllyController ClearAllyData");
        NextRun();
        Assert.Contains("allies 0", Play.Run("tap Level1", "wait 0.5", "screen"));
    }

    [Fact]
    public void OldAllyKeepsItsFirstAnimalAndNeutralHidesTheAllyButton()
    {
        Game();
        var old = Find("OldAlly");
        var animal = Find("WildShark");
        // OldAlly takes the shark as its enemy when they overlap and drops it once the shark is 50
        // units away.
        animal.transform.position = old.transform.position;
        Play.Run("wait 0.1");
        Assert.Same(animal, Field(old.GetComponent<allyScript>(), "enemy"));
        animal.transform.position += new Vector3(0, 0, 50);
        Play.Run("wait 0.1");
        Assert.Null(Field(old.GetComponent<allyScript>(), "enemy"));

        var neutral = Find("NeutralToAlly");
        // The Ally button is shown by hand; Orca1 entering and leaving NeutralToAlly hides it
        // again.
        Find("Ally").SetActive(true);
        var orca = Find("Orca1").transform;
        orca.position = neutral.transform.position;
        Play.Run("wait 0.1");
        orca.position += new Vector3(0, 0, 50);
        Play.Run("wait 0.1");
        Assert.False(Find("Ally").activeSelf);
        var script = neutral.GetComponent<neutralToAlly>();
        // The private timer is forced to 0.5 s: 0.1 s later the sphere collider is off, and after
        // 0.5 s more it is back on.
        Private(script, "timer").SetValue(script, 0.5f);
        Play.Run("wait 0.1");
        Assert.False(neutral.GetComponent<SphereCollider>().enabled);
        Play.Run("wait 0.5");
        Assert.True(neutral.GetComponent<SphereCollider>().enabled);
    }

    [Fact]
    public void UpgradesShowTheStatsAndBuyOnlyWithTheGold()
    {
        // Level 21, 500 gold and a saved EnergyLevel of 9, which the box shows as 260 energy and a
        // slider value of 0.9.
        Game(level: 21, gold: 500, extra: () => PlayerPrefs.SetInt("EnergyLevel", 9));
        string box = Play.Run("tap WhaleMenu", "tap UpgradesBtn", "screen");
        foreach (var line in new[] { "UpgradeLevel: 21", "HealthValue: 100", "EnergyValue: 260", "UpgradeGold: 500", "HealthPrice: 200", "EnergyPrice: 1000" })
            Assert.Contains("text " + line, box);
        Assert.Equal(0.9f, Find("EnergySlider").GetComponent<Slider>().value, 3);
        Assert.Equal("CritUnlocked", Find("Crit").GetComponent<Image>().sprite.name);
        // Health costs 200, so gold drops 500 to 300, the next price is 300, max health goes 100
        // to 120 and HealthLevel is saved as 2.
        string bought = Play.Run("tap BuyHealth", "screen");
        Assert.Contains("text UpgradeGold: 300", bought);
        Assert.Contains("text HealthPrice: 300", bought);
        Assert.Contains("health 120/120", bought);
        Assert.Equal(2, PlayerPrefs.GetInt("HealthLevel"));
        Assert.Equal(300, PlayerPrefs.GetInt("GoldCurrent"));
        // Energy costs 1000, more than the 300 left, so nothing changes and its level stays 9.
        string refused = Play.Run("tap BuyEnergy", "screen");
        Assert.Contains("text UpgradeGold: 300", refused);
        Assert.Contains("energy 260/260", refused);
        Assert.Equal(9, StaticData.StatLevels[StatType.energy]);
    }

    [Fact]
    public void StatisticsShowAnIconPerAllyAndAMessageWhenNoBabies()
    {
        // Two tamed indices turn on Herd1 and Herd2 only; with no babies Baby1 stays off and the
        // NoBabies text shows.
        Game(level: 15, gold: 70, tamed: "0,1");
        string stats = Play.Run("tap WhaleMenu", "screen");
        Assert.Contains("text StatGold: 70", stats);
        Assert.Contains("text StatLevel: 15", stats);
        Assert.DoesNotContain("NoHerd", stats);
        Assert.Contains("text NoBabies: No babies yet", stats);
        Assert.True(Find("Herd1").activeSelf && Find("Herd2").activeSelf);
        Assert.False(Find("Herd3").activeSelf || Find("Baby1").activeSelf);
    }

    [Fact]
    public void EarnShowsTheRewardedAdAndGives200Gold()
    {
        Game(gold: 50);
        string earned = Play.Run("tap Earn", "screen");
        Assert.Contains("[ad] rewarded shown", earned);
        Assert.Contains("text Gold: 250", earned);
        Assert.Equal(250, PlayerPrefs.GetInt("GoldCurrent"));
    }

    [Fact]
    public void TutorialWalks17StepsWaitsForItsButtonsAndIsNotShownAgain()
    {
        Play.NewRun(() => Play.Save(tutorial: false));
        var messages = new System.Collections.Generic.HashSet<string>();
        // Step runs commands and records the tutorial text after them; the set counts distinct
        // messages, 17 by the end.
        string Step(params string[] c) { string s = Play.Run(c); messages.Add(Find("TutorialText").GetComponent<Text>().text); return s; }
        Assert.Contains("time stopped", Step("tap Level1", "wait 0.5", "screen"));
        Assert.False(Find("TutorialArrow").activeSelf);
        Step("click");
        var arrow = (RectTransform)Find("TutorialArrow").transform;
        Assert.Equal(new Vector2(-520, -260), arrow.anchoredPosition);
        Assert.Equal(45f, arrow.eulerAngles.z, 2);
        Assert.Equal(new Vector2(0, -150), ((RectTransform)Find("TutorialPopup").transform).anchoredPosition);
        Transform whale = Find("WhaleMenu").transform, hud = whale.parent;
        int place = whale.GetSiblingIndex();
        // During these steps the Orca icon is taken out of its HUD parent; tapping it returns it
        // to the same parent and sibling index.
        for (int i = 2; i <= 10; i++) Step("click");
        Assert.NotSame(hud, whale.parent);
        Assert.Contains("Hit the Orca icon", Step("click", "screen"));
        Step("tap WhaleMenu");
        Assert.Same(hud, whale.parent);
        Assert.Equal(place, whale.GetSiblingIndex());
        for (int i = 12; i <= 15; i++) Step("click");
        Assert.Contains("upgrade your Orca", Step("click", "screen"));
        // Each button step waits for its own button: the Orca icon, then UpgradesBtn, which shows
        // the last message.
        Assert.Contains("Good luck!", Step("tap UpgradesBtn", "screen"));
        Assert.Equal(17, messages.Count);
        string after = Play.Run("click", "screen");
        Assert.Contains("time running", after);
        Assert.DoesNotContain("TutorialText", after);
        Assert.False(Find("MenuWindow").activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialCompleted"));
        // Engine.Exceptions must not grow when the menus are used after the tutorial ends.
        int errors = Engine.Exceptions;
        Play.Run("tap WhaleMenu", "tap UpgradesBtn");
        Assert.Equal(errors, Engine.Exceptions);
        NextRun();
        Assert.Contains("time running", Play.Run("tap Level1", "wait 0.5", "screen"));
        Assert.False(Find("Tutorial").activeSelf);
        Host.Stop();
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialCompleted"));
    }

    [Fact]
    public void CrossingTheSurfaceAndTheMapSwitchTheWorldAndRestoreIt()
    {
        Assert.Contains("[sound] MusicUnderwater", Game());
        Transform water = Find("Water").transform;
        Assert.True(RenderSettings.fog && water.localScale.y < 0 && Find("Plankton").activeSelf && !Find("Sky").activeSelf);
        // Dragging HeigthSlider to 1 goes above the surface: fog off, water scale y positive,
        // plankton off, sky on, underwater effects disabled; dragging back to 0 and lifting
        // restores them.
        string up = Play.Run("drag HeigthSlider 1", "wait 0.3");
        Assert.Contains("[sound] MusicAbove", up);
        Assert.True(!RenderSettings.fog && water.localScale.y > 0 && !Find("Plankton").activeSelf && Find("Sky").activeSelf);
        Assert.True(Find("CameraUnderwater").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("ToAboveWater"));
        Assert.All(Find("Camera").GetComponents<UnderwaterEffect>(), e => Assert.False(e.enabled));
        Assert.Contains("[sound] MusicUnderwater", Play.Run("drag HeigthSlider 0", "wait 0.5", "lift HeigthSlider"));
        Assert.All(Find("Camera").GetComponents<UnderwaterEffect>(), e => Assert.True(e.enabled));

        // The map shows the above-water look, and closing it brings back fog and the flipped
        // water.
        Play.Run("tap WhaleMenu", "tap MapBtn");
        Assert.True(Find("MapCamera").activeSelf && !RenderSettings.fog && water.localScale.y > 0);
        Play.Run("tap CloseMap");
        Assert.True(!Find("MapCamera").activeSelf && RenderSettings.fog && water.localScale.y < 0);
        var cam = Find("Camera");
        // The component's array must be the very array the camera holds.
        Assert.Same(cam.GetComponent<CullDistances>().distances, cam.GetComponent<Camera>().layerCullDistances);
    }

    [Fact]
    public void AllyGates_ABredOrcaOffersNothingAndAFullHerdNamesTheNextLevel()
    {
        // Level 10 with one tamed orca and one baby: the bred Orca1 and the Child offer nothing,
        // and a wild orca now asks for level 15.
        Game(level: 10, tamed: "0", babies: 1);
        string bred = Beside("Orca1");
        Assert.DoesNotContain("button Ally", bred);
        Assert.DoesNotContain("PopupText: You", bred);
        Assert.DoesNotContain("button Ally", Beside("Child"));
        string wild = Beside("Orca2");
        Assert.Contains("text PopupText: You must be at lest level 15 to get a new ally", wild);
        Assert.DoesNotContain("button Ally", wild);
    }

    [Fact]
    public void TamedAllies_AreSavedByIndexAndReadBackNextRun()
    {
        Game(level: 15);
        Beside("Orca3");
        Play.Run("tap Ally");
        Beside("Orca5");
        Play.Run("tap Ally");
        // Orca3 and Orca5 are saved by zero-based index as "2,4".
        Assert.Equal("2,4", PlayerPrefs.GetString("TamedAllies"));
        NextRun();
        Assert.Contains("allies 2: Orca3, Orca5", Play.Run("tap Level1", "wait 0.5", "screen"));
        Assert.Equal(2, StaticData.ally_info.AllyCount);
    }

    [Fact]
    public void Upgrades_ExactGoldBuysAFullStatHidesItsButtonAndCritIsLockedBelow21()
    {
        // Gold traced: 1200 - 1000 for the last energy level = 200, exactly the health price,
        // leaving 0; hunger at 200 then can't be bought.
        Game(level: 20, gold: 1200, extra: () => PlayerPrefs.SetInt("EnergyLevel", 9));
        Play.Run("tap WhaleMenu", "tap UpgradesBtn");
        Assert.Equal("CritLocked", Find("Crit").GetComponent<Image>().sprite.name);
        // Buying the last energy level fills it: the buy button goes, energy is 280 and the slider
        // is 1.
        string full = Play.Run("tap BuyEnergy", "screen");
        Assert.DoesNotContain("button BuyEnergy", full);
        Assert.Contains("energy 280/280", full);
        Assert.Equal(1f, Find("EnergySlider").GetComponent<Slider>().value);
        string exact = Play.Run("tap BuyHealth", "screen");
        Assert.Contains("text UpgradeGold: 0", exact);
        Assert.Contains("text HealthPrice: 300", exact);
        string none = Play.Run("tap BuyHunger", "screen");
        Assert.Contains("text HungerPrice: 200", none);
        Assert.Equal(0.1f, Find("HungerSlider").GetComponent<Slider>().value, 3);
    }

    [Fact]
    public void Tutorial_ButtonsTappedBeforeTheirStepDoNotMoveIt()
    {
        Play.NewRun(() => Play.Save(tutorial: false));
        // Tapping the Orca icon and UpgradesBtn early opens the menu but leaves the tutorial on
        // its first message; only a click advances it.
        Play.Run("tap Level1", "wait 0.5", "tap WhaleMenu", "tap UpgradesBtn");
        Assert.Contains("Welcome to the Orca Family", Find("TutorialText").GetComponent<Text>().text);
        Assert.True(Find("MenuWindow").activeSelf);
        Play.Run("click");
        Assert.Contains("left joystick", Find("TutorialText").GetComponent<Text>().text);
    }
}
