/*
 * Plays the game through the Play harness: each test opens a mission on a save of its own, sends
 * stick, tap, drag, send and wait commands, and checks the printed screen text or fields of the
 * live PlayerController. Small helpers pull numbers out of the screen dump with regular
 * expressions, so a change to the screen's text format breaks every one of them at once. Waits
 * move simulated time forward, so most checks on rates are ranges around the expected value rather
 * than exact numbers.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    /// <summary>
    /// The controller of the current run; it points at a new instance after every NewRun or
    /// Restart, so the property is read again on each use.
    /// </summary>
    static PlayerController P => PlayerController.Instance;

    /// <summary>
    /// Opens mission 1 with the given player level; energyLevel above 1 takes a separate path
    /// because Play.Mission cannot set that stat.
    /// </summary>
    static void Start(int level = 1, int energyLevel = 1)
    {
        // A fixed seed makes Unity's random sequence repeat from run to run, which keeps crit
        // counts and creature behaviour reproducible.
        UnityEngine.Random.InitState(7);
        // Centres the stick before the run starts, so the orca begins standing still at z 0.
        Play.Run("stick 0 0");
        if (energyLevel == 1) { Play.Mission(1, level); return; }
        // EnergyLevel is written after Save, because Save sets every stat level to 1 and would
        // otherwise overwrite it.
        Play.NewRun(() => { Play.Save(level: level); PlayerPrefs.SetInt("EnergyLevel", energyLevel); });
        Play.Run("tap Level1", "wait 0.5");
    }

    /// <summary>
    /// Places the orca dz along z from the named object (4 units behind it by default), which puts
    /// it inside attack and eating reach; it throws if no such object exists.
    /// </summary>
    static void Beside(string name, float dz = -4) { P.transform.position = Play.Find(name).transform.position + new Vector3(0, 0, dz); }

    static float Num(string screen, string pattern)
    {
        // InvariantCulture keeps '.' as the decimal point on any machine; if the pattern does not
        // match, the empty group makes Parse throw and the test fails.
        return float.Parse(Regex.Match(screen, pattern).Groups[1].Value, CultureInfo.InvariantCulture);
    }

    static Vector3 Pos(string screen)
    {
        // Reads the three coordinates from the "player (x, y, z)" line of the screen dump.
        var m = Regex.Match(screen, @"player \(([-\d.]+), ([-\d.]+), ([-\d.]+)\)");
        return new Vector3(float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture),
            float.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Takes the current value before the slash, e.g. " energy 81/100" gives 81.
    /// </summary>
    static int Stat(string screen, string stat) { return (int)Num(screen, " " + stat + @" (\d+)/"); }

    /// <summary>
    /// The creature's current hp before the slash; ".*" skips whatever the screen prints between
    /// the name and the hp.
    /// </summary>
    static float Hp(string screen, string creature) { return Num(screen, "creature " + creature + @" .* hp ([\d.]+)/"); }

    [Fact]
    public void StickSwimsForwardAndTurnsAndTheSliderRisesToTheSurfaceAndDives()
    {
        Start();
        string moving = Play.Run("stick 0 1", "wait 2", "screen");
        // Two seconds of full forward stick should cover about 50 units, roughly 25 a second.
        Assert.InRange(Pos(moving).z, 45, 55);
        Assert.True(Stat(moving, "energy") < 100);
        Assert.False(P.step_snd.mute);
        string still = Play.Run("stick 0 0", "wait 1", "screen");
        Assert.Equal(100, Stat(still, "energy"));
        Assert.True(P.step_snd.mute);
        // One second of full right stick turns the heading to 60.
        Assert.Contains("heading 60 ", Play.Run("stick 1 0", "wait 1", "stick 0 0", "screen"));
        string up = Play.Run("drag HeigthSlider 1", "wait 2", "lift HeigthSlider", "screen");
        // Holding the slider at the top brings the orca to the surface, y 0; on release the slider
        // itself goes back to 0.
        Assert.Equal(0, Pos(up).y);
        Assert.True(P.anim.GetCurrentAnimatorStateInfo(0).IsName("SwimUp"));
        Assert.Equal(0, P.heigth_slider.value);
        string down = Play.Run("drag HeigthSlider 0", "wait 1", "lift HeigthSlider", "screen");
        Assert.InRange(Pos(down).y, -27, -24);
        // After an attack, rising to the surface must end in the Move state rather than staying in
        // SwimUp.
        Play.Run("wait 2.5", "tap Attack", "wait 0.1", "drag HeigthSlider 1", "wait 0.1", "lift HeigthSlider", "wait 0.5");
        Assert.True(P.anim.GetCurrentAnimatorStateInfo(0).IsName("Move"));
    }

    [Fact]
    public void AttackHurtsTheCreatureInReachWhichAnswersAndTheButtonCoolsDown()
    {
        Start();
        Beside("WildShark");
        string hit = Play.Run("wait 0.1", "tap Attack", "screen");
        Assert.Contains("[sound] Attack", hit);
        Assert.Contains("[sound] Hit", hit);
        // Damage at level 1 is 5 + 1 × 0.5 = 5.5, so the shark's 40 hp drops to 34.5.
        Assert.Equal(34.5f, Hp(hit, "WildShark"));
        Assert.Matches("creature WildShark .* Agressive", hit);
        Assert.Contains("button Attack off", hit);
        // While cooling down the button is off, and a tap on it is refused with a message instead
        // of attacking.
        Assert.Contains("Attack is not interactable", Play.Run("tap Attack"));
        string later = Play.Run("wait 1.5", "screen");
        Assert.Contains("button Attack on", later);
        Assert.Contains("[sound] Bite", later);
        Assert.True(Stat(later, "health") < 100);
    }

    [Fact]
    public void EatAndDrinkShowTheirSpriteAddToTheStatsAndUseUpSingleFood()
    {
        Start(level: 29);
        // Stats are set to 50 so the gains below can be read as exact sums.
        P.Stats[StatType.health] = 50; P.Stats[StatType.hunger] = 50; P.Stats[StatType.water] = 50;
        Beside("Kelp");
        Assert.Contains("button Eat on sprite Eat", Play.Run("wait 0.1", "screen"));
        string ate = Play.Run("tap Eat", "screen");
        Assert.Contains("[sound] Eat", ate);
        // Kelp gives +5 health and +15 food: 50 becomes 55 and 65.
        Assert.Contains("text PopupText: Health +5 \\n Food +15", ate);
        Assert.Equal(55, Stat(ate, "health"));
        Assert.Equal(65, Stat(ate, "hunger"));
        Assert.DoesNotContain("button Eat", ate);
        Play.Run("wait 0.1");
        // Eaten kelp is gone one frame later; the spring below stays after drinking.
        Assert.Null(Play.Find("Kelp"));

        Beside("Spring");
        Assert.Contains("button Eat on sprite Drink", Play.Run("wait 0.1", "screen"));
        string drank = Play.Run("tap Eat", "wait 0.1", "screen");
        Assert.Contains("[sound] Drink", drank);
        Assert.Equal(100, Stat(drank, "water"));
        Assert.NotNull(Play.Find("Spring"));

        Beside("WildSeal");
        // Two attacks 1.1 seconds apart, the gap letting the cooldown end, kill the seal; its
        // corpse can then be eaten.
        string corpse = Play.Run("wait 0.1", "tap Attack", "wait 1.1", "tap Attack", "wait 0.1", "screen");
        Assert.Equal(0, Hp(corpse, "WildSeal"));
        Assert.Contains("button Eat on sprite Eat", corpse);
        int hunger = P.Stats[StatType.hunger];
        string eaten = Play.Run("tap Eat", "screen");
        // A corpse gives more than kelp: +9 health and +24 food.
        Assert.Contains("Health +9 \\n Food +24", eaten);
        Assert.Equal(hunger + 24, Stat(eaten, "hunger"));
    }

    [Fact]
    public void JumpFromTheSurfaceArcsAndLandsAndOneEndingAboveWaterKills()
    {
        Start();
        Play.Run("drag HeigthSlider 1", "wait 0.5", "lift HeigthSlider");
        string air = Play.Run("tap Jump", "wait 0.1", "screen");
        Assert.Contains("[sound] Drink", air);
        // The jump costs energy; 80 to 82 leaves room for the refill during the 0.1 second wait.
        Assert.InRange(Stat(air, "energy"), 80, 82);
        Assert.True(Pos(Play.Run("wait 0.6", "screen")).y > 4);
        string landed = Play.Run("wait 1", "screen", "wait 2.5", "screen");
        // The arc ends back just under the surface, more than 10 units forward, without a loss.
        Assert.InRange(Pos(landed).y, -2, 0);
        Assert.True(Pos(landed).z > 10);
        Assert.DoesNotContain("LoseText", landed);

        Play.Run("tap Jump", "wait 1.3");
        // Moving the orca up mid-arc makes the arc end above the water, which must end the game
        // after landing, not at once.
        P.transform.position += Vector3.up * 6; // a wave under the orca: the arc ends above the water
        Assert.DoesNotContain("LoseText", Play.Run("wait 0.5", "screen"));
        string dead = Play.Run("wait 2", "screen");
        Assert.Contains("text LoseText", dead);
        Assert.Contains("time stopped", dead);
    }

    [Fact]
    public void DashSpeedsUpForItsTimeAndIsOffWhileEnergyIsShort()
    {
        Start();
        float z0 = Pos(Play.Run("stick 0 1", "wait 1", "screen")).z;
        string dash = Play.Run("tap Dash", "wait 1", "screen");
        // One second of dash covers more than 38 units against about 25 at normal speed.
        Assert.True(Pos(dash).z - z0 > 38);
        Assert.InRange(Stat(dash, "energy"), 77, 80);
        Assert.Contains("button Dash off", dash);
        float z1 = Pos(Play.Run("wait 2.1", "screen")).z;
        // About 3.1 seconds after the tap the dash is over, and a second's travel falls back under
        // 22 units.
        Assert.True(Pos(Play.Run("wait 1", "screen")).z - z1 < 22);
        Assert.Contains("button Dash on", Play.Run("screen"));
        P.Stats[StatType.energy] = 15;
        // Dash is off while energy is below its cost; at exactly 20 it is on, as the last test
        // shows.
        Assert.Contains("button Dash off", Play.Run("wait 0.1", "screen"));
    }

    [Fact]
    public void HungerAndOxygenRunDownAndHurtAtZeroWithPanicAndTheFlash()
    {
        Start();
        P.Stats[StatType.hunger] = 1; P.Stats[StatType.water] = 1;
        // Hunger falls on its own; the loop waits for it to reach 0 rather than guessing the tick.
        Play.Until(() => P.Stats[StatType.hunger] == 0);
        Assert.Contains("indicator HungerBar: 0.00\n", Play.Run("screen"));
        Assert.Equal(100, P.Stats[StatType.health]);
        string hungry = Play.Run("wait 2.05", "screen");
        // At zero hunger health falls 5 about every two seconds, from 100 to 95, with the bar in
        // panic and the damage flash shown.
        Assert.Equal(95, Stat(hungry, "health"));
        Assert.Contains("indicator HungerBar: 0.00 panic", hungry);
        Assert.True(P.hunger_indicator.anim.GetBool("LOW"));
        Assert.True(Play.Find("DamagePopup").activeSelf);
        int health = P.Stats[StatType.health];
        Play.Until(() => P.Stats[StatType.water] == 0);
        // Only one more health point is expected to be lost by the moment oxygen reaches 0.
        Assert.Equal(health - 1, P.Stats[StatType.health]);
        Assert.Contains("indicator WaterBar: 0.00 panic", Play.Run("wait 5", "screen"));
    }

    [Fact]
    public void AtZeroHealthTheLoseScreenStopsTimeAndRestartAndMenuWork()
    {
        Start();
        // Health 1 with zero hunger means the next hunger tick, about two seconds later, kills the
        // orca.
        P.Stats[StatType.health] = 1; P.Stats[StatType.hunger] = 0;
        string dead = Play.Run("wait 2.1", "screen");
        Assert.Contains("[ad] interstitial shown", dead);
        Assert.Contains("scene Game, time stopped", dead);
        Assert.Contains("text LoseText", dead);
        Assert.Contains("stick hidden", dead);
        // Restart reloads the Game scene with time running and full health.
        string again = Play.Run("tap Restart", "wait 0.5", "screen");
        Assert.Contains("scene Game, time running", again);
        Assert.DoesNotContain("LoseText", again);
        Assert.Equal(100, Stat(again, "health"));

        P.Stats[StatType.health] = 1; P.Stats[StatType.hunger] = 0;
        // Menu shows the loading text first; the Menu scene appears after a short wait.
        Assert.Contains("text LoadingText", Play.Run("wait 2.1", "tap Menu", "screen"));
        Assert.Contains("scene Menu, time running", Play.Run("wait 0.5", "screen"));
    }

    [Fact]
    public void PauseAndPlayStopAndStartTime()
    {
        Start();
        string paused = Play.Run("tap Pause", "stick 0 1", "wait 1", "screen");
        Assert.Contains("time stopped", paused);
        Assert.Contains("stick hidden", paused);
        // While paused, a full stick for a second must not move the orca from z 0.
        Assert.Equal(0, Pos(paused).z);
        string played = Play.Run("tap Play", "wait 1", "screen");
        Assert.Contains("time running", played);
        Assert.Contains("stick shown", played);
        Assert.True(Pos(played).z > 20);
    }

    [Fact]
    public void PopupsFadeAndHideAndBarsFaceTheCameraAndFade()
    {
        Start(level: 29);
        var info = Play.Find("PopupInfo");
        Assert.Equal(1, info.GetComponent<PopupInfo>().label.color.a);
        Play.Run("wait 1.75");
        // The info label fades from alpha 1 to about half in 1.75 seconds and is hidden by 2.65.
        Assert.InRange(info.GetComponent<PopupInfo>().label.color.a, 0.4f, 0.6f);
        Play.Run("wait 0.9");
        Assert.False(info.activeSelf);

        Beside("WildSeal", -20);
        var bar = Play.Find("WildSeal").GetComponent<NPCBehaviour>().indicator;
        Play.Run("wait 0.1");
        // Height is dropped so only the bar's turn toward the camera in the horizontal plane is
        // compared.
        Vector3 toCam = P.camera.transform.position - bar.transform.position;
        toCam.y = 0;
        Assert.True(Vector3.Dot(bar.transform.forward, toCam.normalized) > 0.999f);
        Assert.Equal(1, bar.sr_back.color.a);
        Beside("WildSeal", -6);
        Play.Run("wait 0.1", "tap Attack");
        Assert.Equal(1, bar.sr_back.color.a);
        var pops = MonoPull.Instance.transform.Find("Popup").GetComponentsInChildren<InGamePopup>();
        var red = pops.Single(p => p.text.color.r == 1 && p.text.color.g == 0);
        // Level 29 damage is 5 + 29 × 0.5 = 19.5, and 39 when the hit is a crit.
        Assert.Matches(@"^-(19\.5|39)$", red.text.text);
        float y = red.transform.position.y;
        Play.Run("wait 0.4");
        Assert.True(red.transform.position.y > y + 1);
        float d2 = (red.transform.position - P.camera.transform.position).sqrMagnitude;
        // Popups grow with their distance to the camera, capped at 5 times from 100 units: at 50
        // units d² is 2500, giving a scale of 2.
        Assert.Equal(1 + 4 * Mathf.Min(d2 / 10000, 1), red.transform.localScale.x, 2);
        Play.Run("wait 0.8");
        Assert.InRange(red.text.color.a, 0.05f, 0.6f);
        Play.Run("wait 0.4");
        Assert.False(red.gameObject.activeSelf);
        Play.Run("tap Attack", "wait 0.4");
        // The second attack kills the seal and its bar fades away.
        Assert.True(bar.sr_back.color.a <= 0);

        P.TakeDamege(1);
        Assert.True(Play.Find("DamagePopup").activeSelf);
        Play.Run("wait 0.6");
        Assert.False(Play.Find("DamagePopup").activeSelf);
    }

    [Fact]
    public void SoundsPlayOnFreeSourcesAndTheLinksAndRatePrint()
    {
        Play.Run("stick 0 0");
        string start = Play.Mission(1);
        Assert.Contains("[sound] Step", start);
        Assert.Contains("[url] market://search?q=pub:Example+Publisher+Seven", Play.Run("tap FreeGames"));
        Assert.Contains("[url] market://details?id=com.animalsimul.orca", Play.Run("tap RateUs"));
        Assert.Contains("[rate-us] shown", Play.Run("tap Rate"));
        Assert.Contains("[sound] BtnDown", Play.Run("tap Pause", "tap Play"));
        string both = Play.Run("send Player Attack");
        // Hit is played while Attack is still sounding; both must play on free sources at once.
        Sounder.Instance.Play("Hit");
        Assert.Contains("[sound] Attack", both);
        Assert.True(Sounder.Instance.IsPlaying("Attack"));
        Assert.True(Sounder.Instance.IsPlaying("Hit"));
    }

    [Fact]
    public void EnergyDrainsWithSpeedRefillsWhenStillToItsMaxAndScalesTheSpeedDownToAFloor()
    {
        Start();
        Play.Run("stick 0 1");
        // Waiting for the first drop lines the test up with the drain tick: three more seconds
        // cost three points.
        Play.Until(() => P.Stats[StatType.energy] == 99);
        Assert.Equal(96, Stat(Play.Run("wait 3.05", "screen"), "energy"));
        P.Stats[StatType.energy] = 50;
        float z = P.position.z;
        Play.Run("wait 1");
        // At half energy, one second covers 12.5 to 13.2 units, about half of the 25 at full
        // energy.
        Assert.InRange(P.position.z - z, 12.5f, 13.2f);
        P.Stats[StatType.energy] = 0;
        z = P.position.z;
        Assert.Equal(0, Stat(Play.Run("wait 1", "screen"), "energy"));
        // At zero energy speed does not fall to zero: a floor of about 7.5 to 8 units a second
        // remains.
        Assert.InRange(P.position.z - z, 7.5f, 8f);
        P.Stats[StatType.energy] = 95;
        // Standing still refills energy, from 95 to 100 in a second, and never past the maximum.
        Assert.Equal(100, Stat(Play.Run("stick 0 0", "wait 1", "screen"), "energy"));
    }

    [Fact]
    public void OxygenFallsOncePerFiveSecondsBelowRefillsAtTheSurfaceAndPanicsBelowTwenty()
    {
        Start();
        P.Stats[StatType.water] = 80;
        Play.Until(() => P.Stats[StatType.water] == 79);
        P.transform.position = new Vector3(0, 0, 0);
        // At the surface, y 0, oxygen stays at 79 for 4.9 seconds, then refills on the next
        // five-second tick to 85 to 89.
        Assert.Equal(79, Stat(Play.Run("wait 4.9", "screen"), "water"));
        Assert.InRange(Stat(Play.Run("wait 1.1", "screen"), "water"), 85, 89);
        P.Stats[StatType.water] = 98;
        Assert.Equal(100, Stat(Play.Run("wait 1", "screen"), "water"));
        P.Stats[StatType.water] = 10;
        string low = Play.Run("wait 0.4", "screen");
        Assert.Contains("indicator WaterBar: 0.1", low);
        // Below twenty the water bar panics; the search starts at WaterBar so another bar's panic
        // does not count.
        Assert.Contains(" panic", low.Substring(low.IndexOf("WaterBar")));
        Assert.True(Play.Find("DamagePopup").activeSelf);
        // At the surface oxygen climbs back above twenty, so the panic ends.
        Assert.DoesNotContain("panic", Play.Run("wait 1.5", "screen"));
    }

    [Fact]
    public void AttacksCritOneTimeInFiveFromLevelTwentyOne()
    {
        foreach (int level in new[] { 20, 21 })
        {
            Start(level);
            Beside("WildShark");
            Play.Run("wait 0.1");
            var shark = Play.Find("WildShark").GetComponent<NPCBehaviour>();
            int crits = 0;
            for (int i = 0; i < 40; i++)
            {
                // Init restores the shark's hp each round, so every attack is measured from 40.
                shark.Init();
                P.Attack();
                float lost = 40 - Hp(Play.Run("screen"), "WildShark");
                // Each hit must be plain damage or exactly double it; any other loss fails.
                Assert.True(lost == P.damage || lost == 2 * P.damage, "lost " + lost);
                if (lost > P.damage) crits++;
            }
            Assert.Equal(5 + level * 0.5f, P.damage);
            // Level 20 never crits; at level 21 about one hit in five (eight of forty expected)
            // may be a crit, so 3 to 15 is accepted.
            if (level == 20) Assert.Equal(0, crits);
            else Assert.InRange(crits, 3, 15);
        }
    }

    [Fact]
    public void JumpOnlyFromNearTheSurfaceAndNotFromAboveIt()
    {
        Start();
        foreach (float y in new[] { -2.6f, 0.5f, -2.4f })
        {
            P.transform.position = new Vector3(0, y, 0);
            // Only -2.4 lets the jump start: -2.6 is too deep and 0.5 is above the water.
            string jump = Play.Run("send Player Jump", "wait 0.1", "screen");
            Assert.Equal(y == -2.4f, jump.Contains("[sound] Drink"));
            Assert.Equal(y == -2.4f, Stat(jump, "energy") < 90);
            Assert.Equal(y == -2.4f, Pos(jump).z > 0.5f);
        }
    }

    [Fact]
    public void DashCostsItsPriceAndMultipliesTheSpeedByTheEnergyLevelBetweenTwoAndFive()
    {
        foreach (int energyLevel in new[] { 3, 8 })
        {
            Start(1, energyLevel);
            int max = P.Stats.GetMaxValue(StatType.energy);
            float anim = P.anim.speed;
            Play.Run("send Player Dash");
            Assert.Equal(max - 20, P.Stats[StatType.energy]);
            // Dash multiplies speed by the energy level, capped at 5: level 3 gives 3 and level 8
            // gives 5.
            Assert.Equal(Math.Min(energyLevel, 5), P.speed_multipler);
            Assert.Equal(anim * P.speed_multipler, P.anim.speed);
            Play.Run("wait 3.1");
            Assert.Equal(1, P.speed_multipler);
            Assert.Equal(anim, P.anim.speed);
        }
        // 20 energy is exactly the dash cost, so the button is on, and after the dash leaves 0 it
        // is off.
        P.Stats[StatType.energy] = 20;
        Assert.Contains("button Dash on", Play.Run("wait 0.03", "screen"));
        Assert.Contains("button Dash off", Play.Run("send Player Dash", "wait 0.03", "screen"));
    }
}
