/*
 * Holds one mission's data: the required action, counters per key, an optional target point with a
 * radius, and a reward. TotalReq sums the remaining counters so callers can measure progress. Copy
 * gives each run its own counter objects, so decrementing them leaves the template's values
 * untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class Task
{
	public string description;

	public TaskAction action_req;
	
	public List<TaskKeyValuePair> task_keys_values;

	public Transform point;
	public float radius;
	public int reward;

	public Task()
	{
		task_keys_values = new List<TaskKeyValuePair> ();
		action_req = TaskAction.Eat;
		radius = 0;
		point = null;
		description = string.Empty;
		reward = 0;
	}
	
	/// <summary>
	/// Radius and reward stay 0 here. The list has no initializer, so a fresh one is created at
	/// this point; a null pair leaves it empty.
	/// </summary>
	public Task(string newDescription, TaskAction newAction_req, Transform newPoint, TaskKeyValuePair TaskKVP)
	{
		description = newDescription;
		action_req = newAction_req;
		point = newPoint;
		if (task_keys_values == null) 
            task_keys_values = new List<TaskKeyValuePair> ();
		if (TaskKVP != null)
			task_keys_values.Add (TaskKVP);
	}

	/// <summary>
	/// A task has a zone only when a point is set and the radius is positive, so a task with a
	/// point but radius 0 has none.
	/// </summary>
	public bool ZoneReq
	{
		get
		{
			return (point != null && radius > 0);
		}
	}

	/// <summary>
	/// Example: pairs with values 3 and 2 give 5, and a null list gives 0.
	/// </summary>
	public int TotalReq
	{
		get
		{
			return task_keys_values == null ? 
				0 : task_keys_values.Sum(x=>x.value);
		}
	}


	[Serializable]
	public class TaskKeyValuePair
	{
		public string task_key;
		public int value;

		public TaskKeyValuePair()
		{
			this.task_key = string.Empty;
			this.value = 0;
		}
		
		public TaskKeyValuePair(TaskKeyValuePair other)
		{
			task_key = other.task_key;
			value = other.value;
		}

        public TaskKeyValuePair(string Tkey, int Tvalue)
        {
            this.task_key = Tkey;
            this.value = Tvalue;
        }
    }

	/// <summary>
	/// Each pair is copied into a new object, so the copy's counters drop independently of the
	/// template. point is the same Transform reference.
	/// </summary>
	public Task Copy()
	{
		List<TaskKeyValuePair> new_list = task_keys_values.Select(x => new TaskKeyValuePair(x)).ToList();
		return new Task
		{
			task_keys_values = new_list,
			action_req = action_req,
			radius = radius,
			point = point,
			description = description,
			reward = reward
		};
	}
}
