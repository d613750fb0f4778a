/*
 * Runs the active mission. SetTask copies a template from tasks, shows its text, and moves this
 * object and its trigger sphere onto the target so the arrow can point at it. Bot deaths, bots
 * eaten and food eaten decrement the copy's counters, and Progress raises OnComplete once they
 * total zero; entering the zone completes Reach tasks. Init must run before events count, and
 * current_task must be set before Update runs. The context-menu helpers build and adjust tasks
 * from the Mission text asset and scene objects.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

public class TaskController : MonoBehaviour 
{
	/// <summary>
	/// Working copy of the selected template; its counters change during play while the entries in
	/// tasks stay as they were.
	/// </summary>
	public Task current_task;
	public List<Task> tasks;
	public PopupInfo popup;
	public MissionBox task_box;

	public Transform arrow;
	public MissionaPoints MP;
	Vector3 tmpVect3;
	/// <summary>
	/// Sum of the counters when the task was set, used as the denominator for progress.
	/// </summary>
	int total_req = 0;
	/// <summary>
	/// Set and cleared by the trigger callbacks while the Player is inside the zone sphere.
	/// </summary>
	bool correct_zone;

	public MissionParseKeyValuePairs MPKVP;
	public InputField lvlFiled;
	public event Action OnComplete;

	public SetObjActiveOnLevel SOAL;

	/// <summary>
	/// Raises completion without checking counters, as TestUI.Win does.
	/// </summary>
	public void CompleteMission()
	{
		if (OnComplete != null)
			OnComplete();
	}

	public GameObject FollowNPC;

	public void Init()
	{
		// When a bot dies during a Kill or Save task, the first key shared by the task and the
		// dead object selects the counter to decrement. If more remain, the next matching NPC or
		// mission object becomes the new target point.
		BotController.Instance.OnDeath += obj =>
		{
			if (current_task.action_req == TaskAction.Kill || current_task.action_req == TaskAction.Save)
			{
				var keys_in_task = current_task.task_keys_values.Select(x=>x.task_key).Intersect(obj.task_keys).ToArray();
				// First cannot fail here, because the key was taken from the task's own list.
				var taskKeyValuePair = keys_in_task.Length == 0 ? null : current_task.task_keys_values.First(x => x.task_key == keys_in_task[0]);
	
				if (taskKeyValuePair != null && taskKeyValuePair.value > 0)
				{
					if (current_task.ZoneReq || !current_task.ZoneReq)
					{
						taskKeyValuePair.value--;
						Progress();
						if (taskKeyValuePair.value != 0)
						{
							if (current_task.action_req == TaskAction.Kill)
							{
								var npc = MainConroller.Instance.spawn_controller.FindWithKey(taskKeyValuePair.task_key, true);
								
								if (npc)
								{
									Current_task.point = npc.transform;
									npc.DotReturnPullWhileNotEated = true;
								}
							}
							else if (current_task.action_req == TaskAction.Save)
							{
								var target = MainConroller.Instance.task_controller.SOAL.FindInMissiongOjectsNPCWithKey (taskKeyValuePair.task_key);
                                if (target != null)
                                    Current_task.point = target.transform;
							}
						}
					}
				}
			}
		};
		// Eaten bots count only for Eat tasks. The eaten NPC's flag is cleared and its Rigidbody
		// made kinematic before the counter drops.
		BotController.Instance.OnEated += obj =>
		{
			if (current_task.action_req == TaskAction.Eat)
			{
				var taskKeyValuePair = current_task.task_keys_values.FirstOrDefault(x=>obj.task_keys.Contains(x.task_key));
				if (taskKeyValuePair != null && taskKeyValuePair.value > 0)
				{
					if (current_task.ZoneReq || !current_task.ZoneReq)
					{
						var spawnedNPC = obj.GetComponent<NPCBehaviour>();
						if (spawnedNPC) 
						{
							spawnedNPC.DotReturnPullWhileNotEated = false;
							spawnedNPC.GetComponent<Rigidbody>().isKinematic = true;
						}
						taskKeyValuePair.value--;
						Progress();
						if (taskKeyValuePair.value != 0)
						{
							var npc = MainConroller.Instance.spawn_controller.FindWithKey(taskKeyValuePair.task_key,true);
							if (npc)
							{
                                Current_task.point = npc.transform;
								npc.DotReturnPullWhileNotEated = true;
							}
						}
					}
				}
			}
		};

        // SOAL is looked up here, replacing any inspector value; SetTask and the Save branch above
        // use it.
        SOAL = FindObjectOfType<SetObjActiveOnLevel>();
    }

    /// <summary>
    /// Unlike the bot handlers, eaten food counts on a zoned task only while the player is inside
    /// the zone.
    /// </summary>
    public void ItemEated(Food obj)
     {
        if (current_task.action_req == TaskAction.Eat)
        {
            var taskKeyValuePair = current_task.task_keys_values.FirstOrDefault(x => obj.task_keys.Contains(x.task_key));
            if (taskKeyValuePair != null && taskKeyValuePair.value > 0)
            {
                if ((current_task.ZoneReq && correct_zone) || !current_task.ZoneReq)
                {
                    taskKeyValuePair.value--;
                    Progress();
                }
            }
        }
    }

	/// <summary>
	/// Index 0 is the fixed entry built by ParseMissions; it only hides the arrow. Other tasks use
	/// the first counter's key to find a target, and they derive the radius from the action.
	/// </summary>
	public void SetTask(int ID)
	{
		current_task = tasks[ID].Copy();
		total_req = current_task.TotalReq;
		task_box.SetText(current_task.description);
		popup.Show(current_task.description);
		if (ID == 0)
		{
			arrow.gameObject.SetActive(false);
		}
		else
		{
			arrow.gameObject.SetActive(true);
			// Reach and Bring have no count to show. Other actions call Progress, which fires
			// OnComplete at once if the task has no counters, because 0 remaining equals the total
			// of 0.
			if (current_task.action_req == TaskAction.Reach || current_task.action_req == TaskAction.Bring)
				task_box.HideProgress();
			else
				Progress();

			if (current_task.point != null)
				current_task.point.gameObject.SetActive(true);

			var taskKeyValuePair = Current_task.task_keys_values.Count == 0 ? null : Current_task.task_keys_values[0];
	
			if (taskKeyValuePair != null)
			{
				if (current_task.action_req == TaskAction.Eat || current_task.action_req == TaskAction.Kill)
				{
					var npc = MainConroller.Instance.spawn_controller.FindWithKey(taskKeyValuePair.task_key,true);
					if (npc)
					{
						Current_task.point = npc.transform;
						// The zone radius equals the NPC's interaction trigger radius.
						Current_task.radius = npc.InteractableTrigger.radius;
						npc.DotReturnPullWhileNotEated = true;
					}
				}

				if (current_task.action_req == TaskAction.Save)
				{
					var target = MainConroller.Instance.task_controller.SOAL.FindInMissiongOjectsNPCWithKey (taskKeyValuePair.task_key);
					if (target)
					{
						Current_task.point = target.transform;
						Current_task.radius = 5;
					}
				}

				if (current_task.action_req == TaskAction.Reach)
				{
                    // Task index 2 uses a fixed 50. Otherwise the counter scales SOAL.GetRadius();
                    // for example, value 3 with a radius of 10 gives 30.
                    if (ID == 2)
                        Current_task.radius = 50;
                    else
                        Current_task.radius = taskKeyValuePair.value * SOAL.GetRadius ();
				}
				
				if (current_task.action_req == TaskAction.Bring)
				{
					current_task.radius = 20;
				}
			}
            // Repeats the index-2 radius for the case where the task has no counter.
            if (current_task.action_req == TaskAction.Reach && ID == 2)
            {
                Current_task.radius = 50;
            }
            // Only zoned tasks move this object. The sphere trigger takes the radius, the
            // transform jumps to the target, and the coroutine is restarted by name so a single
            // instance follows it.
            if (current_task.ZoneReq)
			{
                GetComponent<SphereCollider> ().radius = current_task.radius;
                transform.position = current_task.point.position;
                StopCoroutine ("cr_FollowDestination");
                StartCoroutine ("cr_FollowDestination");
                arrow.gameObject.SetActive (true);
            }
        }
	}

	public Task Current_task
	{
		get
		{
			return current_task;
		}
	}

	/// <summary>
	/// Once a second, moves this object to the current target so the zone follows a moving NPC. The
	/// arrow shows only while the player is outside the zone.
	/// </summary>
	IEnumerator cr_FollowDestination()
	{
	    WaitForSeconds wfs = new WaitForSeconds(1);
		while(true)
		{
			yield return wfs;
		    if (current_task.point == null) continue;
		    transform.position = current_task.point.transform.position;
		    arrow.gameObject.SetActive(current_task.ZoneReq && !correct_zone);
		}
	}

	void Update()
	{
		if (!current_task.ZoneReq) return;
		// After LookAt, 90 degrees are added to the arrow's x angle.
		arrow.LookAt(transform);
		tmpVect3 = arrow.eulerAngles;
		tmpVect3.x += 90;
		arrow.eulerAngles = tmpVect3;
    }
    

	[ContextMenu("TelepotFromMissionTarget")]
	public void TelepotFromMissionTarget()
	{
		if (Current_task.point == null) return;

		var pos = Vector3.zero;
		// Places the player on the target's +z side, two radii plus the capsule height away; for
		// example, radius 5 and height 2 give 12 units.
		pos.z = 2* Current_task.radius + PlayerController.Instance.GetComponent<CapsuleCollider>().height;
		PlayerController.Instance.transform.position = Current_task.point.position + pos;
		PlayerController.Instance.transform.LookAt(Current_task.point);
		if (current_task.action_req == TaskAction.Bring)
		{
			SOAL.TeleportFollowNPC();
		}
	}

	/// <summary>
	/// Only the Player tag counts. Entering completes a Reach task at once, while other actions
	/// just record that the player is inside.
	/// </summary>
	void OnTriggerEnter(Collider trigger)
	{
		if (trigger.tag == "Player")
		{
			correct_zone = true;
			if (current_task.action_req == TaskAction.Reach)
			{
				if (OnComplete != null)
					OnComplete();
			}
		}
	}

	void OnTriggerExit(Collider trigger)
	{
		if (trigger.tag == "Player")
		{
			correct_zone = false;
		}
	}

	/// <summary>
	/// Shows done out of total; for example, a total of 5 with 2 remaining shows 3 of 5. OnComplete
	/// fires when the remaining sum reaches 0.
	/// </summary>
	void Progress()
	{
		var cur = current_task.TotalReq;
		task_box.SetProgress(total_req - cur, total_req);
		if (cur == 0)
		{
			if (OnComplete != null)
				OnComplete();
		}
	}

	/// <summary>
	/// Rewards accumulate: index 0 gets 0, indexes 1 to 5 add 100 each, and later ones add 50. For
	/// example, index 5 gets 500 and index 7 gets 600.
	/// </summary>
	[ContextMenu("SetReward")]
	public void SetReward()
	{
		int i = 0;
		foreach (Task task in tasks)
		{
			if (i == 0)
			{
				task.reward = 0;
			}
			else if (i <= 5)
			{
				task.reward = 100 + tasks[i-1].reward;
			}
			else 
			{
				task.reward = 50 + tasks[i-1].reward;
			}
			i++;
		}
	}

	public TextAsset Mission;

	[ContextMenu("ParseMissions")]
	public void ParseMissions()
	{
		if (Mission == null) return;
		var text = Mission.text;
		var split_lines = text.Split('\n');
		tasks = new List<Task>();
		tasks.Add(new Task("[0] Survive!",TaskAction.Kill,null,null));		
		
        int i = 1;
        foreach (var line in split_lines)
        {
            // Blank lines are skipped without advancing i, so the numbers count only real rows.
            if (string.IsNullOrEmpty(line)) continue;
            var split_row = line.Split(',');
            var desc = string.Format("[{0}] {1} {2} {3}", i, split_row[0], split_row[1], split_row[2]);
            // enum field from csv
            var enum_text = split_row[0];
            Debug.Log(enum_text);
            var enum_type = typeof(TaskAction);
            // Throws if the first column is not a TaskAction name.
            var enum_value = (TaskAction)Enum.Parse(enum_type, enum_text);
            //mission point
            var num_text = Regex.Match(split_row[2], "[0-9]+").Value;
            // The first run of digits in the third column is the key into MP; for example, "Point
            // 12" gives "12".
            var point_value = MP[num_text];
            // The file's second line takes its point from the scene object named UnderWaterPoint
            // instead.
            if (Array.IndexOf(split_lines, line)+1 == 2)
                point_value = GameObject.Find ("UnderWaterPoint").transform;
            // Kvp
            var key_text = Regex.Match(split_row[1], "[A-Z,a-z]+").Value;
			if (key_text != string.Empty)
				key_text.Remove(0, 2);
			// Digits in the second column give the count. No digits or a count of 0 leave the task
			// without a counter.
			var kvp_value_text = Regex.Match(split_row[1], "[0-9]+").Value;
			var kvp_value = 0;
			if (!int.TryParse(kvp_value_text,out kvp_value))
			{
			}
            Task.TaskKeyValuePair kvp = null;
            if (kvp_value != 0)
               kvp = new Task.TaskKeyValuePair(key_text, kvp_value);
            	
			Task task = new Task(desc,enum_value,point_value,kvp);
				
			tasks.Add(task);
			i++;
        }
    }
	
	/// <summary>
	/// Overwrites descriptions by line position, so line n goes to tasks[n], including the fixed
	/// entry at index 0.
	/// </summary>
	[ContextMenu("ParseDescriptions")]
	public void ParseDescriptions()
	{
		if (Mission == null) return;
		var text = Mission.text;
		var split_lines = text.Split('\n').ToList();
	    foreach (var line in split_lines)
		{
			var index = split_lines.IndexOf(line);
			tasks[index].description = line;
		}
	}

    [ContextMenu("SetCenterInReachMissions")]
    public void SetCenterInReachMissions()
    {
        for (int i = 0; i < tasks.Count; i++)
        {
            var task = tasks [i];
            if (task.action_req == TaskAction.Reach)
            {
                task.point = SOAL.GetCenterInReachMission (i);   
            }
        }
    }

    [ContextMenu("SetPointTarget")]
    public void SetPointTarget()
    {
        for (int i = 0; i < tasks.Count; i++)
        {
            var task = tasks [i];
            if (task.action_req == TaskAction.Bring)
            {
                task.point = SOAL.GetPointTarget (i);   
            }
        }
    }
}
