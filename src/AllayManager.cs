/*
 * Holds an array of ally objects and a start point; death waits 1.3 seconds, then moves every ally
 * in allys to StartPos.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AllayManager : MonoBehaviour
{
    private GameObject[] allys;
    public Transform StartPos;

    public GameObject hChild;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator death()
    {
        yield return new WaitForSeconds(1.3f);

        foreach (GameObject ally in allys)
        {
            ally.transform.position = StartPos.position;

        }

    }
}
