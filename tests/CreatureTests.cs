/*
 * Checks creature behaviour inside the running game: spawning and pooling through BotController
 * and MonoPull, AI states, damage and death, the radar and animation events. Every test starts a
 * mission through Play and then drives it with scripted steps such as "wait", "tap", "key", "send"
 * and "screen". Results come from live components, the screen dump, a log captured by swapping
 * Engine.Log for a StringWriter, or the Engine.Exceptions counter. The helpers Near and Hit place
 * creatures relative to the player, so assertions do not depend on where spawning first put them.
 * Private fields such as "hp" are read by reflection through Build.FieldOf.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using States = NPCBehaviour.States;

public class CreatureTests
{
    static Transform Player => PlayerController.Instance.transform;
    /// <summary>
    /// Reads the stat afresh on every access, so a value captured into a local can serve as the
    /// "before" in later comparisons.
    /// </summary>
    static int Health => PlayerController.Instance.Stats[StatType.health];

    /// <summary>
    /// The unboxing cast needs the field to hold a float; any other stored type throws
    /// InvalidCastException.
    /// </summary>
    static float Hp(NPCBehaviour n) => (float)Build.FieldOf(n, "hp").GetValue(n);

    /// <summary>
    /// Full 3D distance with depth included, unlike the x/z spread that the spawn test measures.
    /// </summary>
    static float Dist(Component c) => Vector3.Distance(c.transform.position, Player.position);

    // A creature of that kind spawned by the BotController and set at an offset from the player.
    static NPCBehaviour Near(string key, Vector3 offset, string name = null)
    {
        var n = BotController.Instance.Spawn(key);
        // Overwrites wherever Spawn placed the creature, so the offset alone decides how far it
        // starts from the player.
        n.transform.position = Player.position + offset;
        // A fixed name lets "send" steps reach the object, as "send GlueShark Method1" does below.
        if (name != null) n.name = name;
        return n;
    }

    static void Hit(NPCBehaviour n)
    {
        // Puts the target 2 below and 5 ahead of the player for the attack. The 0.1 s wait lets
        // the move take effect before the tap, and the 1 s wait lets the strike resolve.
        n.transform.position = Player.position + new Vector3(0, -2, 5);
        Play.Run("wait 0.1", "tap Attack", "wait 1");
    }

    [Fact]
    public void CreaturesSpawnAroundFarOnesGoBackToThePoolAndKeyCSpawnsTheKey()
    {
        Play.Mission(1);
        var bots = BotController.Instance;
        Play.Run("wait 4");
        // Single doubles as an assertion: it throws unless exactly one spawned creature has
        // DotReturnPullWhileNotEated set.
        var held = bots.GetSpawnedObjects().Single(n => n.DotReturnPullWhileNotEated);
        var around = bots.GetSpawnedObjects().Where(n => n != held).ToList();
        Assert.True(around.Count >= 3);
        Assert.All(around, n => Assert.InRange(n.transform.position.y, -60, 0));

        // A 1000-unit jump along z leaves every creature seen so far well beyond the 200 limit
        // checked next.
        Player.position = new Vector3(0, -5, 1000);
        Play.Run("wait 4");
        // Each creature from the first batch must either be inactive or be placed again near the
        // player's new spot; the next line checks the same for whatever is listed now.
        Assert.All(around, n => Assert.True(!n.gameObject.activeSelf || Dist(n) < 200));
        Assert.All(bots.GetSpawnedObjects().Where(n => n != held), n => Assert.True(Dist(n) < 200));
        // The flagged creature is the exception: it stays active, more than 500 away, and is still
        // listed.
        Assert.True(held.gameObject.activeSelf && Dist(held) > 500);
        Assert.Contains(held, bots.GetSpawnedObjects());

        var log = new StringWriter();
        Engine.Log = log;
        var before = bots.GetSpawnedObjects();
        Play.Run("key C");
        Assert.Contains("Spawn Tuna", log.ToString());
        // Except keeps only what key C added, and among those there must be a Tuna without the
        // flag.
        Assert.Contains(bots.GetSpawnedObjects().Except(before), n => n.task_keys[0] == "Tuna" && !n.DotReturnPullWhileNotEated);

        // With keys set to Fish, new spawns are read from the pool's Fish slot as Food components
        // after 3 s.
        bots.keys = new[] { "Fish" };
        Player.position = new Vector3(0, -5, 0);
        Play.Run("wait 3");
        var fish = Play.Find("MonoPull").transform.Find("Fish").GetComponentsInChildren<Food>();
        // Eating one fish first checks that an eaten item also obeys the far-away rule.
        fish[0].Eated();
        Player.position = new Vector3(0, -5, 1000);
        Play.Run("wait 2");
        Assert.All(fish, f => Assert.True(!f.gameObject.activeSelf || Dist(f) < 200));
    }

    [Fact]
    public void AnAggressiveOneComesAndStrikesACowardFleesAndBothCalmFarAway()
    {
        Play.Mission(0);
        var shark = Near("Shark", new Vector3(0, 0, 15));
        Play.Run("wait 3");
        // Left 15 ahead, the shark must turn aggressive, close within 10 and cost the player
        // health inside 3 s.
        Assert.Equal(States.Agressive, shark.state);
        Assert.True(Dist(shark) < 10);
        Assert.True(Health < 100);

        // Moving the shark 80 away lets the later assertion show that it calms once out of range.
        shark.transform.position = Player.position + new Vector3(0, 0, 80);
        var tuna = Near("Tuna", new Vector3(0, -2, 5));
        Play.Run("wait 0.1", "tap Attack", "wait 2");
        Assert.Equal(States.Panic, tuna.state);
        // After being hit, the tuna panics and must be more than 15 away two seconds later.
        Assert.True(Dist(tuna) > 15);
        Assert.NotEqual(States.Agressive, shark.state);
        tuna.transform.position = Player.position + new Vector3(0, 0, -70);
        // 0.7 s after being dropped 70 behind the player, the tuna must have left Panic.
        Play.Run("wait 0.7");
        Assert.NotEqual(States.Panic, tuna.state);

        BotController.Instance.max_objects = 0;
        // With max_objects zeroed, the 9 s wait covers the death and the return to the pool.
        // Assert.Same then requires the next Spawn to hand back this same shark object, and that
        // object must reach Attack again.
        shark.TakeDamage(1000);
        Play.Run("wait 9");
        Assert.Same(shark, Near("Shark", new Vector3(0, 0, 15)));
        Play.Until(() => shark.anim.GetCurrentAnimatorStateInfo(0).IsName("Attack"));
    }

    [Fact]
    public void AHitShowsTheRedNumberAndAKillFloatsTiltsRewardsAndReturnsToThePool()
    {
        Play.Mission(0);
        BotController.Instance.max_objects = 0;
        // A GoldTotal of 90 lets the kill's 20-gold reward bring level 2, which the screen checks
        // after the second hit.
        StaticData.GoldTotal = 90;
        var tuna = Near("Tuna", Vector3.zero);
        var fill = tuna.indicator.sr_fill.transform;
        Hit(tuna);
        var popups = Play.Find("MonoPull").transform.Find("Popup").GetComponentsInChildren<InGamePopup>();
        // The damage popup reads "-5.5" in full red with no green.
        Assert.Contains(popups, p => p.text.text == "-5.5" && p.text.color.r == 1 && p.text.color.g == 0);
        // This is checked to three decimals. If the bar shows the hp fraction, as the seal's 21/25
        // does below, 0.45 after a 5.5 hit matches 4.5 of 10 left.
        Assert.Equal(0.45f, fill.localScale.x, 3);

        Hit(tuna);
        string screen = Play.Run("screen");
        Assert.Contains("text PopupText: Level UP!", screen);
        Assert.Contains("text Gold: 20", screen);
        Assert.Contains("text Level: 2", screen);
        Assert.Equal(2, StaticData.PlayerLevel);
        popups = Play.Find("MonoPull").transform.Find("Popup").GetComponentsInChildren<InGamePopup>();
        // The reward popup "+20" is matched only on the green and blue channels of Color.yellow.
        Assert.Contains(popups, p => p.text.text == "+20" && p.text.color.b == Color.yellow.b && p.text.color.g == Color.yellow.g);
        Assert.True(tuna.anim.GetCurrentAnimatorStateInfo(0).IsName("Death"));
        // The corpse plays Death with its animator not flagged "stopped", turns into Food, and its
        // health bar background fades out.
        Assert.False((bool)Build.FieldOf(tuna.anim, "stopped").GetValue(tuna.anim));
        Assert.Equal(InterractableType.Food, tuna.interractale_type);
        Assert.True(tuna.indicator.sr_back.color.a <= 0);

        // One second after death the body has floated more than 0.5 up and rolled 40–80 degrees
        // about z. Seven seconds later it is inactive and no longer listed.
        float y = tuna.transform.position.y;
        Play.Run("wait 1");
        Assert.True(tuna.transform.position.y > y + 0.5f);
        Assert.InRange(tuna.transform.eulerAngles.z, 40, 80);
        Play.Run("wait 7");
        Assert.False(tuna.gameObject.activeSelf);
        Assert.DoesNotContain(tuna, BotController.Instance.GetSpawnedObjects());
    }

    [Fact]
    public void AConfineBotSealWakesNearThePlayerAndItsDeathAndEatingCount()
    {
        // The player is moved 300 back only 0.03 s after the tap, so the seal is first checked
        // while the player is far from it.
        Play.NewRun(() => Play.Save(level: 10, higest: 9, mission: 9));
        Play.Run("tap Level9", "wait 0.03");
        Player.position = new Vector3(0, -5, -300);
        var seal = Play.Find("WildSeal").GetComponent<NPCBehaviour>();
        Play.Run("wait 1");
        // While the player is far away, the seal stays at (-50, -15, 40) with hp 0.
        Assert.Equal(0, Hp(seal));
        Assert.Equal(new Vector3(-50, -15, 40), seal.transform.position);

        Player.position = seal.transform.position + new Vector3(0, 2, -20);
        Play.Run("wait 0.1");
        // Bringing the player 20 behind and 2 above wakes the seal with 25 hp within 0.1 s. Three
        // hits then make it edible and the screen shows 40 gold.
        Assert.Equal(25, Hp(seal));
        for (int i = 0; i < 3; i++) Hit(seal);
        Assert.True(seal.enable_to_eat);
        Assert.Contains("text Gold: 40", Play.Run("screen"));

        var held = MainConroller.Instance.task_controller.Current_task.point;
        // The task point is moved 3 behind the player so that the Eat tap reaches it. Eating
        // advances the mission to 1/2 and removes the WildSeal object.
        held.position = Player.position + new Vector3(0, 0, -3);
        string eaten = Play.Run("wait 1.2", "tap Eat", "wait 0.1", "screen");
        Assert.Contains("text MissionProgress: 1/2", eaten);
        Assert.Null(Play.Find("WildSeal"));
    }

    [Fact]
    public void ASpawnZoneFillsOnTheGroundWhenEnteredAndEmptiesWhenLeft()
    {
        Play.Mission(0);
        var zone = Play.Find("SpawnZone").transform;
        zone.position = new Vector3(60, -30, 80);
        // AttachToGround drops the zone from y -30 to the ground at -60 and keeps x and z.
        Play.Run("send SpawnZone AttachToGround");
        Assert.Equal(new Vector3(60, -60, 80), zone.position);

        var slot = Play.Find("MonoPull").transform.Find("Fish");
        // Written as a local function so that every call re-reads which Fish children are active
        // at that moment.
        GameObject[] Fish() => slot.Cast<Transform>().Select(t => t.gameObject).Where(g => g.activeSelf).ToArray();
        Player.position = new Vector3(60, -50, 80);
        Play.Run("wait 0.2");
        // Entering the zone fills it with five fish, all at y -60 and within 25 of the zone
        // centre, with 0.01 allowed for float error. Leaving the zone empties it.
        Assert.Equal(5, Fish().Length);
        Assert.All(Fish(), f => Assert.Equal(-60, f.transform.position.y));
        Assert.All(Fish(), f => Assert.True(Vector3.Distance(f.transform.position, zone.position) <= 25.01f));
        Player.position = new Vector3(0, -5, 0);
        Play.Run("wait 0.2");
        Assert.Empty(Fish());
    }

    [Fact]
    public void TheRadarColoursCreaturesInRangeAtTheirOffsetAndTurnsWithThePlayer()
    {
        Play.Mission(0);
        var shark = Near("Shark", new Vector3(10, 0, 40));
        var seal = Near("Seal", new Vector3(-25, 0, 5));
        var tuna = Near("Tuna", new Vector3(0, 0, -30));
        var far = Near("Seal", new Vector3(80, 0, 0));
        var kelp = Play.Find("Kelp").transform;
        var radar = Play.Find("Radar");
        radar.GetComponent<Radar>().AddToRadar(kelp);
        // Turning the player to 90 degrees of yaw must turn the radar to 90 degrees about z.
        Player.rotation = Quaternion.Euler(0, 90, 0);
        Play.Run("wait 0.04");

        Assert.Equal(90, radar.transform.eulerAngles.z, 2);
        // Finds the marker whose local position equals the world offset (x, z) unrotated, to
        // within 0.1 (a squared distance of 0.01). First throws if no marker matches.
        Color Marker(Transform t)
        {
            var d = t.position - Player.position;
            return radar.GetComponentsInChildren<Image>().First(i => i.name.StartsWith("Marker") &&
                (i.transform.localPosition - new Vector3(d.x, d.z, 0)).sqrMagnitude < 0.01f).color;
        }
        // Markers are coloured by kind: red for the shark, yellow for the seal, green for the tuna
        // and for the kelp added by hand. The seal 80 away still has a marker, but with alpha 0.
        Assert.Equal(Color.red, Marker(shark.transform));
        Assert.Equal(Color.yellow, Marker(seal.transform));
        Assert.Equal(Color.green, Marker(tuna.transform));
        Assert.Equal(0, Marker(far.transform).a);
        Assert.Equal(Color.green, Marker(kelp));

        // Markers run out, the world's creatures and the shark go, the seal hides over the tuna.
        int errors = Engine.Exceptions;
        for (int i = 0; i < 60; i++) radar.GetComponent<Radar>().AddToRadar(kelp);
        foreach (var n in Object.FindObjectsOfType<NPCBehaviour>().Except(BotController.Instance.GetSpawnedObjects())) Object.Destroy(n.gameObject);
        Object.Destroy(shark.gameObject);
        seal.transform.position = tuna.transform.position;
        seal.gameObject.SetActive(false);
        Play.Run("wait 0.1");
        // The exception count must not move, and the shared spot must still show the tuna's green
        // rather than the disabled seal's colour.
        Assert.Equal(errors, Engine.Exceptions);
        Assert.Equal(Color.green, Marker(tuna.transform));
    }

    [Fact]
    public void AnimationEventsSMBsAndTheEditorRangesRun()
    {
        Play.Mission(0);
        var log = new StringWriter();
        Engine.Log = log;
        var shark = Near("Shark", new Vector3(0, 0, 50), "GlueShark");
        int health = Health;
        // The two animation-event methods together must cost the player exactly one shark.damage.
        Play.Run("send GlueShark Method1", "send GlueShark Method2");
        Assert.Equal(health - shark.damage, Health);

        // Forcing these animator parameters puts the shark in Attack within 0.04 s, and entering
        // that state costs one more damage.
        shark.anim.SetBool("Agrro", true);
        shark.anim.SetBool("AttackRange", true);
        shark.anim.SetTrigger("AttackEnable");
        Play.Run("wait 0.04");
        Assert.True(shark.anim.GetCurrentAnimatorStateInfo(0).IsName("Attack"));
        Assert.Equal(health - 2 * shark.damage, Health);

        var anim = PlayerController.Instance.anim;
        Play.Run("wait 0.2");
        // 0.2 s in, the player's animator runs at speed 0.3, and tapping Attack restores it to 1.
        Assert.Equal(0.3f, anim.speed, 3);
        Play.Run("tap Attack", "wait 0.04");
        Assert.Equal(1, anim.speed);

        var barracuda = Near("Barracuda", new Vector3(0, 0, -40));
        var p = barracuda.transform.position + Vector3.up;
        // Clearing the log leaves only lines drawn in the next 0.04 s. The barracuda's ranges
        // start 1 unit above it: one line joins points 60 left and 60 forward, the other points 25
        // right and 25 back. Both sides of the match use Vector3.ToString.
        log.GetStringBuilder().Clear();
        Play.Run("wait 0.04");
        Assert.Contains("DrawLine " + (p + Vector3.left * 60) + " -> " + (p + Vector3.forward * 60), log.ToString());
        Assert.Contains("DrawLine " + (p + Vector3.right * 25) + " -> " + (p + Vector3.back * 25), log.ToString());
    }

    [Fact]
    public void StateMachineTakesTurnsProvokesByRangeAndStaysUnderWater()
    {
        Play.Mission(0);
        var tuna = Near("Tuna", new Vector3(0, 0, -50));
        // Equal minimum and maximum times make each state last 0.5 s. Init restarts the tuna with
        // mobility 1, so it walks by 0.6 s.
        tuna.min_state_time = tuna.max_state_time = 0.5f;
        tuna.mobility = 1;
        tuna.Init();
        Play.Run("wait 0.6");
        Assert.Equal(States.Walk, tuna.state);
        Assert.True(tuna.Walk);
        var at = tuna.transform.position;
        tuna.mobility = 0;
        // With mobility 0, ToSimpleState does not cut the walk short: the tuna keeps moving until
        // its 0.5 s is up, then idles and stays still.
        tuna.ToSimpleState();
        Assert.Equal(States.Walk, tuna.state);
        Play.Run("wait 0.3");
        Assert.NotEqual(at, tuna.transform.position);
        Play.Run("wait 0.4");
        Assert.Equal(States.Idle, tuna.state);
        at = tuna.transform.position;
        Play.Run("wait 0.3");
        Assert.Equal(at, tuna.transform.position);

        tuna.ToBattleState();
        // ToBattleState makes a tuna panic, and when lifted to y 3 it is back at -0.5 within one
        // 0.04 s step.
        Assert.Equal(States.Panic, tuna.state);
        tuna.transform.position = new Vector3(0, 3, -50);
        Play.Run("wait 0.04");
        Assert.Equal(-0.5f, tuna.transform.position.y, 3);

        foreach (var key in new[] { "Shark", "Barracuda" })
        {
            var n = Near(key, new Vector3(0, 0, 22));
            // dash_speed 0 keeps the creature at 22 while range alone turns it aggressive.
            // ToBattleState leaves it aggressive, and at 35 it drops back to Idle.
            n.dash_speed = 0;
            Play.Run("wait 1.1");
            Assert.Equal(States.Agressive, n.state);
            n.ToBattleState();
            Assert.Equal(States.Agressive, n.state);
            n.transform.position = Player.position + new Vector3(0, 0, 35);
            Play.Run("wait 1.1");
            Assert.Equal(States.Idle, n.state);
        }
        var b = Near("Barracuda", new Vector3(0, 0, 22));
        Play.Run("wait 0.1");
        // With NPCAutoBattleRange disabled after 0.1 s, a barracuda at 22 ends Idle, so that
        // component supplies the range provocation.
        b.GetComponent<NPCAutoBattleRange>().enabled = false;
        Play.Run("wait 1.1");
        Assert.Equal(States.Idle, b.state);
    }

    [Fact]
    public void TakeDamageLowersHpClampedAtZeroNeverRaisesItAndIgnoresTheDead()
    {
        Play.Mission(0);
        var seal = Near("Seal", new Vector3(0, 0, 50));
        seal.TakeDamage(4);
        // 25 − 4 = 21 and the bar shows 21/25; the hit also makes the seal aggressive.
        Assert.Equal(21, Hp(seal));
        Assert.Equal(21f / 25, seal.indicator.value, 3);
        Assert.Equal(States.Agressive, seal.state);
        // Negative damage is ignored and excess damage clamps hp at 0 and marks the seal dead. A
        // dead seal ignores further damage and keeps its state through ToSimpleState.
        seal.TakeDamage(-3);
        Assert.Equal(21, Hp(seal));
        seal.TakeDamage(100);
        Assert.Equal(0, Hp(seal));
        Assert.True(seal.Dead);
        seal.TakeDamage(-5);
        Assert.Equal(0, Hp(seal));
        seal.ToSimpleState();
        Assert.Equal(States.Agressive, seal.state);

        var tuna = Near("Tuna", new Vector3(0, 0, -50));
        // Without an indicator the tuna still dies and becomes edible.
        tuna.indicator = null;
        tuna.TakeDamage(4);
        tuna.TakeDamage(100);
        Assert.True(tuna.enable_to_eat);
    }

    [Fact]
    public void ThePoolPopsExtendsAndTakesBack()
    {
        Play.Mission(0);
        var pool = MonoPull.Instance;
        var slot = Play.Find("MonoPull").transform.Find("Fish");
        var a = pool.Pop("Fish");
        var b = pool.Pop("Fish");
        // Two pops give distinct active objects and leave three children in the Fish slot.
        Assert.NotSame(a, b);
        Assert.Equal(3, slot.childCount);
        Assert.True(a.activeSelf && b.activeSelf);
        // Return deactivates the object, and the next Pop hands back that same object without
        // adding a child; Return with an explicit key behaves the same.
        pool.Return(a);
        Assert.False(a.activeSelf);
        Assert.Same(a, pool.Pop("Fish"));
        Assert.Equal(3, slot.childCount);
        pool.Return(b, "Fish");
        Assert.Same(b, pool.Pop("Fish"));

        var tuna = pool.Pop("Tuna");
        // Pop clears isKinematic on a returned Tuna's Rigidbody.
        tuna.GetComponent<Rigidbody>().isKinematic = true;
        pool.Return(tuna, "Tuna");
        Assert.Same(tuna, pool.Pop("Tuna"));
        Assert.False(tuna.GetComponent<Rigidbody>().isKinematic);
        // An unknown pool key throws KeyNotFoundException.
        Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => pool.Pop("Nothing"));
    }

    [Fact]
    public void SpawnsFallBetweenTheRadiiAndBetweenFloorAndSurface()
    {
        Play.Mission(0);
        var bots = BotController.Instance;
        Player.position = new Vector3(300, -20, -200);
        for (int i = 0; i < 40; i++)
        {
            // The offset is measured on x and z only and must fall between the radii; y is checked
            // in world terms between -60 and 0.
            var d = bots.Spawn("Tuna").transform.position - Player.position;
            Assert.InRange(new Vector2(d.x, d.z).magnitude, bots.min_spawn_radius, bots.max_spawn_radius);
            Assert.InRange(d.y + Player.position.y, -60, 0);
        }
        // A minimum above the maximum leaves no valid ring, and Spawn returns null.
        bots.min_spawn_radius = bots.max_spawn_radius + 1;
        Assert.Null(bots.Spawn("Tuna"));
    }
}
