/*
 * Steers a transform toward target each physics step. It eases its yaw toward target at
 * rotation_speed and shifts along the normalized offset by speed per second. target must be set
 * before the first FixedUpdate.
 */
using UnityEngine;

public class NPCDance : MonoBehaviour {

    public float speed;
    public float rotation_speed;
    Quaternion target_rotation;
    public string Key;
    public Transform target;

    Transform myTransform;

    public Transform MyTransform {
		get {
			if (myTransform == null) {
				myTransform = GetComponent<Transform> ();
            }
			return myTransform;
        }
    }

    void Start(){
    }
    void FixedUpdate() {

		target_rotation = Quaternion.LookRotation(target.position - MyTransform.position);
		target_rotation = Quaternion.Euler(0, target_rotation.eulerAngles.y, 0);
		MyTransform.rotation = Quaternion.Slerp(MyTransform.rotation, target_rotation, Time.fixedDeltaTime * rotation_speed);
		MyTransform.rotation = Quaternion.Euler(0, MyTransform.eulerAngles.y, 0);
		
			
		float step = speed * Time.fixedDeltaTime;
		Vector3 dir= (target.position-MyTransform.position).normalized;
		MyTransform.Translate(dir * step, Space.World);
    }
}
