/*
 * Once per second while enabled, switches the attached NPC into battle state when the player is
 * within range, and back to simple state otherwise.
 */
using System.Collections;
using UnityEngine;

// Если нашли игрока
[RequireComponent(typeof(NPCBehaviour))]
public class NPCAutoBattleRange : MonoBehaviour {
    /// <summary>
    /// Compared with a squared distance, so 25 means 5 units. The default 0 never triggers battle.
    /// </summary>
    public float agrro_range_sqr = 0;
    private NPCBehaviour linked_npc;
    private PlayerController player;
    private void Start()
    {
        player = PlayerController.Instance;
    }
    private void OnEnable()
    {
        // Started by name so OnDisable can stop it by name.
        StartCoroutine("cr_Check");
    }
    private void OnDisable()
    {
        StopCoroutine("cr_Check");
    }


    /// <summary>
        /// Проверка
        /// </summary>
    private IEnumerator cr_Check()
    {
        var wfs = new WaitForSeconds(1);
        linked_npc = GetComponent<NPCBehaviour>();
       
        while (true)
        {
            // The first check comes one second after enabling, which gives Start time to set
            // player.
            yield return wfs;
            if ((player.position - transform.position).sqrMagnitude < agrro_range_sqr)
            {
                linked_npc.ToBattleState();
            }
            else
            {
                linked_npc.ToSimpleState();
            }
        }
    }

}
