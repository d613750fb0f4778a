/*
 * Test buttons that raise the player level, add gold, move the Player object to named village
 * markers, and force completion of the current mission.
 */
using UnityEngine;

public class TestUI : MonoBehaviour
{
	public void GetMaxLevel()
	{
		StaticData.PlayerLevel++;
	}

	public void GetGold()
	{
		StaticData.AddGold(10000);
	}

	/// <summary>
	/// Needs scene objects named Player and Willages/North, because both Find results are used
	/// directly.
	/// </summary>
	public void GoToNorth()
	{
		
		Transform player = GameObject.Find ("Player").transform;
		player.position = GameObject.Find ("Willages/North").transform.position;
	}

	public void GoToEast()
	{
		Transform player = GameObject.Find ("Player").transform;
		player.position = GameObject.Find ("Willages/East").transform.position;
	}

	public void GoToSouth()
	{
		Transform player = GameObject.Find ("Player").transform;
		player.position = GameObject.Find ("Willages/South").transform.position;
	}

	public void Win()
	{
		MainConroller.Instance.task_controller.CompleteMission();
	}
}
