/*
 * Keeps a changing population of pooled NPCs and food around the player. Every respawn_cd seconds,
 * a coroutine returns far-away objects to the pool and adds one new object while the count is
 * below max_objects. Spawn positions are random points in a ring around the player, accepted only
 * over a chosen layer with room below. all_inited_npc remembers every pooled object ever wired, so
 * its handlers are attached only once; objects_spawned holds only the objects currently out. Init
 * must run first: it sets Instance, creates both lists and starts the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class BotController : MonoBehaviour
{
    public static BotController Instance;
    public float max_spawn_radius, min_spawn_radius;
    public float destroy_radius_sqr;
    public int max_objects;
    public float respawn_cd;
    public LayerMask layer_mask;
    public string[] keys;
    public GameObject obj_with_allowed_layer;
    public string Key = string.Empty;

    private MonoPull pull;
    public event System.Action<NPCBehaviour> OnDeath;
    public event System.Action<Food> OnInit;

    private List<NPCNode> objects_spawned;
    private List<NPCNode> all_inited_npc;
    private Transform player;

    const float _aux_height = 400;

    public List<NPCBehaviour> GetSpawnedObjects()
    {
        return objects_spawned.Select(i => i.NPC).ToList();
    }
    public void Init()
    {
        Instance = this;
        objects_spawned = new List<NPCNode>();
        all_inited_npc = new List<NPCNode>();
        pull = MonoPull.Instance;
        player = MainConroller.Instance.player.transform;
        StartCoroutine("cr_SpawnCD");
    }

    IEnumerator cr_SpawnCD()
    {
        var wfs = new WaitForSeconds(respawn_cd);
        while (true)
        {
            yield return wfs;
            // Walks the list backwards because ReturnInPull removes from objects_spawned. Objects
            // flagged DotReturnPullWhileNotEated stay however far away they are.
            for (int i = objects_spawned.Count - 1; i >= 0; i--)
            {
                if (Vector3.SqrMagnitude(objects_spawned[i].position - player.position) > destroy_radius_sqr && (objects_spawned[i].NPC == null || !objects_spawned[i].NPC.DotReturnPullWhileNotEated))
                {
                    ReturnInPull(objects_spawned[i]);
                }
            }
            // At most one object is added per tick, so refilling to max_objects takes several
            // respawn_cd periods.
            if (objects_spawned.Count < max_objects)
            {
                Spawn();
            }
        }
    }

    private void ReturnInPull(NPCNode node)
    {
        pull.Return(node.obj, node.pull_key);
        objects_spawned.Remove(node);
        // Clears the keep flag so that a reused pooled object does not inherit it.
        if (node.NPC != null) node.NPC.DotReturnPullWhileNotEated = false;
    }

    void Update()
    {
        // Pressing C spawns Key, or a random key if Key is empty, without the keep flag.
        if(Input.GetKeyDown(KeyCode.C))
        {
            SpawnConMenu();
        }
    }
    [ContextMenu("Spawn")]
    public void SpawnConMenu()
    {
        Spawn(Key, false);
        Debug.Log("Spawn " + Key);
    }

    List<NPCBehaviour> GetNPCWithNeededKey(string key)
    {
        List<NPCBehaviour> list = new List<NPCBehaviour>();
        foreach (var node in all_inited_npc)
        {
            if (node.pull_key == key && !node.NPC.Dead)
            {
                list.Add(node.NPC);
            }
        }
        return list;
    }
    public NPCBehaviour FindWithKey(string key, bool DoNotDestroy = false) 
    {
        // Picks a live NPC with this key whose distance to the player equals the smallest distance
        // among the flagged ones. If none matches, a new one is spawned with the requested flag.
        var finded = GetNPCWithNeededKey(key).Find(NPC => isMinDistanceWithPlayer(NPC, key));
        if (finded == null)
        {
            finded = Spawn(key, DoNotDestroy);
        }
        return finded;
    }

    bool isMinDistanceWithPlayer(NPCBehaviour npc,string key)
    {
        bool result = false;
        var list_lenght = new List<float>();
        var list = GetNPCWithNeededKey(key);
        foreach (var item in list)
        {
            if (item.DotReturnPullWhileNotEated)
                list_lenght.Add(Vector3.Distance(item.transform.position, player.position));
        }
        float min_lenght = Mathf.Min(list_lenght.ToArray());
        result = (min_lenght == Vector3.Distance(npc.transform.position, player.position));
        return result;
    }

    public NPCBehaviour Spawn(string key, bool DoNotdestroy = false)
    {

        bool error;
        Vector3 pos = GetRndSpawnPosition(out error);
        // Returns null when no spawn point was found within the attempt limit.
        if (error) return null;
        // An empty key picks a random entry from keys.
        string prefab = key == string.Empty ? GetRndObject() : key;
        GameObject _object = pull.Pop(prefab);
        _object.transform.position = pos;
        NPCBehaviour _npc = _object.GetComponent<NPCBehaviour>();

        // Pooled objects come back as the same GameObject, so this lookup attaches handlers and
        // raises OnInit only on each object's first spawn. OnSpawn fires every time.
        NPCNode node = all_inited_npc.Find(x => x.obj == _object);
        if (node == null)
        {
            node = new NPCNode(_object, prefab);
            all_inited_npc.Add(node);
            _npc.OnDestroy += OnNPCDestroy;
            _npc.OnDeath += OnNPCDie;
            _npc.OnEat += OnNPCEaten;
            node.inited = true;
            OnInit?.Invoke(_npc);
        }
        

        objects_spawned.Add(node);
        _npc.Init();
        _npc.DotReturnPullWhileNotEated = DoNotdestroy;
        OnSpawn?.Invoke(_npc);
        return _npc;

    }

    void Spawn()
    {
        bool error;
        Vector3 pos = GetRndSpawnPosition(out error);
        if (error) return;
        string prefab = GetRndObject();
        GameObject _object = pull.Pop(prefab);
        _object.transform.position = pos;
        Food _food = _object.GetComponent<Food>();
        NPCBehaviour _npc = null;
        // Food that is not an NPCBehaviour gets only the eat handler and no Init call.
        if (_food is NPCBehaviour) _npc = (NPCBehaviour)_food;

        NPCNode node = all_inited_npc.Find(x => x.obj == _object);
        if (node == null)
        {
            node = new NPCNode(_object, prefab);
            all_inited_npc.Add(node);
            if (_food is NPCBehaviour)
            {
                _npc = (NPCBehaviour)_food;
                _npc.OnDestroy += OnNPCDestroy;
                _npc.OnDeath += OnNPCDie;
            }
            _food.OnEat += OnNPCEaten;
            node.inited = true;
            OnInit?.Invoke(_food);
        }

        objects_spawned.Add(node);
        if (_npc != null) _npc.Init();
        OnSpawn?.Invoke(_food);
    }

    public event System.Action<Food> OnSpawn;

    public void OnNPCEaten(Food sender)
    {
        // Finds the node by its GameObject. If the object is no longer out, nothing happens and
        // OnEated is not raised.
        var node = objects_spawned.Find(x => x.obj == sender.gameObject);
        if (node == null) { return; }
        ReturnInPull(node);

        OnEated?.Invoke(sender);
    }

    public event System.Action<Food> OnEated;

    void OnNPCDestroy(NPCBehaviour sender)
    {
        var node = objects_spawned.Find(x => x.NPC == sender);
        if (node == null) { return; }
        ReturnInPull(node);
    }

    public void OnNPCDie(NPCBehaviour sender)
    {
        OnDeath?.Invoke(sender);
    }


    /// <summary>
    /// Pairs a pooled object with the pool key it must be returned under and caches its
    /// NPCBehaviour, which is null for plain food.
    /// </summary>
    class NPCNode
    {
        public GameObject obj;
        public string pull_key;
        public bool inited;

        NPCBehaviour npc;

        public NPCNode(GameObject obj, string pull_key)
        {
            this.obj = obj;
            this.pull_key = pull_key;
            npc = obj.GetComponent<NPCBehaviour>();
        }

        public Vector3 position { get { return obj.transform.position; } }

        public NPCBehaviour NPC { get { return npc; } }

    }

    void Clear()
    {
        // Only the spawned list is emptied. all_inited_npc keeps its nodes, so reused objects are
        // not wired twice.
        for (int i = 0; i < objects_spawned.Count; i++)
        {
            pull.Return(objects_spawned[i].obj, objects_spawned[i].pull_key);
        }
        objects_spawned.Clear();
    }

    Vector3 GetRndSpawnPosition(out bool error)
    {
        error = false;
        Vector2 rnd_pos_circle = new Vector2();
        bool flag_circle = false,
             flag_point = false;
        RaycastHit hit = new RaycastHit(), _hit = new RaycastHit();

        int iter_counter = 100;
        while (!flag_point)
        {
            while (!flag_circle)
            {
                // Samples a ring by rejection: points inside min_spawn_radius are drawn again, and
                // the comparison uses squares to avoid a root.
                rnd_pos_circle = Random.insideUnitCircle * max_spawn_radius;

                flag_circle = (rnd_pos_circle.x * rnd_pos_circle.x + rnd_pos_circle.y * rnd_pos_circle.y > min_spawn_radius * min_spawn_radius);

                // All attempts share this counter, and each surface test uses at least one draw,
                // so there are at most 100 draws before giving up.
                iter_counter--;
                if (iter_counter <= 0)
                {
                    error = true;
                    print("Err");
                    return Vector3.zero;
                }

            }

            // The candidate is raised 400 units above the player's height and cast down 800 units
            // against layer_mask.
            Vector3 v = new Vector3(rnd_pos_circle.x, _aux_height, rnd_pos_circle.y) + player.position;
            Ray r = new Ray(v, -Vector3.up);
            Physics.Raycast(r, out hit, 800, layer_mask);
            Ray _ray = new Ray(hit.point, -Vector3.up);
            // A second ray from the hit point, against all layers, measures the free space under
            // the surface. The point is kept only if the first hit is on obj_with_allowed_layer's
            // layer and that gap is more than 10 units.
            Physics.Raycast(_ray, out _hit);
            flag_point = (hit.collider != null && hit.collider.gameObject.layer == obj_with_allowed_layer.layer && _hit.distance > 10);
            flag_circle = false;
        }

        // The height is random between the two hits. For example, a surface at 0 and a floor at
        // -30 give a y in [-30, 0].
        Vector3 pos = new Vector3(hit.point.x, Random.Range(_hit.point.y, hit.point.y), hit.point.z);
        return pos;
    }

    string GetRndObject()
    {
        // Random.Range with ints excludes the maximum, so any index of keys can be chosen.
        return keys[Random.Range(0, keys.Length)];
    }
}
