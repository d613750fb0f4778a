/*
 * Drives a creature that, once added to the herd, follows the player and fights whatever the
 * player attacks. AddToHerd wires the player's attack event, the animation-event slot and a
 * once-per-second range check. Update then runs the aggro and attack-cooldown timers, and
 * FixedUpdate turns toward the shared target and moves. The range coroutine writes out_of_range,
 * and FixedUpdate reads it to decide whether to step forward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Ally : MonoBehaviour, IInterractable
{
    public bool ally;
    public bool child_flag;
    public float move_speed;
    public int damage;
    public float attack_range_sqr, follow_range_sqr;
    public float agrro_time;
    public float attack_cd;
    public Animator anim;
    public AnimationEventRef anim_event;
    public GameObject prefab;
    public StatisticBox statBox;

    private float current_attack_cd;
    private float current_agrro_time;
    private NPCBehaviour enemy;
    private PlayerController player;
    private Transform target;
    private bool out_of_range;
    private Quaternion target_rotation;

    public float rotation_speed = 1f;

    public event System.Action<Ally> OnTame;

    public bool AttackingEnemy { get { return enemy != null; } }

    public void AddToHerd()
    {
        ally = true;
        statBox.AddToHerd();
        player = PlayerController.Instance;
        // Each player attack keeps an enemy that is already chosen but resets the aggro timer to
        // agrro_time, so the ally stays on one enemy while the player keeps attacking.
        player.OnAttackEnemy += (NPCBehaviour obj) =>
        {
            if (enemy == null)
            {
                enemy = obj;
            }
            target = enemy.transform;
            anim.SetBool("Agrro", true);
            current_agrro_time = agrro_time;
        };
        OnTame?.Invoke(this);
        // Only slot one is registered, so only the animation's first event reaches AE_Attack.
        anim_event.Init(new System.Action[] { AE_Attack });
        StartCoroutine("cr_CheckRange");
    }

    public void MakeBaby()
    {
        child_flag = true;
    }
    void Update()
    {
        if (!ally) return;
        CheckAgrroTimer();
        CheckAttackTimer();
    }

    private void CheckAgrroTimer()
    {
        if (current_agrro_time > 0)
        {
            current_agrro_time -= Time.deltaTime;
        }
        else
        {
            // Once the timer has run out, this branch runs every frame and keeps pointing the ally
            // back at the player.
            enemy = null;
            target = player.transform;
            anim.SetBool("Agrro", false);
        }
    }

    private void CheckAttackTimer()
    {
        if (current_attack_cd > 0)
        {
            current_attack_cd -= Time.deltaTime;
        }
        else
        {
            // While the cooldown is spent, the trigger is set each frame; AE_Attack restarts the
            // cooldown when a hit lands.
            anim.SetTrigger("AttackEnable");
        }
    }

    private void AE_Attack()
    {
        if (!AttackingEnemy) return;
        enemy.TakeDamage(damage);
        current_attack_cd = attack_cd;
    }

    #region Movement
    IEnumerator cr_CheckRange()
    {
        var wfs = new WaitForSeconds(1f);
        while (true)
        {
            yield return wfs;
            if (!ally) continue;
            if (target == null) continue;
            // Squared distances avoid a square root. With follow_range_sqr 100, an ally 12 units
            // away gives 144 > 100, so it counts as out of range and walks.
            out_of_range = (Vector3.SqrMagnitude(target.position - transform.position) > (AttackingEnemy ? attack_range_sqr : follow_range_sqr));
            anim.SetBool("InterractRange", !out_of_range);
        }
    }

    private void FixedUpdate()
    {
        if (target == null) return;
        target_rotation = Quaternion.LookRotation(target.position - transform.position);
        transform.rotation = Quaternion.Slerp(transform.rotation, target_rotation, Time.fixedDeltaTime * rotation_speed);
        if (out_of_range) transform.Translate(0, 0, move_speed * Time.fixedDeltaTime);
    }
    #endregion

    public MonoBehaviour GetMB()
    {
        return this;
    }

    public InterractableType interractale_type { get{
            return InterractableType.Ally;
        } }

}
