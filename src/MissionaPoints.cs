/*
 * Looks up child transforms by the number in their names and can move a chosen object onto one of
 * them. The indexer builds the table on first use, and instance finds the scene's component on
 * first use.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class MissionaPoints : MonoBehaviour
{
    public Dictionary<string, Transform> Points;

    public List<Transform> points;
    public static MissionaPoints _instance = null;
    public GameObject GO;
    public string Point = "1";

    public static MissionaPoints instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType <MissionaPoints>();
            }
            return _instance;

        }
    }
    [ContextMenu("Init")]

    void Init()
    {
        Points = new Dictionary<string, Transform>();
        points = new List<Transform>();

        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            // The key is the first run of digits, so a child named "Point12" maps to "12". Two
            // children with the same number make Add throw.
            string key = Regex.Match(child.name, "[0-9]+").Value;
            Points.Add(key, child);
            points.Add(child);


        }
        PrintDict();
    }
    [ContextMenu("Set tO point ")]
    public void SetToPoint()
    {
        if (Points == null)
        {
            Init();
        }
        if (GO)
        {
            // Point must be an existing key, because an unknown key gives null here.
            GO.transform.position = this[Point].position;
        }
    }

    void PrintDict()
    {
        string s = string.Empty;
        foreach (KeyValuePair<string, Transform> obj in Points)
        {
            s += string.Format("[{0}] = {1} \n", obj.Key, obj.Value);
        }
        Debug.Log(s);
    }
    public Transform this[string Key]
    {
        get
        {
            if (Points == null)
            {
                Init();
            }

            if (Points.ContainsKey(Key))
            {
                return Points[Key];

            }
            else
            {
                // Unknown keys give null rather than throwing.
                return null;
            }
        }

    }

    
}
