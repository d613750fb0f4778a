/*
 * Fills an area with pooled objects while the player is inside its trigger and hands them back to
 * the pool when the player leaves. Each spawn takes a random key from allowed_objects_keys and a
 * random point within spawn_radius of the zone, dropped onto whatever layer_mask hits below.
 * objects_spawned holds everything taken from the pool so that Clear can return it all.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnZone :MonoBehaviour
{
    [Header("SpawnSettings")]
    public int max_objects;
    public float respawn_cd;
    public float activate_radius;
    public float spawn_radius;
    public LayerMask layer_mask;
    public string[] allowed_objects_keys;

    //Private variables
    MonoPull pull;
    List<GameObject> objects_spawned;

    const float _aux_height = 100f; 

    void Start()
    {
        objects_spawned = new List<GameObject>();
        pull = MonoPull.Instance;
    }

    void OnTriggerEnter(Collider trigger)
    {
        if (trigger.GetComponent<PlayerController>() == null)
            return;
        // Spawns max_objects at once on each entry. Only colliders with a PlayerController count.
        for (int i = 0; i < max_objects; i++)
            Spawn();
    }
    void OnTriggerExit(Collider trigger)
    {
        if (trigger.GetComponent<PlayerController>() == null)
            return;
        Clear();
    }

    void Spawn()
    {
        Vector3 spawn_position = GetRndSpawnPosition();
        GameObject spawned = pull.Pop(GetRndObject());
        spawned.transform.position = spawn_position;
        objects_spawned.Add(spawned);
    }
    void Clear()
    {
        for (int i = 0; i < objects_spawned.Count; i++)
            pull.Return(objects_spawned[i]);
        objects_spawned.Clear();
    }

    Vector3 GetRndSpawnPosition()
    {
        // The ray starts _aux_height above the zone and reaches 500 units down, so a zone at y 10
        // casts from 110 to -390. On a miss the point is placed at the zone's own height.
        Vector2 inside_circle = Random.insideUnitCircle * spawn_radius;
        Vector3 spawn_position = new Vector3(inside_circle.x, _aux_height, inside_circle.y) + transform.position;

        RaycastHit hitInfo;
        Ray ray = new Ray(spawn_position, -Vector3.up);

        if (!Physics.Raycast(ray, out hitInfo, 500f, layer_mask))
            return spawn_position - Vector3.up * _aux_height;

        return hitInfo.point;
    }

    string GetRndObject()
    {
        return allowed_objects_keys[Random.Range(0, allowed_objects_keys.Length)];
    }

    [ContextMenu("AttachToGround")]
    public void AttachToGround()
    {
        // Editor helper that snaps the zone onto layer_mask geometry within 3000 units. It looks
        // below first, and above only if nothing is found below.
        RaycastHit hitInfo;
        Ray ray = new Ray(transform.position, -Vector3.up);
        Ray ray2 = new Ray(transform.position, Vector3.up);

        //Попробуем найти цель снизу
        if (Physics.Raycast(ray, out hitInfo, 3000f, layer_mask))
        {
            transform.position = hitInfo.point;
        }
        //Если что-то не нашли снизу, то ищем сверху
        else if (Physics.Raycast(ray2, out hitInfo, 3000f, layer_mask))
        {
            transform.position = hitInfo.point;
        }
    }
}
