/*
 * Each frame moves its object to the average world position of the non-null entries in Points, and
 * leaves it where it is when none are left.
 */
using System.Collections.Generic;
using UnityEngine;

// Keeps itself at the middle of its Points.
public class Center : MonoBehaviour
{
    public List<Transform> Points;

    void Update()
    {
        Vector3 sum = Vector3.zero;
        int count = 0;
        foreach (Transform point in Points)
        {
            if (point == null) continue;
            sum += point.position;
            count++;
        }
        if (count > 0)
            transform.position = sum / count;
    }
}
