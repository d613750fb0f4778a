/*
 * Drives the player creature. Init derives speed and damage from saved levels, builds the stats
 * and the indicator map, and starts three stat coroutines and the button cooldowns. Update reads
 * the joystick and turns the player; FixedUpdate moves the player within the water column and
 * picks swim animations, with current energy scaling speed. Objects reported by the searcher are
 * kept in linked_ojects: Attack, Eat and AddAlly pick their targets from it, and it decides
 * whether the eat and ally buttons show. PlayerStats holds current and max values clamped to
 * 0..max and raises OnValueChanged, which refreshes the indicator bars. Init must run before the
 * frame callbacks, which use the trans and stats fields it sets.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityStandardAssets.CrossPlatformInput;

public class PlayerController : MonoBehaviour
{
    [Header("Stats")]
    public float normal_energy_consume_time = 1.0f;
    public float energy_refill_time = 0.1f;
    public float hunger_consume_time = 2.0f;
    public float water_consume_time = 5.0f;
    public int out_of_food_damage = 5;
    public float damage = 5.0f;
    public float ally_info_popup_delay = 15.0f;
    public int dash_energy_price = 20;
    public float speed_multipler = 1.0f;

    [Header("Motion")]
    public float base_speed;
    public float back_speed;
    public float rotation_speed;
    public float jump_speed;
    public float jump_time;
    public float maxVelocityChange;
    public float water_level;

    [Header("Aux Objects")]
    public Transform jump_target;
    public TransformCurves jump_curves;
    public InterractableSercher inter_serch;
    public Camera camera;
    public Animator anim;
    public DamagePopup damage_popup;
    public StatisticBox statBox;
    public Transform playerNoseTip;
    /// <summary>
    /// Cleared for ally_info_popup_delay seconds after a level-requirement popup, so the popup does
    /// not repeat on every contact.
    /// </summary>
    bool ally_info_popup_enable = true;

    /// <summary>
    /// Raised with the enemy when the player hits it, and also with the sender when an NPC damages
    /// the player.
    /// </summary>
    public event Action<NPCBehaviour> OnAttackEnemy;

    [Header("UI")]
    public Image btn_eat_image;
    public Image btn_ally_image;
    /// <summary>
    /// Joystick axes sampled each Update: x steers and picks the side-swim animations, y drives
    /// forward and backward motion.
    /// </summary>
    private Vector2 joystic_value;
    public Indicator hp_indicator;
    public Indicator enrg_indicator;
    public Indicator hunger_indicator;
    public Indicator water_indicator;
    public CD_Button jump_button;
    public CD_Button attack_button;
    public CD_Button dash_button;
    public Sprite drink_spr;
    public Sprite eat_spr;
    public Sprite ally_spr;
    public Sprite baby_spr;
    public HeigthSlider heigth_slider;
    public Text AvalvlText;

    [Header("Abilites")]
    public float jump_cd;
    public float attack_cd;
    public float dash_cd;
    public int attack_energy_price;
    public int jump_energy_price;

    [Header("Sounds")]
    public AudioSource step_snd;
    public AudioClip attack_snd;
    public AudioClip eat_snd;
    public AudioClip drink_snd;

    /// <summary>
    /// Signed forward speed from the last Motion step. Zero means idle, which mutes the step sound
    /// and switches energy from draining to refilling.
    /// </summary>
    float motion_speed;
    Transform trans;
    /// <summary>
    /// True while cr_Jump runs, and Motion skips all movement then. It stays true if the jump ends
    /// above water.
    /// </summary>
    bool jumping;

    static PlayerController instance;
    public static PlayerController Instance { get { return instance; } }

    Rigidbody rb;
    /// <summary>
    /// Interactables currently in range, without duplicates and in entry order. Target selection
    /// depends on that order.
    /// </summary>
    List<IInterractable> linked_ojects;
    Dictionary<StatType, Indicator> indicators;
    PlayerStats stats;

    public void Init()
    {
        instance = this;

        // Worked numbers: at PlayerLevel 10 damage is 10. At energy level 4, base_speed is 25 + 3
        // = 28 and back_speed is 5 + 10 = 15.
        damage = 5.0f + StaticData.PlayerLevel * 0.5f;
        base_speed = 25.0f + 25 * StaticData.StatLevels[StatType.energy] * 0.03f;
        back_speed = 5.0f + 5 * StaticData.StatLevels[StatType.energy] * 0.5f;
        trans = transform;
        rb = GetComponent<Rigidbody>();
        linked_ojects = new List<IInterractable>();
        indicators = new Dictionary<StatType, Indicator>();
        indicators.Add(StatType.health, hp_indicator);
        indicators.Add(StatType.energy, enrg_indicator);
        indicators.Add(StatType.hunger, hunger_indicator);
        indicators.Add(StatType.water, water_indicator);

        // Each stat starts full at its level-derived maximum.
        stats = new PlayerStats(
            StaticData.GetStatValue(StatType.health),
            StaticData.GetStatValue(StatType.energy),
            StaticData.GetStatValue(StatType.hunger),
            StaticData.GetStatValue(StatType.water));

        // Subscribed before the coroutines start, so every later change updates the bars.
        stats.OnValueChanged += UpdateIndicator;

        inter_serch.Init(Interractable_Enter, Interractable_Exit);

        StartCoroutine("cr_EnergyConsume");
        StartCoroutine("cr_HungerConsume");
        StartCoroutine("cr_WaterConsume");

        jump_button.Init(jump_cd);
        attack_button.Init(attack_cd);
        dash_button.Init(dash_cd);

        // If an NPC with an eatable corpse dies while it is already linked, the eat button can
        // appear without the player re-entering range.
        MainConroller.Instance.spawn_controller.OnDeath += (NPCBehaviour obj) =>
        {
            if (obj.eatable_corpse)
                EatableFound(obj);
        };

        AvalvlText.text = StaticData.PlayerLevel.ToString();
    }

    void EatableFound(IInterractable sender)
    {
        // Only objects in range count, because the death event reports every NPC.
        if (!linked_ojects.Contains(sender))
            return;

        if (!(sender is Food))
            return;

        if (!(sender as Food).enable_to_eat)
            return;

        var type = (sender as Food).TypeOfFood;

        // Food types show the eat icon; any other type shows the drink icon.
        if (type == FoodType.FoodEndless || type == FoodType.FoodSingle)
            btn_eat_image.sprite = eat_spr;
        else
            btn_eat_image.sprite = drink_spr;

        btn_eat_image.gameObject.SetActive(true);
    }

    public Vector3 position { get { return trans.position; } }
    public PlayerStats Stats { get { return stats; } }

    public void Dash()
    {
        // The indexer clamps at zero. The dash button is enabled only when energy reaches
        // dash_energy_price, as set in cr_EnergyConsume.
        stats[StatType.energy] -= dash_energy_price;
        StartCoroutine("cr_DashCD");
    }
    IEnumerator cr_DashCD()
    {
        float tmp_speed_mul = speed_multipler;
        // The multiplier is the energy level held to 2..5 (level 3 gives 3, level 7 gives 5) for
        // dash_cd seconds. Animation speed scales by the same factor, and both are restored
        // afterwards.
        speed_multipler = Mathf.Clamp(StaticData.StatLevels[StatType.energy], 2, 5);
        float speedAnim = anim.speed;
        anim.speed *= speed_multipler;
        yield return new WaitForSeconds(dash_cd);
        speed_multipler = tmp_speed_mul;
        anim.speed = speedAnim;
    }

    public void Jump()
    {
        // Refused when the player is more than 2.5 units below the surface or already above it.
        if (position.y < water_level - 2.5f)
            return;

        if (AboveWater)
            return;

        Sounder.Instance.Play(drink_snd.name);

        StartCoroutine("cr_Jump");
    }
    IEnumerator cr_Jump()
    {
        // Energy is paid when the coroutine starts.
        stats[StatType.energy] -= jump_energy_price;

        jumping = true;
        float t = 0;
        // Rotation curves are applied as offsets from this starting orientation, which is restored
        // at the end, so the jump leaves the heading unchanged.
        Vector3 start_rotation = trans.eulerAngles;
        while (t < jump_curves.Time)
        {
            yield return null;
            t += Time.deltaTime;
            // The curve is sampled at normalised time 0..1 and used as a local velocity, so the
            // displacement is its integral over jump_curves.Time.
            trans.Translate(jump_curves.GetPosition(t / jump_curves.Time) * Time.deltaTime);
            trans.eulerAngles = start_rotation + jump_curves.GetRotation(t / jump_curves.Time);
        }
        trans.eulerAngles = start_rotation;

        // Landing above the surface kills the player after 2 seconds. jumping stays true, so the
        // player cannot move in between.
        if (AboveWater)
        {
            Invoke("Death", 2);
        }
        else
            jumping = false;
    }

    public void Attack()
    {
		// Picks the most recently entered enemy. The trigger and sound play even when no enemy is
		// in range.
		var enemy = (NPCBehaviour)linked_ojects.FindLast(x => x.interractale_type == InterractableType.Enemy);
        anim.SetTrigger("Attack");
		Sounder.Instance.Play(attack_snd.name);

        if (enemy == null)
            return;

        float dmg = damage;

        // From level 21 each hit has a 20% chance to deal double damage, e.g. 15.5 becomes 31.
        if (StaticData.PlayerLevel >= 21 && UnityEngine.Random.value < .2f)
            dmg *= 2;

		enemy.TakeDamage(dmg);

		if (OnAttackEnemy != null)
			OnAttackEnemy(enemy);
    }

    public void Eat()
    {
        // The earliest-entered food in range is the one eaten.
        IInterractable[] nearest = linked_ojects.Where(x => x.interractale_type == InterractableType.Food).ToArray();

        if (nearest == null)
            return;

        if (nearest.Length == 0)
            return;

        Food food = (Food)nearest[0];

        // Each entry adds its amount to its stat, and AddValue clamps the result to 0..max.
        foreach (var item in food.values)
        {
            stats.AddValue(item.type, item.value);
        }

        switch (food.TypeOfFood)
        {
            case FoodType.WaterSingle:
                Sounder.Instance.Play(drink_snd.name);
                break;
            case FoodType.WaterEndless:
                Sounder.Instance.Play(drink_snd.name);
                break;
            // Only single-use food is consumed and dropped from range; water and endless food stay
            // available.
            case FoodType.FoodSingle:
                food.Eated();
                linked_ojects.Remove(food);
                Sounder.Instance.Play(eat_snd.name);
                break;
            case FoodType.FoodEndless:
                Sounder.Instance.Play(eat_snd.name);
                break;
            default:
                break;
        }

        anim.SetTrigger("Eat");
        // The button stays visible if other food is still in range.
        btn_eat_image.gameObject.SetActive(linked_ojects.Any(x => x.interractale_type == InterractableType.Food));
    }

    void AllyFound(Ally ally)
    {
        // An ally that has already bred is ignored.
        if (ally.ally && ally.child_flag)
            return;
        if (!ally.ally)
        {
            if (StaticData.ally_info.AllyAllowed)
            {
                btn_ally_image.sprite = ally_spr;
                btn_ally_image.gameObject.SetActive(true);
            }
            else if (ally_info_popup_enable)
            {
                // After this popup shows, ally_info_popup_enable stays false for
                // ally_info_popup_delay seconds.
                MainConroller.Instance.popup.Show("You must be at lest level " + StaticData.ally_info.NextAllyLevel + " to get a new ally");
                StartCoroutine("cr_AllyPopupInfoTimer");
            }
        }
        else
        {
            if (StaticData.ally_info.ChildAllowed)
            {
                btn_ally_image.sprite = baby_spr;
                btn_ally_image.gameObject.SetActive(true);
            }
            else if (ally_info_popup_enable)
            {
                MainConroller.Instance.popup.Show("You must be at lest level " + StaticData.ally_info.NextChildLevel + " to breed");
                StartCoroutine("cr_AllyPopupInfoTimer");
            }
        }
    }

    public void AddAlly()
    {
        // Chooses the first linked Ally that has not yet bred. First throws
        // InvalidOperationException if none matches.
        Ally ally = linked_ojects.OfType<Ally>().First(x => !(x.ally && x.child_flag));

        // Allies not yet in the herd join it; allies already in the herd breed.
        if (!ally.ally)
        {
            ally.AddToHerd();
            StaticData.ally_info.AllyCount++;
            statBox.AddToHerd();
        }
        else
        {
            MakeBaby(ally);
            StaticData.ally_info.ChildCount++;
            statBox.AddToBreed();
        }

        btn_ally_image.gameObject.SetActive(false);
    }

    public Ally MakeBaby(Ally ally)
    {
        // Marks the parent so that AllyFound and AddAlly skip it from now on.
        ally.child_flag = true;

        GameObject obj = Instantiate(ally.prefab);

        // The child spawns 5 units along world x from the player, under the parent's parent, at
        // half the prefab's scale. It joins the herd already marked as bred.
        obj.transform.position = position + Vector3.right * 5;
        obj.transform.SetParent(ally.transform.parent);
        obj.transform.localScale = obj.transform.localScale * 0.5f;
        obj.name = "Child";

        Ally child_ally = obj.GetComponent<Ally>();
        child_ally.AddToHerd();
        child_ally.child_flag = true;
        statBox.AddToBreed();

        return child_ally;
    }

    void FixedUpdate()
    {
        Motion();
        SetMotionAnimation();
    }

    void SetMotionAnimation()
    {
        // Movement triggers are not set while Attack or Eat plays on layer 0, so those actions are
        // not cut off by a swim trigger.
        if (!anim.GetCurrentAnimatorStateInfo(0).IsName("Attack") && !anim.GetCurrentAnimatorStateInfo(0).IsName("Eat"))
        {
            // A height slider beyond ±0.4 takes priority over steering. Steering needs |x| above
            // 0.4; otherwise the plain Move trigger is set.
            if (heigth_slider.value > 0.4f)
                anim.SetTrigger("SwimUp");
            else if (heigth_slider.value < -0.4f)
                anim.SetTrigger("SwimDown");
            else if (Mathf.Abs(joystic_value.x) > 0.4f)
            {
                if (joystic_value.x > 0)
                    anim.SetTrigger("SwimRight");
                else if (joystic_value.x < 0)
                    anim.SetTrigger("SwimLeft");
            }
            else
                anim.SetTrigger("Move");
        }
    }

    void Motion()
    {
        if (jumping)
            return;

        float vertical = joystic_value.y;
        float verticalPos = 0;

        // The energy fraction scales speed but never below 30%: 15 of 100 energy gives 0.3, and 80
        // of 100 gives 0.8.
        float energy_percent = Mathf.Clamp((float)stats[StatType.energy] / stats.GetMaxValue(StatType.energy), 0.3f, 1.0f);

        motion_speed = 0;

        // Example: full forward stick, base_speed 28, multiplier 1 and energy fraction 0.8 give
        // 22.4 units per second.
        if (vertical > 0)                       //forward
        {
            if (!AboveWater)                    // do forward when player dont swim above water
                motion_speed = vertical * base_speed * speed_multipler * energy_percent;
        }

        // Backward speed ignores speed_multipler, so a dash only boosts forward motion.
        if (vertical < 0)                       // backward
            motion_speed = vertical * back_speed * energy_percent;

        // The vertical rate is base_speed times the slider. Rising is cancelled at or above
        // water_level.
        verticalPos = base_speed * heigth_slider.value * energy_percent;            // height 

        if (verticalPos > 0)
        {
            if (position.y >= water_level)      
                verticalPos = 0;
        }

        step_snd.mute = motion_speed == 0;

        // Y is clamped to -100..water_level, so normal motion never leaves the water; only a jump
        // does.
        trans.position = new Vector3(position.x, Mathf.Clamp(position.y + verticalPos * Time.fixedDeltaTime, -100f, water_level), position.z);
        // Translate works in local space, so forward follows the heading set by Rotation.
        trans.Translate(0, 0, motion_speed * Time.fixedDeltaTime);      // forward motion

        // The Speed parameter is speed relative to base_speed, held to 0.3..2. MotionSpeedSMB
        // copies it into the animator's playback speed.
        anim.SetFloat("Speed", Mathf.Clamp(motion_speed / base_speed, 0.3f, 2));
    }

    void Rotation()
    {
        float side = joystic_value.x;
        // Turn rate in degrees per second grows with energy level: level 4 gives 61.
        rotation_speed = StaticData.StatLevels[StatType.energy] * 0.25f + 60;

        if (side != 0)
            trans.Rotate(0, rotation_speed * side * Time.deltaTime, 0);
    }

    /// <summary>
    /// AboveWater means strictly above the surface. OnSurface also includes the half-unit band just
    /// below it and decides water refilling.
    /// </summary>
    public bool AboveWater { get { return position.y > water_level; } }
    public bool OnSurface { get { return position.y >= water_level - 0.5f; } }

    void Update()
    {
        // Input is read every frame here, and Motion consumes it at the fixed physics rate.
        joystic_value.Set(CrossPlatformInputManager.GetAxis("Horizontal"), CrossPlatformInputManager.GetAxis("Vertical"));

        Rotation();
    }

    void Interractable_Enter(IInterractable interractable)
    {
        // This guard keeps the list free of duplicates if the searcher reports an object twice.
        if (!linked_ojects.Contains(interractable))
            linked_ojects.Add(interractable);

        if (interractable.interractale_type == InterractableType.Food)
            EatableFound(interractable);

        if (interractable.interractale_type == InterractableType.Ally)
            AllyFound((Ally)interractable);
    }
    void Interractable_Exit(IInterractable interractable)
    {
        if (linked_ojects.Contains(interractable))
            linked_ojects.Remove(interractable);

        // Each button hides only when the last object of its type leaves.
        if (interractable.interractale_type == InterractableType.Food)
            if (linked_ojects.FindAll(x => x.interractale_type == InterractableType.Food).Count == 0)
                btn_eat_image.gameObject.SetActive(false);

        if (interractable.interractale_type == InterractableType.Ally)
            if (linked_ojects.FindAll(x => x.interractale_type == InterractableType.Ally).Count == 0)
                btn_ally_image.gameObject.SetActive(false);
    }

    IEnumerator cr_AllyPopupInfoTimer()
    {
        ally_info_popup_enable = false;
        yield return new WaitForSeconds(ally_info_popup_delay);
        ally_info_popup_enable = true;
    }

    void UpdateIndicator(StatType type, int val)
    {
        // Each bar receives its fraction of the maximum: 50 of 200 gives 0.25.
        indicators[type].Value = (float)val / stats.GetMaxValue(type);
    }

    IEnumerator cr_EnergyConsume()
    {
        float t = 0;

        // Both lambdas share t, so the timer resets whenever a point is gained or lost.
        Action refill = () =>
        {
            if (t > energy_refill_time)
            {
                stats.Incriment(StatType.energy);
                t = 0;
            }
        };

        Action consume = () =>
        {
            // The drain interval shrinks with speed: with normal_energy_consume_time at 1, full
            // base speed drains one point per second and half speed one point per two seconds.
            if (t > normal_energy_consume_time / (Mathf.Abs(motion_speed) / base_speed))
            {
                stats.Decriment(StatType.energy);
                t = 0;
            }
        };

        for (; ; )
        {
            yield return null;

            t += Time.deltaTime;

            if (motion_speed == 0)
                refill();
            else
                consume();

            // The dash button works only with enough energy and while its cooldown fill is not
            // showing.
            dash_button.button.interactable = stats[StatType.energy] >= dash_energy_price && !dash_button.fill.enabled;
        }
    }

    IEnumerator cr_HungerConsume()
    {
        // The interval is read once when the coroutine starts, so later changes to
        // hunger_consume_time have no effect.
        WaitForSeconds wfs = new WaitForSeconds(hunger_consume_time);
        for (; ; )
        {
            yield return wfs;

            // An empty hunger bar costs out_of_food_damage health each interval and makes the
            // indicator panic.
            if (stats.GetCurrentValue(StatType.hunger) == 0)
            {
                TakeDamege(out_of_food_damage);
                indicators[StatType.hunger].Panic = true;
                damage_popup.Show();
            }
            else
            {
                stats.Decriment(StatType.hunger);
                indicators[StatType.hunger].Panic = false;
            }
        }
    }

    IEnumerator cr_WaterConsume()
    {
        WaitForSeconds wfs_underwater = new WaitForSeconds(water_consume_time);
        WaitForSeconds wfs_surface = new WaitForSeconds(0.1f);

        for (; ; )
        {
            // Surface position and low water are sampled before the wait, so each result applies
            // to where the player was at that moment.
            bool surface = OnSurface;
            bool low = stats.GetCurrentValue(StatType.water) < 20;

            // On the surface, water refills one point per 0.1 s; below it, water drains one point
            // per water_consume_time.
            yield return surface ? wfs_surface : wfs_underwater;

            indicators[StatType.water].Panic = low;

            if (low)
                damage_popup.Show();

            if (surface)
                stats.Incriment(StatType.water);
            else
                stats.Decriment(StatType.water);

            // At zero water the player loses 1 health on every tick.
            if (stats[StatType.water] == 0)
            {
                TakeDamege(1);
            }
        }
    }

    public void StatIncreased(StatType s_type)
    {
        // Raises the maximum to the new level value and refills the stat to it.
        stats.SetMaxValue(s_type, StaticData.GetStatValue(s_type));
        stats[s_type] = StaticData.GetStatValue(s_type);
    }

    public void TakeDamege(int dmg, NPCBehaviour sender = null)
    {
        // The indexer clamps health at zero. Death runs once health reaches zero, and the popup
        // and event still fire afterwards.
        stats[StatType.health] -= dmg;

        if (stats[StatType.health] <= 0)
        {
            Death();
        }

        damage_popup.Show();

        if (sender != null && OnAttackEnemy != null)
            OnAttackEnemy(sender);
    }

    void Death()
    {
        step_snd.mute = true;
        MainConroller.Instance.lose_screen.SetActive(true);
        MainConroller.Instance.Pause();
		GMHZ_Show.Instance.ShowNow();
    }
}

/// <summary>
/// Tracks each stat's current and maximum value. Every setter except SetMaxValue clamps to 0..max
/// and raises OnValueChanged with the stored value.
/// </summary>
public class PlayerStats
{
    Dictionary<StatType, int> current_values;
    Dictionary<StatType, int> max_values;

    public event Action<StatType, int> OnValueChanged;

    public PlayerStats(int max_hp, int max_en, int max_hunger, int max_water)
    {
        max_values = new Dictionary<StatType, int>();
        current_values = new Dictionary<StatType, int>();

        max_values.Add(StatType.health, max_hp);
        max_values.Add(StatType.energy, max_en);
        max_values.Add(StatType.hunger, max_hunger);
        max_values.Add(StatType.water, max_water);

        current_values.Add(StatType.health, max_hp);
        current_values.Add(StatType.energy, max_en);
        current_values.Add(StatType.hunger, max_hunger);
        current_values.Add(StatType.water, max_water);
    }
    /// <summary>
    /// Each value in the map serves as both the maximum and the starting value.
    /// </summary>
    public PlayerStats(Dictionary<StatType, int> values)
    {
        max_values = new Dictionary<StatType, int>();
        current_values = new Dictionary<StatType, int>();

        foreach (var item in values)
        {
            current_values.Add(item.Key, item.Value);
            max_values.Add(item.Key, item.Value);
        }
    }

    public int this[StatType type]
    {
        get { return current_values[type]; }
        set
        {
            // Example: with max 100, setting 130 stores 100 and setting -5 stores 0.
            int val = Mathf.Clamp(value, 0, max_values[type]);

            current_values[type] = val;

            if (OnValueChanged != null)
                OnValueChanged(type, val);
        }
    }
    public int GetMaxValue(StatType type)
    {
        return max_values[type];
    }
    public int GetCurrentValue(StatType type)
    {
        return current_values[type];
    }
    public void SetMaxValue(StatType type, int value)
    {
        // Does not clamp the current value or raise the event; StatIncreased sets the current
        // value right after.
        max_values[type] = value;
    }
    public void SetCurrentValue(StatType type, int value)
    {
        value = Mathf.Clamp(value, 0, max_values[type]);

        current_values[type] = value;

        if (OnValueChanged != null)
            OnValueChanged(type, value);
    }
    public void AddValue(StatType type, int value)
    {
        // The delta may be negative. The result is clamped, e.g. 90 + 25 with max 100 gives 100.
        value = Mathf.Clamp(current_values[type] + value, 0, max_values[type]);

        current_values[type] = value;

        if (OnValueChanged != null)
            OnValueChanged(type, value);
    }
    public void Incriment(StatType type)
    {
        current_values[type] = Mathf.Clamp(current_values[type] + 1, 0, max_values[type]);

        if (OnValueChanged != null)
            OnValueChanged(type, current_values[type]);
    }
    public void Decriment(StatType type)
    {
        current_values[type] = Mathf.Clamp(current_values[type] - 1, 0, max_values[type]);

        if (OnValueChanged != null)
            OnValueChanged(type, current_values[type]);
    }
}
