/*
 * Lets an ally pick an enemy and push away from other allies. Start finds the Player object,
 * records its start position and picks changeStand at random. While isAlly is set, the first
 * collider tagged Animal that stays in its trigger becomes enemy until any Animal leaves.
 * Collisions with objects tagged ally push it along the reversed impulse.
 */
using UnityEngine;

public class allyScript : MonoBehaviour
{
    public bool isAlly;
    public bool needFight;
    public int lvlNeed;

    public float turnSpeed;

    bool changeRot;
    bool changeStand;
    bool changeWalkRot;
    public Animation anim;

    GameObject pl;
    GameObject enemy;

    public float damage;
    Vector3 startPos;

    public Texture[] horseTexture;
    public SkinnedMeshRenderer mat;

    [SerializeField]
    public string[] stayAnims;

    public bool iFuckedWithYou;
    public bool iAmYourChild;

    public GameObject plane;


    private void Start()
    {
        pl = GameObject.Find("Player");

        startPos = transform.position;
        // The int overload excludes the upper bound, so t is 0 or 1 with even odds.
        int t = Random.Range(0, 2);
        if (t == 0)
        {
            changeStand = false;
        }
        if (t == 1)
        {
            changeStand = true;
        }

        // Also sets the flag declared just above and resets the scale to 1.
        if (iAmYourChild == true)
        {
            iFuckedWithYou = true;

            transform.localScale = new Vector3(1, 1, 1);
        }

    }

    // Update is called once per frame
    void Update()
    {

    }

   
   

    void OnCollisionEnter(Collision coll)
    {

        

        if (coll.gameObject.CompareTag("ally"))
        {

            // Pushes back with the reversed collision impulse so allies spread apart.
            this.GetComponent<Rigidbody>().AddForce(coll.impulse * -1);
        }


    }


    private void OnTriggerStay(Collider coll)
    {
        if (isAlly == false) return;

        if (coll.CompareTag("Animal"))
        {
            // Keeps the first enemy found rather than switching each frame.
            if (enemy == null)
            {
                enemy = coll.gameObject;
            }
        }

    }

    void OnTriggerExit(Collider coll)
    {
        if (isAlly == false) return;

        if (coll.CompareTag("Animal"))
        {
            // Any Animal leaving clears enemy, even one other than the one held.
            enemy = null;
        }

    }
}
