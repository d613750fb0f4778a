/*
 * Hooks quest objects when they start. Eating a Food reports it to the task controller and
 * destroys the object, and an NPC is initialised and its death reported to the bot controller.
 */
using UnityEngine;

public class QuestItem : MonoBehaviour
{
    void Start()
    {
        Food food = GetComponent<Food>();
        if (food != null)
        {
            food.OnEat += (Food obj) =>
            {
                MainConroller.Instance.task_controller.ItemEated(food);
                Destroy(gameObject);
            };
        }

        var npc = GetComponent<NPCBehaviour>();
        if (npc != null)
        { 
            npc.Init();
            npc.OnDeath += (NPCBehaviour obj) =>
			{
				BotController.Instance.OnNPCDie(npc);
			};
        }
    }
}
