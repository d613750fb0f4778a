/*
 * Moves a follower toward a target, first the player and then a "Mother" object once it enters
 * that trigger, and reports the mission complete after reaching her. Start sets the player as
 * target and starts a once-per-second range check that sets move_speed: player speed when farther
 * than Sqr_Range, zero when close. FixedUpdate turns the object toward the current target and
 * moves it forward by move_speed each physics step. Touching the mother switches the target, sets
 * TofindMother so the range check stops changing speed, and starts a per-frame distance check that
 * ends with a delayed task completion.
 */
using UnityEngine;
using System.Collections;
using Lib;

public class FollwingAnimals : MonoBehaviour {

    /// <summary>
    /// Sqr_Range is compared with a squared distance, so the default 16 means 4 world units.
    /// </summary>
    public float Sqr_Range = 16f, move_speed;
    public Animator anim;
    public bool out_of_range_;
    /// <summary>
    /// Setting this also drives the animator's "Walk" bool, so the animation follows the flag.
    /// </summary>
    public bool out_of_range { get { return out_of_range_; } set { out_of_range_ = value; anim.SetBool("Walk", out_of_range_); } }
    public float distance;
    public Transform target;
    private Quaternion target_rotation;
    public bool TofindMother;
    public float rotation_speed = 2f;

	private Transform myTransform;

    /// <summary>
    /// return myTransform
    /// </summary>
	public Transform MyTransform {
		get {
			if (myTransform == null) {
				// Cached on first access so later reads skip the component lookup.
				myTransform = GetComponent<Transform>();
			}
			return myTransform;
		}
	}
	/// <summary>
	///one operstor of get + set
	/// </summary>
	public Vector3 position {
		get {
			return MyTransform.position;
		}
		set {
			MyTransform.position = value;
		}
	}


    /// <summary>
    /// Start target - player, begin 
    /// </summary>
    private void Start()
    {
        // The target starts as the player; OnTriggerEnter replaces it with the mother.
        target = MainConroller.Instance.player.transform;
        StartCoroutine(cr_CheckRange());
        move_speed = MainConroller.Instance.player.base_speed * MainConroller.Instance.player.speed_multipler;
    }

    /// <summary>
    /// start corutin
    /// </summary>
    private IEnumerator cr_CheckRange()
    {
        var wfs = new WaitForSeconds(1f);
        while (true)
        {
            // The wait comes before each check, so the first check runs one second after Start.
            yield return wfs;
            if (!TofindMother)//если не мать
            {
                // Squared distance avoids a square root and matches the squared Sqr_Range.
                distance = (target.position - myTransform.position).sqrMagnitude;//distance to target
                if (distance > Sqr_Range)
                {
                    move_speed = MainConroller.Instance.player.base_speed * MainConroller.Instance.player.speed_multipler;
                    rotation_speed = 2f;
                }
                else
                {
                    move_speed = 0f;
                }
            }
        }
    }

    /// <summary>
        /// rotation and lookin target
        /// </summary>
	private void FixedUpdate()
    {
        // Slerp with t = fixedDeltaTime * rotation_speed turns a fraction of the way each step,
        // for example 0.02 * 2 = 0.04. A rotation_speed of 0 freezes turning.
        target_rotation = Quaternion.LookRotation(target.position-transform.position);
        transform.rotation = Quaternion.Slerp(transform.rotation, target_rotation, Time.fixedDeltaTime * rotation_speed);
        // Translate uses local space, so the object moves along the forward axis it has just
        // turned to.
        MyTransform.Translate(new Vector3(0, 0, move_speed * Time.fixedDeltaTime));
        // Caps height at 102 world units.
        if (position.y > 102)
            position = new Vector3(position.x, 102, position.z);
        }
    /// <summary>
        /// if we trigger mom, go to mommy
        /// </summary>
    void OnTriggerEnter(Collider coll)
    {
        if (coll.gameObject.CompareTag("Mother"))
        {
            TofindMother = true;
            rotation_speed = 2f;
            target = coll.transform;
            StopCoroutine(cr_CheckRange());
            StartCoroutine(cr_Check());
        }
        if (coll.gameObject.CompareTag("Player"))//if touching player, stop + off rottation
        {
            // Stops both movement and turning while touching the player; OnCollisionExit restores
            // the speed.
            move_speed = 0f;
            rotation_speed = 0f;
        }
    }

    /// <summary>
    /// if uncoliederd, return speed
    /// </summary>
    void OnCollisionExit(Collision coll)
    {
        if (coll.gameObject.CompareTag("Player"))
        {
            // This reads speed from PlayerController.Instance, not from MainConroller's player.
            move_speed = PlayerController.Instance.base_speed * PlayerController.Instance.speed_multipler;
        }
    }

    /// <summary>
    /// check distance
    /// </summary>
    private IEnumerator cr_Check()
    {
        Debug.Log("Check");
        // Loops until the squared distance is at most (move_speed / rotation_speed)^2 + 1. For
        // example, move_speed 4 and rotation_speed 2 give 5, so about 2.24 units.
        while ((target.position - transform.position).sqrMagnitude > ((move_speed / rotation_speed) * (move_speed / rotation_speed) + 1))
        {
            Debug.Log("Checking");
            yield return null;

        }
        yield return null;
        // The mission completes one second after arrival.
        Invoke("inv_Complete", 1);
    }

        /// <summary>
        /// task to finded mom completed
        /// </summary>
    private void inv_Complete()
    {
        Debug.Log("inv_Complete");
        MainConroller.Instance.task_controller.CompleteMission();
    }



    
}
