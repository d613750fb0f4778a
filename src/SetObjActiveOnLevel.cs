/*
 * Keeps one child object per mission under this object and activates only the one for the current
 * StaticData.MissionLevel. It then answers queries about what sits inside that slot: NPCs by key,
 * a radius from its capsule collider, its Center, and a follower NPC. The setActiveObj array is
 * the shared state, and index i is the slot for task i. The editor context-menu steps therefore
 * run in order: InstatuateSetActiveObj, or Sort plus InitSetActiveObj, builds the array, then
 * SetReach and SetSave fill the Reach and Save slots with spawned content. At runtime Awake calls
 * Init, and every query indexes the array with MissionLevel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SetObjActiveOnLevel : MonoBehaviour
{
    /// <summary>
    /// One slot per mission, indexed by task position. Init enables only the slot at MissionLevel,
    /// and the runtime queries read that same slot, so MissionLevel must stay below the array
    /// length.
    /// </summary>
    public GameObject[] setActiveObj;
    /// <summary>
    /// Optional per-mission objects to hide. Init disables only the entry at MissionLevel and
    /// leaves the others as they are.
    /// </summary>
    public GameObject[] setInactiveObj;

    /// <summary>
    /// Prefabs cloned by SetReach: ST becomes the gathering target of each Reach mission, and
    /// center holds the list of spawned dancers.
    /// </summary>
    public ShoalTarget ST;
    public Center center;

    void Awake()
    {
        Init();
    }

    public void Init()
    {
        // Every slot is turned off first so that only the current mission's slot ends up active,
        // whatever state the scene was saved in. Null slots are skipped.
        foreach (var item in setActiveObj)
        {
            if (item)
                item.SetActive(false);
        }
        // When the array is non-empty, MissionLevel must be a valid index or the indexer throws.
        // If the slot contains a ShoalTarget, it is started so its shoal moves as soon as the
        // mission shows.
        if (setActiveObj.Length > 0 && setActiveObj[StaticData.MissionLevel] != null)
        {
            setActiveObj[StaticData.MissionLevel].SetActive(true);
            ShoalTarget st = setActiveObj[StaticData.MissionLevel].GetComponentInChildren<ShoalTarget>();
            if (st)
                st.Play();
        }
        // The same index rule applies here. A null entry is simply skipped.
        if (setInactiveObj.Length > 0 && setInactiveObj[StaticData.MissionLevel] != null)
            setInactiveObj[StaticData.MissionLevel].SetActive(false);
    }
    /// <summary>
    /// Searches the current mission slot for the NPC serving a task key and returns its transform,
    /// or null when nothing matches. NPCDance objects are gathered first, and NPCBehaviour objects
    /// are used only when the slot has no dancers. For each NPC, a dancer whose Key equals the key
    /// wins. Otherwise an NPCBehaviour counts only if its task_keys contain the key and isQuest is
    /// set. The first match in hierarchy order is returned.
    /// </summary>
    public Transform FindInMissiongOjectsNPCWithKey(string key)
    {
        Transform result = null;
        Transform t = setActiveObj[StaticData.MissionLevel].transform;
        if (t)
        {
            Debug.Log(t + " mOject");
            List<Transform> npcArr = t.GetComponentsInChildren<NPCDance>().Select(x => x.transform).ToList();
            if (npcArr != null && npcArr.Count == 0)
                npcArr = t.GetComponentsInChildren<NPCBehaviour>().Select(b => b.transform).ToList();
            Debug.LogFormat("npcArr" + npcArr);
            Debug.LogFormat("npcArr   = {0}", npcArr.Count);
            foreach (var npc in npcArr)
            {
                Debug.Log(npc.GetComponent<NPCBehaviour>());
                NPCBehaviour b = npc.GetComponent<NPCBehaviour>();

                NPCDance dance = npc.GetComponent<NPCDance>();
                if (dance != null && dance.Key == key)
                {
                    result = npc.transform;
                    break;
                }

                Debug.LogFormat("b = " + b);
                // Objects found through NPCDance may have no NPCBehaviour; those are skipped once
                // the dance check has failed.
                if (b == null) continue;
                Debug.LogFormat("key = {0}", b.task_keys);

                if (b.task_keys.ToList().Contains(key) && b.isQuest)
                {
                    result = npc.transform;
                    break;
                }
            }

        }
        return result;
    }
    /// <summary>
    /// True when an NPCDance in the current mission slot carries exactly this key.
    /// </summary>
    bool FindWhitKey(string key)
    {
        foreach (var dance in setActiveObj[StaticData.MissionLevel].GetComponentsInChildren<NPCDance>())
        {
            if (dance.Key == key)
            {
                Debug.Log("Whale");
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Derives the mission's reach radius from the first CapsuleCollider in the current slot: its
    /// height times the collider object's local x scale. For example, height 4 at scale x 2 gives
    /// 8. If a dancer keyed Whale is present, the result is half that (4) when it is the only
    /// dancer, or the collider's unscaled radius when there are several. With no capsule collider
    /// it returns 5.
    /// </summary>
    public float GetRadius()
    {
        Transform t = setActiveObj[StaticData.MissionLevel].transform;
        CapsuleCollider col = t.GetComponentInChildren<CapsuleCollider>();
        if (col)
        {
            float height = col.height * col.transform.localScale.x;
            if (FindWhitKey("Whale"))
            {
                int numNPCdance = 0;
                NPCDance[] dences = setActiveObj[StaticData.MissionLevel].GetComponentsInChildren<NPCDance>();
                if (dences != null)
                {
                    numNPCdance = dences.Length;
                }
                if (numNPCdance == 1)
                    return height / 2;
                else return col.radius;
            }
            return height;
        }
        return 5f;

    }

    #region //Init Lists

    [ContextMenu("DestroyOldMission")]
    void DestroyOldMission()
    {
        // Iterates backwards so that removing a child does not shift the indices still to be
        // visited.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }
    }
    [ContextMenu("InitSetActiveObj")]
    public void InitSetActiveObj()
    {
        // Sorting first makes setActiveObj[i] the child whose name carries the number i, matching
        // the task index used elsewhere.
        Sort();
        setActiveObj = new GameObject[transform.childCount];

        for (int i = 0; i < transform.childCount; i++)
        {
            setActiveObj[i] = transform.GetChild(i).gameObject;
        }
    }
    [ContextMenu("InstatuateSetActiveObj")]
    public void InstatuateSetActiveObj()
    {
        // Wipes the existing slots, then creates one empty child per task in the task controller's
        // list. Each name carries its index in the form Sort parses.
        DestroyOldMission();
        List<Task> currentTasks = MainConroller.Instance.task_controller.tasks;
        setActiveObj = new GameObject[currentTasks.Count];
        for (int i = 0; i < currentTasks.Count; i++)
        {
            GameObject go = new GameObject();
            go.name = string.Format($" ({i})");
            go.transform.SetParent(transform);
            setActiveObj[i] = go;
        }
    }
    #endregion
    #region //Refresh Scenes
    [ContextMenu("SetReach")]
    public void SetReach()
    {
        // Editor tool that rebuilds the slot of every Reach task. It parses the mission list and
        // prepares the pool for use outside play mode before reading the tasks.
        MainConroller controller = MainConroller.Instance;
        controller.task_controller.ParseMissions();
        MonoPull pull = controller.pull;
        pull.InitForEditor();

        List<Task> tasks = controller.task_controller.tasks;
        // m counts every task, not just Reach ones, so it stays equal to the task index and picks
        // the matching slot.
        int m = 0;
        foreach (var task in tasks)
        {


            if (task.action_req == TaskAction.Reach)
            {
                Transform t = setActiveObj[m].transform;
                t.gameObject.SetActive(true);
                t.name = string.Format($" ({m}) {task.action_req.ToString()}");
                // The slot's current children are recorded before anything new is added and
                // destroyed at the end. A rerun therefore replaces the old content instead of
                // stacking on it.
                Transform[] ChildT = new Transform[t.childCount];
                for (int c = 0; c < t.childCount; c++)
                {
                    ChildT[c] = t.GetChild(c);
                }


                ShoalTarget st = Instantiate(ST);
                Debug.LogFormat("desc = {0}", task.description);
                Vector3 pos = task.point.position;
                st.name = string.Format($"StayPoint M:({m})");
                st.transform.SetParent(t);
                st.transform.position = pos;

                // The shoal target keeps the task's original point as its center. task.point is
                // then switched to the new Center object, or for mission 2 to the scene object
                // named UnderWaterPoint.
                st.Center = task.point;

                Center cnt = Instantiate(center);
                cnt.transform.SetParent(t);
                task.point = cnt.transform;

                if (m == 2)
                {
                    task.point = GameObject.Find("UnderWaterPoint").transform;
                }

                cnt.Points = new List<Transform>();
                cnt.name = string.Format($"Center M:({m})");
                if (task.task_keys_values.Count > 0)
                {
                    // Spawns value copies of the first key's pool template. Each copy loses its
                    // NPCBehaviour and the child objects named below, and gets an NPCDance that
                    // steers toward the shoal target. pos moves 10 units along x after each copy,
                    // so three copies starting at x 0 land at 0, 10 and 20, while the target stays
                    // at the first position.
                    for (int i = 0; i < task.task_keys_values[0].value; i++)
                    {
                        string key = task.task_keys_values[0].task_key;
                        Debug.Log(key);
                        GameObject inst = Instantiate(pull.Get(key));
                        inst.SetActive(true);
                        inst.name = $"{key} ({i+1}) M:({m})";
                        inst.transform.SetParent(t);
                        inst.transform.position = pos;
                        DestroyImmediate(inst.GetComponent<NPCBehaviour>());
                        cnt.Points.Add(inst.transform);

                        DestroyObjByName(inst, "InteractableTrigger", "Health", "SpawnLock");

                        NPCDance dance = inst.AddComponent<NPCDance>();
                        dance.target = st.transform;
                        dance.speed = 7f;
                        dance.rotation_speed = 2f;
                        dance.Key = task.task_keys_values[0].task_key;
                        pos.x += 10;
                    }
                }

                for (int i = 0; i < ChildT.Length; i++)
                {
                    DestroyImmediate(ChildT[i].gameObject);
                }
            }
            m++;
        }
    }

    [ContextMenu("SetSave")]
    public void SetSave()
    {
        // Follows the same rebuild pattern as SetReach, but for Save tasks, and it uses the task
        // list as it stands without parsing missions again. Each slot gets a half-scale Dolphin
        // popped from the pool at the task point. It also gets value copies of the first key's
        // item, all at that same point and each given a QuestItem.
        MainConroller controller = MainConroller.Instance;
        MonoPull pull = controller.pull;
        pull.InitForEditor();

        List<Task> tasks = controller.task_controller.tasks;
        int m = 0;
        foreach (var task in tasks)
        {


            if (task.action_req == TaskAction.Save)
            {
                Transform t = setActiveObj[m].transform;
                t.gameObject.SetActive(true);
                t.name = string.Format($" ({m}) {task.action_req.ToString()}");
                Transform[] ChildT = new Transform[t.childCount];
                for (int c = 0; c < t.childCount; c++)
                {
                    ChildT[c] = t.GetChild(c);
                }
                Vector3 pos = task.point.position;
                GameObject inst = pull.Pop("Dolphin");
                inst.transform.localScale = Vector3.one * 0.5f;
                inst.transform.SetParent(t);
                inst.transform.position = pos;
                if (task.task_keys_values.Count > 0)
                {
                    for (int i = 0; i < task.task_keys_values[0].value; i++)
                    {
                        string key = task.task_keys_values[0].task_key;
                        Debug.Log(key);
                        GameObject instQuestItem = Instantiate(pull.Get(key));
                        instQuestItem.SetActive(true);
                        instQuestItem.name = $"{key} ({i + 1}) M:({m})";
                        instQuestItem.transform.SetParent(t);
                        instQuestItem.transform.position = pos;
                        instQuestItem.AddComponent<QuestItem>();
                    }
                }

                for (int i = 0; i < ChildT.Length; i++)
                {
                    DestroyImmediate(ChildT[i].gameObject);
                }
            }
            m++;
        }
    }

    /// <summary>
    /// Removes the named children of go where they exist; a name that is not found is skipped.
    /// </summary>
    void DestroyObjByName(GameObject go, params string[] Names)
    {
        foreach (var item in Names)
        {
            Transform t = go.transform.Find(item);
            if (t)
                DestroyImmediate(t.gameObject);
        }
    }
    #endregion

    [ContextMenu("Sort")]
    public void Sort()
    {
        // Reorders children by the first number in each name. Every name must contain a digit run,
        // and the numbers must be unique and cover 0 to childCount-1, or int.Parse, Add or the
        // lookup throws. Walking from the highest number down and moving each to the front leaves
        // 0 first, so names (2), (0), (1) end up as (0), (1), (2).
        Dictionary<int, Transform> ChildSort = new Dictionary<int, Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            var value = System.Text.RegularExpressions.Regex.Match(t.name, @"[0-9]+").Value;
            int val = int.Parse(value);
            ChildSort.Add(val, t);
        }
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            ChildSort[i].SetAsFirstSibling();
        }
    }

    #region
    /// <summary>
    /// Returns the Center that SetReach spawned into that mission's slot. The mission index is
    /// passed in rather than read from MissionLevel.
    /// </summary>
    public Transform GetCenterInReachMission(int Mission)
    {
        return (setActiveObj[Mission].GetComponentInChildren<Center>()).transform;
    }

    public Transform GetPointTarget(int Mission)
    {
        // Takes the first object tagged Mother whose name contains the mission number as text, in
        // the order FindGameObjectsWithTag returns. For mission 1, any name containing the digit 1
        // qualifies. It also renames the mission's slot to mark it as a Bring mission.
        GameObject[] arr = GameObject.FindGameObjectsWithTag("Mother");
        Debug.Log(arr.Length);
        Transform t = arr.FirstOrDefault(x => x.name.Contains(Mission.ToString())).transform;
        Debug.Log(t);
        setActiveObj[Mission].name = string.Format($" ({Mission}) {"Bring"}");
        return t;
    }

    #endregion

    public void TeleportFollowNPC()
    {
        // Moves the FollwingAnimals NPC of the current slot in front of the player, offset along
        // world z by twice the current task's radius (radius 3 gives 6 units), then turns it to
        // face the player.
        Transform t = (setActiveObj[StaticData.MissionLevel].GetComponentInChildren<FollwingAnimals>()).transform;
        Vector3 pos = Vector3.zero;
        Task tasc = MainConroller.Instance.task_controller.Current_task;
        pos.z = 2 * tasc.radius;
        t.position = PlayerController.Instance.transform.position + pos;
        t.LookAt(PlayerController.Instance.transform.position);
    }
}
