/*
 * Play restarts a coroutine that circles this object around Center at Center's height, at
 * angular_speed degrees per second of scaled time, from its current bearing; the radius is its
 * present horizontal distance, or radius when that is 1 or less.
 */
using System.Collections;
using UnityEngine;

// The point that a Reach mission's shoal (NPCDance) swims after: it circles Center.
public class ShoalTarget : MonoBehaviour
{
    public Transform Center;
    public float radius = 20;
    public float angular_speed = 20;

    public void Play()
    {
        StopAllCoroutines();
        StartCoroutine(cr_Circle());
    }

    IEnumerator cr_Circle()
    {
        Vector3 offset = transform.position - Center.position;
        offset.y = 0;
        float r = offset.magnitude > 1 ? offset.magnitude : radius;
        float angle = Mathf.Atan2(offset.z, offset.x) * Mathf.Rad2Deg;
        while (true)
        {
            angle += angular_speed * Time.deltaTime;
            float rad = angle * Mathf.Deg2Rad;
            transform.position = Center.position + new Vector3(Mathf.Cos(rad), 0, Mathf.Sin(rad)) * r;
            yield return null;
        }
    }
}
