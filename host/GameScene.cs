// The Game scene as the designer laid it out in the editor, built in code.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using static Build;

// Stands in for the camera's underwater image effects, which CameraUnderwater turns on and off.
public class UnderwaterEffect : MonoBehaviour { public string effect; }

public static class GameScene
{
    static readonly Vector3 Home = new Vector3(0, -5, 0);

    public static void Build()
    {
        // Created first: their Awake runs first (Sounder, then the missions' objects).
        Add<Sounder>(Obj("Sounder"), s => s.SourcesCount = 5);
        var soal = Add<SetObjActiveOnLevel>(Obj("Missions"));

        // The sea: the water plane, its surface (layer 4) and the floor (layer 8) 60 below.
        var water = Obj("Water", null, Vector3.zero);
        var surface = Box("SeaSurface", -0.5f, 4);
        var floor = Box("SeaFloor", -60.5f, 8);
        Obj("Sky", null, new Vector3(0, 50, 0)).tag = "AboveWater";
        Obj("Plankton", null, Home).tag = "UnderWater";

        // Prefabs the scripts instantiate: active objects under an inactive holder.
        var prefabs = Obj("Prefabs");
        var shoalTarget = Add<ShoalTarget>(Obj("ShoalTarget", prefabs.transform));
        var center = Add<Center>(Obj("Center", prefabs.transform));
        var orcaAnim = new AnimatorController("Idle", new AnimatorState("Idle"),
            St("Attack", 0.5f, "AttackEnable", new[] { "Agrro", "InterractRange" }, null, "Method1"));
        var orcaPrefab = Orca("Orca", prefabs.transform, Vector3.zero, orcaAnim);
        prefabs.SetActive(false);

        // The player.
        var player = Obj("Player", null, Home, typeof(Rigidbody), typeof(CapsuleCollider), typeof(Animator), typeof(PlayerController));
        player.tag = "Player";
        player.GetComponent<Rigidbody>().useGravity = false;
        var cap = player.GetComponent<CapsuleCollider>();
        cap.height = 4; cap.radius = 1;
        var pc = player.GetComponent<PlayerController>();
        pc.anim = player.GetComponent<Animator>();
        pc.anim.controller = new AnimatorController("Move", new[] { St("Move", 1, null, null, new MotionSpeedSMB()),
            new AnimatorState("Attack", 0.5f, "Attack"), new AnimatorState("Eat", 0.5f, "Eat") }
            .Concat(new[] { "SwimUp", "SwimDown", "SwimLeft", "SwimRight" }.Select(s => new AnimatorState(s, 1, s))).ToArray());
        var sercher = Obj("InterractableSercher", player.transform, typeof(SphereCollider), typeof(InterractableSercher));
        Sphere(sercher, 8);
        pc.inter_serch = sercher.GetComponent<InterractableSercher>();
        var cam = Obj("Camera", player.transform, typeof(Camera), typeof(CullDistances));
        cam.transform.localPosition = new Vector3(0, 3, -10);
        cam.GetComponent<CullDistances>().distances = Enumerable.Range(0, 32).Select(l => l == 8 ? 300f : l == 0 ? 200f : 0f).ToArray();
        var effects = new MonoBehaviour[] { cam.AddComponent<UnderwaterEffect>(), cam.AddComponent<UnderwaterEffect>() };
        ((UnderwaterEffect)effects[0]).effect = "Fog";
        ((UnderwaterEffect)effects[1]).effect = "Blur";
        pc.camera = cam.GetComponent<Camera>();
        pc.playerNoseTip = Obj("NoseTip", player.transform).transform;
        pc.playerNoseTip.localPosition = new Vector3(0, 0, 3);
        var curves = Add<TransformCurves>(Obj("JumpCurves", player.transform));
        Set(curves, "time", 1.5f);
        Set(curves, "position_y", AnimationCurve.Linear(0, 12, 1, -12));
        Set(curves, "position_z", AnimationCurve.Constant(0, 1, 10));
        Set(curves, "rotation_x", AnimationCurve.Linear(0, -30, 1, 30));
        pc.jump_curves = curves;
        pc.jump_target = curves.transform;
        pc.jump_cd = 3; pc.attack_cd = 1; pc.dash_cd = 3;
        pc.jump_energy_price = 20; pc.attack_energy_price = 5; pc.water_level = 0; pc.jump_time = 1.5f;
        pc.step_snd = player.AddComponent<AudioSource>();
        pc.step_snd.clip = Clip("Step"); pc.step_snd.loop = true;
        pc.attack_snd = Clip("Attack"); pc.eat_snd = Clip("Eat"); pc.drink_snd = Clip("Drink");
        pc.drink_spr = Sprite.Create("Drink"); pc.eat_spr = Sprite.Create("Eat");
        pc.ally_spr = Sprite.Create("AllyIcon"); pc.baby_spr = Sprite.Create("BabyIcon");
        var arrow = Obj("Arrow", cam.transform).transform;
        arrow.localPosition = new Vector3(0, -1.5f, 5);
        var auxArrow = Obj("AuxArrow", cam.transform).transform;
        auxArrow.localPosition = new Vector3(0, 1.5f, 5);

        // The pool: a slot per key, its child 0 the (inactive) prototype.
        var poolObj = Obj("MonoPull");
        var pull = Add<MonoPull>(poolObj);
        var popupProto = Obj("Popup", Obj("Popup", poolObj.transform).transform, typeof(TextMesh), typeof(Renderer), typeof(InGamePopup), typeof(PopupScaler));
        Add<InGamePopup>(popupProto, p => { p.text = popupProto.GetComponent<TextMesh>(); p.TTL = 1.5f; p.speed = 3; p.fade_time = 1; });
        Add<PopupScaler>(popupProto, p => p.target = cam.transform);
        popupProto.SetActive(false);
        var npcAnim = new AnimatorController("Idle", new AnimatorState("Idle"),
            St("Attack", 0.5f, "AttackEnable", new[] { "Agrro", "AttackRange" }, new NPCAttackSMB()), new AnimatorState("Death", float.PositiveInfinity)); // Death has no exit: the body keeps its last pose
        Proto(poolObj, Creature("Tuna", null, Vector3.zero, npcAnim, typeof(NPCBehaviour), 2, 10, 0, 20));
        Proto(poolObj, Creature("Seal", null, Vector3.zero, npcAnim, typeof(NPCBehaviour), 3, 25, 3, 40));
        Proto(poolObj, Creature("Shark", null, Vector3.zero, npcAnim, typeof(NPCAgressiveBehaviour), 4, 40, 6, 60));
        var barracuda = Creature("Barracuda", null, Vector3.zero, npcAnim, typeof(NPCBehaviour), 2.5f, 20, 4, 40);
        var range = Add<NPCAutoBattleRange>(barracuda.gameObject, r => r.agrro_range_sqr = 625);
        Add<EditorNPC_ranges>(barracuda.gameObject, e => { e.npc_behaviour = barracuda; e.battle_range = range; });
        Proto(poolObj, barracuda);
        Proto(poolObj, Creature("Whale", null, Vector3.zero, npcAnim, typeof(NPCBehaviour), 12, 120, 0, 150));
        Proto(poolObj, Creature("Dolphin", null, Vector3.zero, npcAnim, typeof(NPCBehaviour), 2.5f, 15, 0, 0));
        Proto(poolObj, FoodAt("Fish", null, Vector3.zero, FoodType.FoodSingle, 1.5f, 5, 10));

        var bots = Add<BotController>(Obj("BotController"), b =>
        {
            b.max_spawn_radius = 120; b.min_spawn_radius = 40; b.destroy_radius_sqr = 200 * 200;
            b.max_objects = 12; b.respawn_cd = 1; b.layer_mask = 1 << 4; b.obj_with_allowed_layer = surface;
            b.keys = new[] { "Tuna", "Seal", "Shark", "Barracuda", "Whale" }; b.Key = "Tuna";
        });

        // Mission points 1..40 around the world, and the point of mission 2.
        var mp = Add<MissionaPoints>(Obj("MissionaPoints"), m => { m.GO = player; m.Point = "1"; });
        for (int i = 1; i <= 40; i++)
        {
            float a = i * 137.5f * Mathf.Deg2Rad, d = 100 + i * 73 % 300;
            Obj("Point " + i, mp.transform, new Vector3(Mathf.Cos(a) * d, -10 - i * 7 % 31, Mathf.Sin(a) * d));
        }
        Obj("UnderWaterPoint", null, new Vector3(0, -35, 150));

        // Creatures, food and old ally scripts placed in the world.
        var world = Obj("World").transform;
        Add<ConfineBot>(Creature("WildShark", world, new Vector3(60, -20, 70), npcAnim, typeof(NPCAgressiveBehaviour), 4, 40, 6, 60).gameObject);
        Add<ConfineBot>(Creature("WildSeal", world, new Vector3(-50, -15, 40), npcAnim, typeof(NPCBehaviour), 3, 25, 3, 40).gameObject);
        foreach (var wild in world.GetComponentsInChildren<NPCBehaviour>()) wild.task_keys = new[] { wild.name.Substring(4) };
        Add<ConfineBot>(FoodAt("Kelp", world, new Vector3(15, -10, 25), FoodType.FoodSingle, 2, 5, 15).gameObject);
        FoodAt("Reef", world, new Vector3(-20, -25, 30), FoodType.FoodEndless, 6, 2, 10);
        FoodAt("Puddle", world, new Vector3(25, -3, -15), FoodType.WaterSingle, 2, 0, 0, 30);
        FoodAt("Spring", world, new Vector3(-25, -5, -20), FoodType.WaterEndless, 4, 0, 0, 50);
        var old = Obj("OldAlly", world, new Vector3(-40, -20, 90), typeof(Rigidbody), typeof(SphereCollider), typeof(allyScript));
        old.tag = "ally";
        old.GetComponent<Rigidbody>().useGravity = false;
        Sphere(old, 10);
        Add<allyScript>(old, s => { s.isAlly = true; s.lvlNeed = 5; s.turnSpeed = 2; s.damage = 5; s.stayAnims = new[] { "Idle" }; });
        var neutral = Add<neutralToAlly>(Obj("NeutralToAlly", world, new Vector3(-60, -20, -60), typeof(SphereCollider)));
        Sphere(neutral.gameObject, 10);

        // Five wild orcas to tame.
        var allyCtl = Add<AllyController>(Obj("AllyController"));
        for (int i = 1; i <= 5; i++)
        {
            float a = i * 72 * Mathf.Deg2Rad;
            allyCtl.allies.Add(Orca("Orca" + i, allyCtl.transform, new Vector3(Mathf.Cos(a) * 70, -15, Mathf.Sin(a) * 70), orcaAnim));
        }
        foreach (var a in allyCtl.allies.Append(orcaPrefab)) a.prefab = orcaPrefab.gameObject;

        var zone = Add<SpawnZone>(Obj("SpawnZone", null, new Vector3(60, -60, 80), typeof(SphereCollider)), z =>
        {
            z.max_objects = 5; z.respawn_cd = 5; z.activate_radius = 30; z.spawn_radius = 25;
            z.layer_mask = 1 << floor.layer; z.allowed_objects_keys = new[] { "Fish" };
        });
        Sphere(zone.gameObject, 30);
        var aux = Add<TaskAuxScript>(Obj("TaskAux", null, new Vector3(0, -20, 200), typeof(SphereCollider)));
        Sphere(aux.gameObject, 20);
        var taskObj = Obj("TaskController", null, Home, typeof(SphereCollider), typeof(TaskController));
        Sphere(taskObj, 10);
        var task = taskObj.GetComponent<TaskController>();

        // The camera's underwater switch and the map camera.
        var camUw = Obj("CameraUnderwater", null, typeof(Animator), typeof(AudioSource), typeof(CameraUnderwater));
        camUw.GetComponent<Animator>().controller = new AnimatorController("Idle", new AnimatorState("Idle"),
            new AnimatorState("ToUnderWater", 0.5f), new AnimatorState("ToAboveWater", 0.5f));
        Add<CameraUnderwater>(camUw, c =>
        {
            c.water_trans = water.transform; c.camera_target = cam.transform; c.anim = camUw.GetComponent<Animator>();
            c.shaders = effects; c.anim_camera_target_position = new Vector3(0, -0.5f, 0);
            c.music = camUw.GetComponent<AudioSource>(); c.music.loop = true;
            c.underwater_music = Clip("MusicUnderwater"); c.abovewater_music = Clip("MusicAbove");
        });
        var mapCam = Obj("MapCamera", null, new Vector3(0, 300, 0), typeof(Camera));
        mapCam.SetActive(false);

        // The HUD.
        var canvas = Obj("Canvas", null, typeof(RectTransform)).transform;
        var hud = Obj("HUD", canvas, typeof(RectTransform)).transform;
        var gold = Label("Gold", hud);
        pc.AvalvlText = Label("Level", hud);
        pc.hp_indicator = Bar("HealthBar", hud);
        pc.enrg_indicator = Bar("EnergyBar", hud);
        pc.hunger_indicator = Bar("HungerBar", hud);
        pc.water_indicator = Bar("WaterBar", hud);
        pc.attack_button = CdBtn("Attack", hud, pc.Attack);
        pc.jump_button = CdBtn("Jump", hud, pc.Jump);
        pc.dash_button = CdBtn("Dash", hud, pc.Dash);
        pc.btn_eat_image = Off(Btn("Eat", hud, pc.Eat, "Eat")).GetComponent<Image>();
        pc.btn_ally_image = Off(Btn("Ally", hud, pc.AddAlly, "AllyIcon")).GetComponent<Image>();
        neutral.btnGetAlly = pc.btn_ally_image.gameObject;
        pc.heigth_slider = Add<HeigthSlider>(Slide("HeigthSlider", hud, 0.5f).gameObject, h => h.slider = h.GetComponent<Slider>());
        var dmg = Obj("DamagePopup", hud, typeof(RectTransform), typeof(Image), typeof(Animator), typeof(DamagePopup));
        dmg.GetComponent<Animator>().controller = new AnimatorController("Idle", new AnimatorState("Idle"), St("Flash", 0.5f, null, null, null, "AE_Hide"));
        pc.damage_popup = Add<DamagePopup>(dmg, d => d.anim = dmg.GetComponent<Animator>());
        dmg.SetActive(false);
        var popup = Add<PopupInfo>(Obj("PopupInfo", hud, typeof(RectTransform)), p => { p.show_time = 1.5f; p.flash_time = 1.5f; });
        popup.label = Label("PopupText", popup.transform);
        var box = Add<MissionBox>(Obj("MissionBox", hud, typeof(RectTransform)));
        box.task = Label("MissionText", box.transform);
        box.progress = Label("MissionProgress", box.transform);
        box.icon = Img("MissionIcon", box.transform, "MissionIcon");
        var earn = Btn("Earn", hud, null, "Earn");
        Add<EarnButton>(earn.gameObject, e => { e.earnButton = earn; e.moneyText = gold; });
        var url = Add<URLButton>(Obj("Links", hud, typeof(RectTransform)));
        Btn("FreeGames", url.transform, url.FreeGamesBtn);
        Btn("RateUs", url.transform, url.RateUs);
        var radar = Obj("Radar", hud, typeof(RectTransform), typeof(Image), typeof(Radar));
        Add<Radar>(radar, r => { r.pull = poolObj; r.questBots = soal.gameObject; });
        Img("RadarPlayer", radar.transform, "RadarPlayer");
        for (int i = 1; i <= 60; i++) Img("Marker" + i, radar.transform, "Marker");

        // The menu window: statistics, upgrades and the map.
        var menuWin = Obj("MenuWindow", canvas, typeof(RectTransform));
        var stats = Add<StatisticBox>(Obj("Statistics", menuWin.transform, typeof(RectTransform)));
        stats.level = Label("StatLevel", stats.transform);
        stats.Gold = Label("StatGold", stats.transform);
        stats.ExpSlider = Slide("ExpSlider", stats.transform);
        var herd = Obj("Herd", stats.transform, typeof(RectTransform));
        stats.herd_parent = (RectTransform)herd.transform;
        stats.herd = Enumerable.Range(1, 5).Select(i => Off(Img("Herd" + i, herd.transform, "HerdIcon"))).ToArray();
        var babies = Obj("Babies", stats.transform, typeof(RectTransform)).transform;
        stats.breed = Enumerable.Range(1, 5).Select(i => Off(Img("Baby" + i, babies, "BabyIcon"))).ToArray();
        stats.message_herd = Label("NoHerd", stats.transform, "No companions yet");
        stats.message_breed = Label("NoBabies", stats.transform, "No babies yet");
        pc.statBox = stats;
        foreach (var a in allyCtl.allies.Append(orcaPrefab)) a.statBox = stats;

        var upObj = Obj("Upgrades", menuWin.transform, typeof(RectTransform));
        var up = Add<UpgradeBox>(upObj);
        up.levelText = Label("UpgradeLevel", upObj.transform);
        up.healthText = Label("HealthValue", upObj.transform);
        up.energyText = Label("EnergyValue", upObj.transform);
        up.hungerText = Label("HungerValue", upObj.transform);
        up.waterText = Label("WaterValue", upObj.transform);
        up.gold = Label("UpgradeGold", upObj.transform);
        up.AvalvlText = pc.AvalvlText;
        up.health = Item("Health", up, 0);
        up.energy = Item("Energy", up, 1);
        up.hunger = Item("Hunger", up, 2);
        up.water = Item("Water", up, 3);
        up.crit = Img("Crit", upObj.transform);
        up.crit_locked = Sprite.Create("CritLocked"); up.crit_unlocked = Sprite.Create("CritUnlocked");
        UiBtn("CloseUpgrades", upObj.transform, () => upObj.SetActive(false));
        upObj.SetActive(false);

        var map = Obj("Map", menuWin.transform, typeof(RectTransform));
        Add<MapBox>(map, m => { m.water = water.transform; m.map_camera = mapCam; });
        UiBtn("CloseMap", map.transform, () => map.SetActive(false));
        map.SetActive(false);
        var upBtn = UiBtn("UpgradesBtn", menuWin.transform, up.Show);
        UiBtn("MapBtn", menuWin.transform, () => map.SetActive(true));
        UiBtn("CloseMenu", menuWin.transform, () => menuWin.SetActive(false));
        menuWin.SetActive(false);
        var whale = UiBtn("WhaleMenu", hud, () => { menuWin.SetActive(true); stats.Show(); });

        // Pause, the win and lose screens, loading.
        MainConroller main = null;
        UiBtn("Pause", hud, () => main.Pause());
        UiBtn("Play", hud, () => main.Play());
        Btn("Rate", hud, () => main.Rate());
        var win = Add<WinScreen>(Obj("WinScreen", canvas, typeof(RectTransform)));
        win.reward = Label("Reward", win.transform);
        win.next = UiBtn("Next", win.transform, () => main.NextLevel()).gameObject;
        UiBtn("Restart", win.transform, () => main.Restart());
        UiBtn("Menu", win.transform, () => main.Menu());
        win.gameObject.SetActive(false);
        var lose = Obj("LoseScreen", canvas, typeof(RectTransform));
        Label("LoseText", lose.transform, "Your orca died");
        UiBtn("Restart", lose.transform, () => main.Restart());
        UiBtn("Menu", lose.transform, () => main.Menu());
        lose.SetActive(false);
        var loading = Obj("Loading", canvas, typeof(RectTransform));
        Label("LoadingText", loading.transform, "Loading...");
        loading.SetActive(false);

        // The tutorial: 17 steps, the menu and upgrades buttons as its referred objects.
        var tut = Add<TutorialController>(Obj("Tutorial", canvas, typeof(RectTransform)));
        tut.clicker = Btn("Clicker", tut.transform);
        tut.popup = (RectTransform)Img("TutorialPopup", tut.transform).transform;
        tut.message = Label("TutorialText", tut.popup);
        tut.arrow = (RectTransform)Img("TutorialArrow", tut.transform, "Arrow").transform;
        tut.whale_menu = (RectTransform)whale.transform;
        tut.upgrages = (RectTransform)upBtn.transform;
        tut.window = (RectTransform)menuWin.transform;
        tut.arrow_values = new[] {
            new Vector3(0, 0, 0), new Vector3(-520, -260, 45), new Vector3(520, -300, -45), new Vector3(420, -300, -45),
            new Vector3(320, -300, -45), new Vector3(-600, 320, 135), new Vector3(-600, 320, 135), new Vector3(-600, 280, 135),
            new Vector3(-600, 200, 135), new Vector3(600, 340, -135), new Vector3(-660, 340, 135), new Vector3(0, 200, 180),
            new Vector3(0, 0, 180), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(300, -200, -45), new Vector3(0, 0, 0) };
        tut.popup_positions = new[] { new Vector2(0, -150), new Vector2(0, 150) };
        tut.gameObject.SetActive(false);

        // Cheats (TestUI), then the villages they go to.
        var test = Add<TestUI>(Obj("TestUI", canvas, typeof(RectTransform)));
        Btn("CheatLevel", test.transform, test.GetMaxLevel);
        Btn("CheatGold", test.transform, test.GetGold);
        Btn("North", test.transform, test.GoToNorth);
        Btn("East", test.transform, test.GoToEast);
        Btn("South", test.transform, test.GoToSouth);
        Btn("Win", test.transform, test.Win);
        var villages = Obj("Willages").transform;
        var spots = new[] { Obj("North", villages, new Vector3(0, -10, 300)), Obj("East", villages, new Vector3(300, -10, 0)), Obj("South", villages, new Vector3(0, -10, -300)) };
        aux.arrow = auxArrow;
        aux.positions = spots.Select(s => s.transform).ToArray();
        aux.radiuses = new[] { 0f, 30, 30 };
        aux.special_names = new[] { "Start", "East", "South" };
        var rig = Add<MobileControlRig>(Obj("MobileControlRig"));

        // The missions' controller and MainConroller, which sets the game going in its Awake (last).
        task.Mission = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Missions.csv")));
        main = Add<MainConroller>(Obj("MainConroller"));
        task.popup = popup; task.task_box = box; task.arrow = arrow; task.MP = mp; task.SOAL = soal;
        soal.ST = shoalTarget; soal.center = center;
        main.player = pc; main.pull = pull; main.spawn_controller = bots; main.task_controller = task; main.popup = popup;
        main.gold = gold; main.ally_controller = allyCtl; main.MCR = rig; main.win_screen = win; main.lose_screen = lose;
        main.Tutor = tut; main.water = water.transform; main.Loading = loading;

        // The editor commands the designer ran; the saved scene has each shoal's Center at its shoal.
        task.ParseMissions();
        task.SetReward();
        soal.InstatuateSetActiveObj();
        for (int i = 1; i < task.tasks.Count; i++)
            if (task.tasks[i].action_req == TaskAction.Bring) LostBaby(soal.setActiveObj[i].transform, i, mp);
        pull.Init();
        soal.SetReach();
        soal.SetSave();
        task.SetCenterInReachMissions();
        task.SetPointTarget();
        task.SetReward();
        foreach (var c in soal.GetComponentsInChildren<Center>()) c.SendMessage("Update");
    }

