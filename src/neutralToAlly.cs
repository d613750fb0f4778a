/*
 * While timer is positive, Update counts it down and keeps this object's SphereCollider off, then
 * turns it back on once timer runs out. Leaving the trigger of an object tagged neutral, ally or
 * misGiver clears the held ally references and hides btnGetAlly.
 */
using UnityEngine;


public class neutralToAlly : MonoBehaviour
{
    public Sprite herd_sprite;
    public Sprite baby_sprite;
    public GameObject btnGetAlly;
    GameObject ally;
    GameObject allyLover;
    GameObject misObj;
    float timer;
    public GameObject plGm;
    public GameObject hChild;
    

    public GameObject textLvl;
    public Transform parent;
    public StatisticBox box;
    // Start is called before the first frame update
    void Start()
    {


    }

    // Update is called once per frame
    void Update()
    {
        // With the collider off no trigger events arrive; the else branch turns it back on only
        // once, not every frame.
        if(timer > 0)
        {
            timer -= Time.deltaTime;
            GetComponent<SphereCollider>().enabled = false;
        }else if (!GetComponent<SphereCollider>().enabled)
        {
            GetComponent<SphereCollider>().enabled = true;
        }

    }

   
    private void OnTriggerEnter(Collider coll)
    {


        
    }

    /// <summary>
    /// All three tags give the same reset, so the button hides whichever kind of creature was left.
    /// </summary>
    private void OnTriggerExit(Collider coll)
    {
        if (coll.CompareTag("neutral"))
        {
            
            ally = null;
            misObj = null;
            allyLover = null;
            btnGetAlly.SetActive(false);

        }

        if (coll.CompareTag("ally"))
        {


            ally = null;
            misObj = null;
            allyLover = null;
            btnGetAlly.SetActive(false);


        }

        if (coll.CompareTag("misGiver"))
        {


            ally = null;
            misObj = null;
            allyLover = null;
            btnGetAlly.SetActive(false);


        }
    }


    public void GetOverHere()
    {
        

    }


    

}
