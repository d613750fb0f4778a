/*
 * Marks the target zone of the current mission with a trigger sphere and an arrow pointing at it.
 * positions, radiuses and special_names are indexed by mission id. correct_zone tells whether the
 * player is inside, and OnZoneReached fires on entry.
 */
using UnityEngine;

public class TaskAuxScript : MonoBehaviour
{
    public Transform arrow;
    public bool correct_zone;

    public Transform[] positions;
    public float[] radiuses;
    public string[] special_names;

    public event System.Action OnZoneReached;

    int ID;

    Vector3 tmpVect3 = new Vector3();
    public void SetMission(int id)
    {
        ID = id;
        // A radius of 0 means the mission has no zone: the trigger is disabled, the player counts
        // as already in place, and the arrow is hidden.
        if (radiuses[id] == 0)
        {
            GetComponent<SphereCollider>().enabled = false;
            correct_zone = true;
            arrow.gameObject.SetActive(false);
            return;
        }

        GetComponent<SphereCollider>().enabled = true;

        transform.position = positions[id].position;
        GetComponent<SphereCollider>().radius = radiuses[id];

        correct_zone = false;
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.tag != "Player")
            return;

        correct_zone = true;

        if (OnZoneReached != null)
            OnZoneReached();
    }
    void OnTriggerExit(Collider col)
    {
        if (col.tag != "Player")
            return;

        correct_zone = false;
    }
    void Update()
    {
        if (radiuses[ID] == 0)
            return;

        // Aims at the zone, then forces the x angle to 60 so the arrow keeps a fixed tilt.
        arrow.LookAt(transform);
        tmpVect3 = arrow.eulerAngles;
        tmpVect3.x = 60;
        arrow.eulerAngles = tmpVect3;
    }

    //Debug stuff
    public void DebugActivateTask(int id)
    {
        // Works like SetMission but also prints the entry, and always moves and enables the zone,
        // even with radius 0. ID is left unchanged, so Update still follows the previous mission.
        print(string.Format("ID: {0}, Position: {1}, Radius: {2}, Special: {3}", id, radiuses[id] == 0 ? "-" : positions[id].position.ToString(),
            radiuses[id] == 0 ? "-" : radiuses[id].ToString(), special_names[id]));

        GetComponent<SphereCollider>().enabled = true;
        transform.position = positions[id].position;
        GetComponent<SphereCollider>().radius = radiuses[id];
        correct_zone = false;
    }

}
