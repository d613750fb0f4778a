/*
 * Holds a pre-placed bot inactive until the player comes within canMoveWhenPlayerCloserThan, then
 * wires it once. Eating it reports to the task controller and destroys it; an NPC is initialised
 * and has its deaths forwarded to BotController.
 */
using UnityEngine;

public class ConfineBot : MonoBehaviour
{
    bool init;

    public float canMoveWhenPlayerCloserThan = 100f;


    private void Update()
    {
        if(PlayerIsNear & !init)
        {
            InitBot();
        }
    }

    bool PlayerIsNear { get {
            return Vector3.Distance(transform.position, PlayerController.Instance.transform.position) < canMoveWhenPlayerCloserThan;
        } }

    void InitBot()
    {
        Food food = GetComponent<Food>();
        if (food != null)
        {
            food.OnEat +=  (Food obj) => {
                MainConroller.Instance.task_controller.ItemEated(food);
                Destroy(gameObject);
            };
        }
        NPCBehaviour npc = GetComponent<NPCBehaviour>();
        if (npc != null)
        {
            npc.Init();
            npc.OnDeath += (NPCBehaviour obj)=> {
                BotController.Instance.OnNPCDie(npc);
            };
        }
        // Set last, so the wiring happens only once.
        init = true;
    }

}
