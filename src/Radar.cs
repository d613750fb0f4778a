/*
 * Draws creatures around the player on a radar image that turns with the player's yaw. Each frame
 * it hides all markers and gathers active NPCs from BotController plus the NPCs found at Start. It
 * then places one child Image per active creature at its x/z offset from the player, coloured by
 * threat. Transforms passed to AddToRadar follow them in green. Markers start at child index 2, so
 * the first two images are never recoloured or moved; what finds no marker left is not shown.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System.Linq;

public class Radar : MonoBehaviour
{
    public GameObject pull;
    private List<Transform> pullAnimals;
    private List<NPCBehaviour> npces;
    private List<NPCBehaviour> questNPCes;
    private List<Transform> AddedNpc;

    public Image[] radarObjects;
    public GameObject questBots;
    private Transform playerTransform;
    private const float MAXR = 150.0f;
    private Color calpha;

    private float x;
    private float y;
    private float yaw;
    private Image[] botColor;

    void Start()
    {
        calpha = new Color(1, 1, 1, 0);

        playerTransform = GameObject.Find("Player").transform;
        pullAnimals = new List<Transform>();
        radarObjects = GetComponentsInChildren<Image>();
        questNPCes = Object.FindObjectsOfType<NPCBehaviour>().ToList();
        botColor = new Image[radarObjects.Length];

        // Indexes 0 and 1 are left null and never used as markers.
        for (int i = 2; i < radarObjects.Length; i++)
        {
            botColor[i] = radarObjects[i];
        }


    }


    void Update()
    {
        yaw = playerTransform.transform.rotation.eulerAngles.y;

        // Turns the radar around its screen axis by the player's yaw.
        transform.rotation = Quaternion.Euler(0, 0, yaw);
        
        for (int i = 2; i < botColor.Length; i++)
        {
            botColor[i].color = calpha;
        }

        pullAnimals.Clear();
        npces = BotController.Instance.GetSpawnedObjects();
        foreach (var npc in npces)
        {
            if(npc != null)
            if (npc.gameObject.activeSelf)
            {
                pullAnimals.Add(npc.gameObject.transform);
            }
        }

        if (questNPCes != null && questNPCes.Count > 0)
        {
            questNPCes.RemoveAll(npc => npc == null);
            npces.AddRange(questNPCes);
        }


        int j = 2;
        foreach (var bot in npces)
        {
            if (j >= botColor.Length) break;
            if (bot == null || !bot.gameObject.activeSelf)
            {
                continue;
            }

            Vector3 targetDir = bot.transform.position - playerTransform.position;
            
            // 4950 is compared with the squared offset, so no square root is needed.
            if (targetDir.sqrMagnitude < 4950f)
            {
                // Red marks harmful aggressive creatures, yellow harmful passive ones and green
                // harmless ones; out-of-range markers stay transparent.
                if (bot.damage > 0)
                {
                    if (bot.agressive)
                    {
                        botColor[j].color = Color.red;
                    }
                    else
                    {
                        botColor[j].color = Color.yellow;
                    }
                }
                else
                {
                    botColor[j].color = Color.green;
                }
            }
            else
            {
                botColor[j].color = calpha;
            }


            // World x and z become the marker's local x and y, one world unit per local unit.
            radarObjects[j].transform.localPosition = new Vector3(targetDir.x, targetDir.z, 0);
            j++;
        }

        if (AddedNpc != null)
        {
            
            foreach (var npc in AddedNpc)
            {
                if (j >= botColor.Length) break;
                Vector3 targetDir = npc.position - playerTransform.position;
                if (targetDir.sqrMagnitude < 4950f)
                {
                    botColor[j].color = Color.green;
                }
                else
                {
                    botColor[j].color = calpha;
                }

                radarObjects[j].transform.localPosition = new Vector3(targetDir.x, targetDir.z, 0);
                j++;
            }
        }
    }

    /// <summary>
    /// Creates the list on first use; adding the same transform twice gives it two markers.
    /// </summary>
    public void AddToRadar(Transform tObj)
    {
        if(AddedNpc == null)
        {
            AddedNpc = new List<Transform>();
        }

        AddedNpc.Add(tObj);
    }
}
