/*
 * Draws an NPC's ranges in the scene view, in edit mode as well as play mode, each shape one unit
 * up. A red diamond shows attack_range around the head. Green and yellow diamonds show
 * calm_down_distance and the battle aggro range around this object.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EditorNPC_ranges : MonoBehaviour
{
    /// <summary>
    /// Both references must be assigned, because Update reads them every frame, in the editor too.
    /// </summary>
    public NPCBehaviour npc_behaviour;
    public NPCAutoBattleRange battle_range;

    void Update()
    {
        DrawAttack();
        DrawCalmDown();
        DrawBattleSerch();
    }

    void DrawAttack()
    {
        // The four segments join the left, forward, right and back points at distance r, forming a
        // diamond. For r = 5, each corner is 5 units from the centre along one axis.
        Debug.DrawLine(Vector3.up + npc_behaviour.head.position + Vector3.left * npc_behaviour.attack_range,
                       Vector3.up + npc_behaviour.head.position + Vector3.forward * npc_behaviour.attack_range, Color.red);
        Debug.DrawLine(Vector3.up + npc_behaviour.head.position + Vector3.right * npc_behaviour.attack_range,
                       Vector3.up + npc_behaviour.head.position + Vector3.back * npc_behaviour.attack_range, Color.red);
        Debug.DrawLine(Vector3.up + npc_behaviour.head.position + Vector3.forward * npc_behaviour.attack_range,
                       Vector3.up + npc_behaviour.head.position + Vector3.right * npc_behaviour.attack_range, Color.red);
        Debug.DrawLine(Vector3.up + npc_behaviour.head.position + Vector3.back * npc_behaviour.attack_range,
                       Vector3.up + npc_behaviour.head.position + Vector3.left * npc_behaviour.attack_range, Color.red);
    }

    void DrawCalmDown()
    {
        // Centred on this object's position rather than the head.
        Debug.DrawLine(Vector3.up + transform.position + Vector3.left * npc_behaviour.calm_down_distance,
                       Vector3.up + transform.position + Vector3.forward * npc_behaviour.calm_down_distance, Color.green);
        Debug.DrawLine(Vector3.up + transform.position + Vector3.right * npc_behaviour.calm_down_distance,
                       Vector3.up + transform.position + Vector3.back * npc_behaviour.calm_down_distance, Color.green);
        Debug.DrawLine(Vector3.up + transform.position + Vector3.forward * npc_behaviour.calm_down_distance,
                       Vector3.up + transform.position + Vector3.right * npc_behaviour.calm_down_distance, Color.green);
        Debug.DrawLine(Vector3.up + transform.position + Vector3.back * npc_behaviour.calm_down_distance,
                       Vector3.up + transform.position + Vector3.left * npc_behaviour.calm_down_distance, Color.green);
    }

    void DrawBattleSerch()
    {
        // The battle range is stored squared, so its root is taken first: agrro_range_sqr 400
        // draws a diamond of radius 20.
        float range = Mathf.Sqrt(battle_range.agrro_range_sqr);

        Debug.DrawLine(Vector3.up + transform.position + Vector3.left * range,
                       Vector3.up + transform.position + Vector3.forward * range, Color.yellow);
        Debug.DrawLine(Vector3.up + transform.position + Vector3.right * range,
                       Vector3.up + transform.position + Vector3.back * range, Color.yellow);
        Debug.DrawLine(Vector3.up + transform.position + Vector3.forward * range,
                       Vector3.up + transform.position + Vector3.right * range, Color.yellow);
        Debug.DrawLine(Vector3.up + transform.position + Vector3.back * range,
                       Vector3.up + transform.position + Vector3.left * range, Color.yellow);
    }
}
