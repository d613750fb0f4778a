/*
 * Runs a creature through a small state machine and its death. Init resets health and starts
 * cr_CheckRange. SetState switches between Idle, Walk, Agressive and Panic and copies the choice
 * into Animator bools, and FixedUpdate moves the body each physics step with SimpleMove or
 * BattleMove. cr_StateTimer swaps Idle and Walk at random intervals, while cr_CheckRange checks
 * the distance to the player every 0.6 seconds to attack or calm down. TakeDamage lowers hp, shows
 * a pop-up and either provokes the creature or starts cr_Die, which makes the corpse eatable,
 * raises OnDeath, floats and tilts it, then raises OnDestroy. Init must run first, since it sets
 * player, hp and water_level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NPCBehaviour : Food
{


    [Header("General")]
    public bool coward;
    /// <summary>
    /// While true, cr_Die keeps looping after its float phase, so the body is never made kinematic
    /// and OnDestroy is never raised.
    /// </summary>
    public bool DotReturnPullWhileNotEated;
    public bool agressive;
    public int reward;

    [Header("Idle")]
    [Range(0, 1)]
    public float mobility;
    public float rotation_speed;
    public float walk_speed;
    /// <summary>
    /// Bounds in seconds for the Random.Range wait in cr_StateTimer.
    /// </summary>
    public float min_state_time;
    public float max_state_time;

    [Header("Battle")]
    public float dash_speed;
    public float attack_cd;
    public float attack_range;
    /// <summary>
    /// While Agrro is set, cr_CheckRange drops back to Idle once DistanceToPlayer exceeds this.
    /// </summary>
    public float calm_down_distance;
    /// <summary>
    /// Length in seconds of the float-and-tilt phase in cr_Die.
    /// </summary>
    public float dead_timer;
    /// <summary>
    /// Final roll around z in degrees that cr_Die tilts the corpse to.
    /// </summary>
    public float rotateOnDeath;
    public int damage;
    public int max_hp;
    /// <summary>
    /// FixedUpdate compares this with a squared distance, so it is in squared units: 100 provokes
    /// the creature within 10 units.
    /// </summary>
    public float distanceAgressive;

    [Header("Links")]
    public Animator anim;
    public AnimationEventRef anim_ref;
    public HealthIndicator indicator;
    public Transform head;
    public SphereCollider InteractableTrigger;

    [Header("Sounds")]
    public string attack_snd;
    public string hit_snd;
    public string die_snd;

    /// <summary>
    /// True from an attack until attack_cd has passed, so cr_CheckRange strikes at most once per
    /// cooldown.
    /// </summary>
    private bool isAttaked;
    private PlayerController player;
    Transform _trans;

    [HideInInspector]
    public bool eatable_corpse = true;

    /// <summary>
    /// Float so hp / max_hp gives a fraction for the indicator; Dead is derived from it.
    /// </summary>
    float hp;

    Transform target;

    public enum States { Idle, Walk, Agressive, Panic }
    public States state;

    float speed;

    Vector3 direction = Vector3.zero;

    Quaternion target_rotation;
    Rigidbody _rb;
    /// <summary>
    /// Copied from the player in Init; living creatures are kept 0.5 below it.
    /// </summary>
    float water_level;
    float sqrMagnitudeToPlayer;

    public Transform trans
    {
        get
        {
            if (_trans == null)
            {
                _trans = GetComponent<Transform>();
            }
            return _trans;
        }
    }


    public Rigidbody rb
    {
        get
        {
            if (_rb == null)
            {
                _rb = gameObject.GetComponent<Rigidbody>();
            }
            return _rb;
        }
    }


    /// <summary>
    /// Resets the creature for a fresh life. StopAllCoroutines runs before cr_CheckRange starts, so
    /// a repeated call does not leave two range loops or a leftover cr_Die running.
    /// </summary>
    public virtual void Init()
    {
        trans.rotation = Quaternion.identity;
        hp = max_hp;
        player = PlayerController.Instance;
        water_level = PlayerController.Instance.water_level;
        if (anim_ref != null)
        {
            anim_ref.Init(Attack);
        }
        if (indicator != null)
        {
            indicator.Init();
            indicator.value = 1.0f;
            indicator.Show();
        }

        StopAllCoroutines();
        StartCoroutine("cr_CheckRange");
        SetState(States.Idle);
        Idle = true;
        // Keeps interractale_type at Enemy until cr_Die makes the corpse eatable.
        enable_to_eat = false;
        isAttaked = false;
    }




    /// <summary>
    /// Takes a random unit vector, flattens it and keeps only the yaw, so walking stays level.
    /// </summary>
    void SetRandomDirection()
    {
        direction = Random.onUnitSphere;
        direction.y = 0;
        target_rotation = Quaternion.LookRotation(direction);
        target_rotation = Quaternion.Euler(0, target_rotation.eulerAngles.y, 0);

    }

    /// <summary>
    /// Turns toward target_rotation by a slerp factor of fixedDeltaTime * rotation_speed, then
    /// moves along local z; with walk_speed 2 and a 0.02 step it moves 0.04 per call, and in Idle
    /// speed is 0, so it only turns.
    /// </summary>
    void SimpleMove()
    {
        transform.rotation = Quaternion.Slerp(transform.rotation, target_rotation, Time.fixedDeltaTime * rotation_speed);
        float step = speed * Time.fixedDeltaTime;
        trans.Translate(0, 0, step);
    }

    void BattleMove()
    {

        // Inside attack range the step is zero, so the creature holds position while cr_CheckRange
        // strikes.
        float step = AttackRange ? 0 : dash_speed * Time.fixedDeltaTime;

        // Re-aims at target only while the player's nose tip is farther from head than head is
        // from the creature's pivot, so it stops turning when the player is that close.
        if (Vector3.Distance(head.position, PlayerController.Instance.playerNoseTip.position) > Vector3.Distance(head.position, trans.position))
        {
            trans.LookAt(target);
        }

        // Drops pitch and roll that LookAt may add, keeping the body level.
        trans.rotation = Quaternion.Euler(0, trans.eulerAngles.y, 0);
        trans.Translate(0, 0, step);

    }


    void FixedUpdate()
    {


        if (Dead)
        {
            // Dead bodies are capped at height 100.
            if (trans.position.y > 100)
            {
                Vector3 pos = trans.position;
                pos.y = 100;
                trans.position = pos;
            }

            return;
        }

        // A living creature above water_level is pushed to 0.5 below it.
        if (trans.position.y > water_level)
        {
            trans.position = new Vector3(trans.position.x, water_level - 0.5f, trans.position.z);
        }

        anim.SetFloat("Rnd", Random.value);

        // Gravity is on only above the water transform's height, which is read from MainConroller
        // rather than from water_level.
        rb.useGravity = AboveWater;

        if (state == States.Agressive)
        {
            BattleMove();
        }

        else
        {
            SimpleMove();
        }

        // Aggressive creatures provoke themselves by proximity every physics step; ToBattleState
        // ignores repeats.
        if(agressive)
        {
            if((transform.position - player.position).sqrMagnitude < distanceAgressive)
            {
                ToBattleState();
            }
        }


    }




    public event System.Action<NPCBehaviour> OnDestroy;
    public event System.Action<NPCBehaviour> OnDeath;

    bool AboveWater
    {
        get
        {
            return trans.position.y > MainConroller.Instance.water.position.y;
        }
    }

    /// <summary>
    /// Hitting anything not tagged Player turns the heading around by 180 degrees; in Agressive
    /// state BattleMove ignores target_rotation.
    /// </summary>
    void OnCollisionEnter(Collision col)
    {
        if (col.collider != null && col.collider.tag != "Player")
        {
            target_rotation.eulerAngles =
            (new Vector3(target_rotation.eulerAngles.x,
            target_rotation.eulerAngles.y - 180, target_rotation.eulerAngles.z));
        }

    }


    /// <summary>
    /// Picks the next calm state after a random wait; SetState restarts this timer for Idle and
    /// Walk, so the two alternate until battle stops it.
    /// </summary>
    IEnumerator cr_StateTimer()
    {
        yield return new WaitForSeconds(Random.Range(min_state_time, max_state_time));
        SetState((Random.value < mobility) ? States.Walk : States.Idle);
    }

    /// <summary>
    /// Ignored once dead. The timer is started by name so StopCoroutine by name can end it when
    /// battle begins.
    /// </summary>
    void SetState(States val)
    {

        if (Dead)
        {
            return;
        }

        state = val;
        switch (val)
        {
            case States.Idle:
                Idle = true;
                Agrro = false;
                speed = 0;
                StartCoroutine("cr_StateTimer");
                break;
            case States.Walk:
                Walk = true;
                Agrro = false;
                speed = walk_speed;
                SetRandomDirection();
                StartCoroutine("cr_StateTimer");
                break;
            case States.Agressive:
                Agrro = true;
                speed = dash_speed;
                // The only place target is set, so BattleMove needs Agressive to have been entered
                // first.
                target = PlayerController.Instance.playerNoseTip;
                StopCoroutine("cr_StateTimer");
                break;
            case States.Panic:
                Agrro = true;
                speed = dash_speed;
                SetRandomDirection();
                StopCoroutine("cr_StateTimer");
                break;

            default:
                break;
        }

    }

    /// <summary>
    /// Does nothing when already in battle, so repeated hits keep the current course; a coward
    /// flees in Panic instead of attacking.
    /// </summary>
    public void ToBattleState()
    {
        if (state == States.Panic || state == States.Agressive)
        {
            return;
        }

        SetState(coward ? States.Panic : States.Agressive);
    }

    public void ToSimpleState()
    {
        if ((state == States.Idle || state == States.Walk))
        {
            return;
        }

        SetState(States.Idle);
    }


    /// <summary>
    /// Clamp(hp - damage, 0, hp) never raises hp: with hp 10, damage 4 gives 6, damage 15 gives 0,
    /// and damage -3 stays at 10.
    /// </summary>
    public void TakeDamage(float damage)
    {
        if (Dead)
        {
            return;
        }

        hp = Mathf.Clamp(hp - damage, 0, hp);
        if (hp <= 0)
        {
            isQuest = false;
        }

        InGamePopup popup = MonoPull.Instance.Pop("Popup").GetComponent<InGamePopup>();
        popup.Show(head.position, Color.red, "-" + (damage).ToString(), 0.0f);
        // Moves the pop-up relative to head's axes, 4 up and 5 back.
        popup.transform.Translate(0, 4, -5.0f, head);

        if (Dead)
        {

            // Stops the range loop and state timers so nothing changes state during cr_Die.
            StopAllCoroutines();
            StartCoroutine("cr_Die");
        }
        else
        {
            if (hit_snd != string.Empty)
            {
                Sounder.Instance.Play(hit_snd);
            }

            // With hp 6 and max_hp 10 the bar shows 0.6.
            if (indicator != null) indicator.value = hp / max_hp;
            ToBattleState();
        }
    }

    /// <summary>
    /// Also stops the animator on every read once hp is zero, unless it is playing its death.
    /// </summary>
    public bool Dead
    {
        get
        {
            if (hp <= 0 && !anim.GetCurrentAnimatorStateInfo(0).IsName("Death"))
            {
                anim.Stop();
            }
            return hp <= 0;
        }
    }

    /// <summary>
    /// Called from cr_CheckRange and handed to anim_ref in Init.
    /// </summary>
    public void Attack()
    {
        Debug.Log("Attak " + name + "" + gameObject.GetInstanceID());
        player.TakeDamege(damage, this);
        if (attack_snd != string.Empty)
        {
            Sounder.Instance.Play(attack_snd);
        }
    }

    IEnumerator cr_Die()
    {

        if (indicator != null) indicator.value = 0;
        anim.Play("Death");
        if (indicator != null) indicator.Hide();
        if (eatable_corpse)
        {
            enable_to_eat = true;
        }
        if (OnDeath != null) OnDeath(this);
        // During a Save task the coroutine ends after OnDeath, so the corpse neither floats nor
        // raises OnDestroy.
        if (MainConroller.Instance.task_controller.current_task.action_req == TaskAction.Save) yield break;

        // The loop below overwrites this roll, ramping it from near zero to rotateOnDeath over
        // rotation_time; with 90 degrees it reaches 45 after 1.5 seconds.
        trans.eulerAngles = new Vector3(trans.eulerAngles.x, trans.eulerAngles.y, rotateOnDeath);

        float rotation_time = 3f;
        float cur_rotation_time = 0;
        float death_time = 0;
        while (death_time < dead_timer)
        {
            yield return null;

            death_time += Time.deltaTime;
            // Rises 1 unit per second while deeper than one unit below water_level.
            if (trans.position.y < water_level - 1)
            {
                trans.Translate(0, 1f * Time.deltaTime, 0, Space.World);
            }

            if (cur_rotation_time < rotation_time)
            {
                cur_rotation_time += Time.deltaTime;
                trans.eulerAngles = new Vector3(trans.eulerAngles.x, trans.eulerAngles.y, cur_rotation_time / rotation_time * rotateOnDeath);
            }
        }

        while (DotReturnPullWhileNotEated == true)
        {
            yield return null;
        }

        rb.isKinematic = true;

        if (OnDestroy != null) OnDestroy(this);

    }

    public float DistanceToPlayer
    {
        get
        {
            return Vector3.Distance(head.position, PlayerController.Instance.position);

        }
    }

    public bool isQuest;

    /// <summary>
    /// Checks only while Agrro is set, meaning Agressive or Panic, every 0.6 seconds rather than
    /// every frame.
    /// </summary>
    IEnumerator cr_CheckRange()
    {
        var wfs = new WaitForSeconds(0.6f);
        
        while (true)
        {


            if (Agrro)
            {
                var distance = DistanceToPlayer;

                if (state == States.Agressive)
                {
                    Debug.Log(distance + name);
                    // The AttackRange bool also makes BattleMove stop moving.
                    AttackRange = distance < attack_range;
                    if(AttackRange && !isAttaked)
                    {
                        isAttaked = true;
                        Attack();
                        StartCoroutine(cr_AttackCD());
                        
                    
                    }
                }

                // Panic also ends here, once the creature has fled past calm_down_distance.
                if (distance > calm_down_distance)
                {
                    SetState(States.Idle);

                }

               
            }

            yield return wfs;
        }
    }

    /// <summary>
    /// Releases isAttaked after attack_cd and fires the AttackEnable trigger.
    /// </summary>
    IEnumerator cr_AttackCD()
    {
        yield return new WaitForSeconds(attack_cd);
        isAttaked = false;
        ActivateAttackTrigger();
    }

    /// <summary>
    /// Walk and Idle share the one Idle bool, so setting Walk to true sets Idle to false.
    /// </summary>
    public bool Walk
    {
        get
        {
            return !anim.GetBool("Idle");
        }
        set
        {
            anim.SetBool("Idle", !value);
        }
    }

    public bool Idle
    {
        get
        {
            return anim.GetBool("Idle");
        }
        set
        {
            anim.SetBool("Idle", value);
        }
    }

    public bool Agrro
    {
        get
        {
            return anim.GetBool("Agrro");
        }
        set
        {
            anim.SetBool("Agrro", value);
        }
    }

    private bool AttackRange
    {
        get { return anim.GetBool("AttackRange"); }
        set { anim.SetBool("AttackRange", value); }
    }

    void ActivateAttackTrigger()
    {
        anim.SetTrigger("AttackEnable");
    }

    /// <summary>
    /// Reports Enemy while alive and Food only after cr_Die has made an eatable corpse.
    /// </summary>
    public override InterractableType interractale_type
    {
        get
        {
            return enable_to_eat ? InterractableType.Food : InterractableType.Enemy;
        }
    }

}