    static GameObject Box(string name, float y, int layer)
    {
        var g = Obj(name, null, new Vector3(0, y, 0), typeof(BoxCollider));
        g.layer = layer;
        g.GetComponent<BoxCollider>().size = new Vector3(4000, 1, 4000);
        return g;
    }

    static void Sphere(GameObject g, float radius, bool trigger = true)
    {
        var s = Add<SphereCollider>(g);
        s.radius = radius; s.isTrigger = trigger;
    }

    static AudioClip Clip(string name) { return new AudioClip { name = name }; }

    static GameObject Off(Component c) { c.gameObject.SetActive(false); return c.gameObject; }

    static AnimatorState St(string name, float length, string trigger, string[] bools, StateMachineBehaviour behaviour, params string[] events)
    {
        var s = new AnimatorState(name, length, trigger) { events = events };
        foreach (var b in bools ?? new string[0]) s.bools[b] = true;
        if (behaviour != null) s.behaviours.Add(behaviour);
        return s;
    }

    static void Proto(GameObject pool, Component proto)
    {
        proto.transform.SetParent(Obj(proto.name, pool.transform).transform, false);
        proto.gameObject.SetActive(false);
    }

    // A creature: body, animator, head, health bar and interaction sphere; harmless ones are cowards.
    static NPCBehaviour Creature(string key, Transform parent, Vector3 pos, AnimatorController ctl, Type type, float size, int hp, int damage, int reward)
    {
        var g = Obj(key, parent, pos, typeof(Rigidbody), typeof(CapsuleCollider), typeof(Animator), typeof(AnimationEventRef), type);
        g.tag = "Animal";
        g.GetComponent<Rigidbody>().useGravity = false;
        var cap = g.GetComponent<CapsuleCollider>();
        cap.height = size; cap.radius = size / 4;
        var n = (NPCBehaviour)g.GetComponent(type);
        n.anim = g.GetComponent<Animator>();
        n.anim.controller = ctl;
        n.anim_ref = g.GetComponent<AnimationEventRef>();
        n.head = Obj("Head", g.transform).transform;
        n.head.localPosition = new Vector3(0, 0, size / 2);
        var bar = Obj("Health", g.transform, typeof(SpriteRenderer), typeof(HealthIndicator));
        bar.transform.localPosition = new Vector3(0, size / 2 + 1, 0);
        n.indicator = Add<HealthIndicator>(bar, h =>
        {
            h.sr_back = bar.GetComponent<SpriteRenderer>(); h.anim_time = 0.3f;
            h.sr_fill = Obj("Fill", bar.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        });
        var trig = Obj("InteractableTrigger", g.transform, typeof(SphereCollider));
        Sphere(trig, 10);
        n.InteractableTrigger = trig.GetComponent<SphereCollider>();
        n.max_hp = hp; n.damage = damage; n.reward = reward; n.coward = damage == 0;
        n.agressive = n is NPCAgressiveBehaviour;
        n.walk_speed = 4; n.dash_speed = 14; n.rotation_speed = 2; n.mobility = 0.6f;
        n.min_state_time = 2; n.max_state_time = 5; n.attack_cd = 1.5f; n.attack_range = 6 + size / 4;
        n.calm_down_distance = 60; n.dead_timer = 8; n.rotateOnDeath = 90;
        n.values = new[] { new StatValuePair { type = StatType.health, value = (int)(size * 3) }, new StatValuePair { type = StatType.hunger, value = (int)(size * 8) } };
        Set(n, "type_of_food", FoodType.FoodSingle);
        Set(n, "obj_interractable_type", InterractableType.Enemy);
        n.task_keys = new[] { key };
        n.isQuest = key == "Shark" || key == "Seal";
        n.attack_snd = "Bite"; n.hit_snd = "Hit"; n.die_snd = "Die";
        if (n is NPCAgressiveBehaviour ag) { ag.distanceAgressive = 400; ag.agrro_range_sqr = 900; }
        return n;
    }

    static Food FoodAt(string name, Transform parent, Vector3 pos, FoodType type, float radius, int health, int hunger, int water = 0)
    {
        var f = Add<Food>(Obj(name, parent, pos, typeof(SphereCollider)));
        Sphere(f.gameObject, radius);
        f.values = new[] { new StatValuePair { type = StatType.health, value = health }, new StatValuePair { type = StatType.hunger, value = hunger },
            new StatValuePair { type = StatType.water, value = water } };
        Set(f, "obj_interractable_type", InterractableType.Food);
        Set(f, "type_of_food", type);
        f.task_keys = new[] { name };
        return f;
    }

    static Ally Orca(string name, Transform parent, Vector3 pos, AnimatorController ctl)
    {
        var g = Obj(name, parent, pos, typeof(Rigidbody), typeof(CapsuleCollider), typeof(Animator), typeof(AnimationEventRef), typeof(Ally));
        g.tag = "ally";
        g.GetComponent<Rigidbody>().useGravity = false;
        var cap = g.GetComponent<CapsuleCollider>();
        cap.height = 6; cap.radius = 1.5f;
        g.GetComponent<Animator>().controller = ctl;
        return Add<Ally>(g, a =>
        {
            a.anim = g.GetComponent<Animator>(); a.anim_event = g.GetComponent<AnimationEventRef>();
            a.move_speed = 20; a.rotation_speed = 4; a.damage = 5; a.attack_range_sqr = 36; a.follow_range_sqr = 400; a.agrro_time = 5; a.attack_cd = 1.5f;
        });
    }

    // The lost baby of a Bring mission near the start, and its mother at the mission's point.
    static void LostBaby(Transform mission, int n, MissionaPoints mp)
    {
        var mother = Obj("Mother " + n, mission, mp[n.ToString()].position);
        mother.tag = "Mother";
        Sphere(mother, 15);
        var baby = Obj("LostBaby", mission, Home + new Vector3(9, -1, 12), typeof(Rigidbody), typeof(CapsuleCollider), typeof(Animator), typeof(FollwingAnimals));
        baby.GetComponent<Rigidbody>().useGravity = false;
        baby.GetComponent<CapsuleCollider>().height = 2;
        baby.GetComponent<Animator>().controller = new AnimatorController("Idle", new AnimatorState("Idle"));
        baby.GetComponent<FollwingAnimals>().anim = baby.GetComponent<Animator>();
    }

    static Indicator Bar(string name, Transform parent)
    {
        var g = Obj(name, parent, typeof(RectTransform), typeof(Animator), typeof(Indicator));
        var i = g.GetComponent<Indicator>();
        i.anim = g.GetComponent<Animator>();
        i.fill = Img(name.Replace("Bar", "Fill"), g.transform);
        i.Value = 1;
        return i;
    }

    // A HUD button that calls the player and starts its cooldown.
    static CD_Button CdBtn(string name, Transform parent, Action onClick)
    {
        CD_Button cd = null;
        var b = Btn(name, parent, () => { onClick(); cd.StartCD(); }, name);
        cd = Add<CD_Button>(b.gameObject, c => { c.button = b; c.fill = Img(name + "Cooldown", b.transform); c.fill.enabled = false; });
        return cd;
    }

    // A window button that also plays the button sound.
    static Button UiBtn(string name, Transform parent, Action onClick)
    {
        var b = Btn(name, parent, onClick);
        b.onClick.AddListener(() => Sounder.Instance.PlayButtonSound());
        return b;
    }

    static UpgradeItem Item(string stat, UpgradeBox box, int type)
    {
        var it = Add<UpgradeItem>(Obj(stat + "Item", box.transform, typeof(RectTransform)));
        it.slider = Slide(stat + "Slider", it.transform);
        it.price_label = Label(stat + "Price", it.transform);
        it.button = Btn("Buy" + stat, it.transform, () => box.IncreaseStat(type)).gameObject;
        return it;
    }
}
