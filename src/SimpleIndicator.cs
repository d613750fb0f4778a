/*
 * Fades an indicator's back sprite in or out over anim_time seconds, and turns it each frame to
 * face the player camera around the vertical axis only.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimpleIndicator : MonoBehaviour {
	public SpriteRenderer sr_back;
	public float anim_time;

	protected bool inited = false;

	// Use this for initialization
	public virtual void Init () {
		if(inited) return;
		inited = true;
	}
	
	// Update is called once per frame
	public void Update () {
		transform.LookAt(PlayerController.Instance.camera.transform);
		// Keeping only the yaw from LookAt stops the indicator tilting when the camera is above or
		// below it.
		transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y, 0);
	}

	public void Show() {
		StartCoroutine("cr_Show");
	}

	public void Hide() {
		StartCoroutine("cr_Hide");
	}

	protected virtual IEnumerator cr_Show() {
		var col = Color.white;
		var time = 0.0f;
		while(time < anim_time) {
			yield return null;

			time += Time.deltaTime;
			// The last frame can overshoot, e.g. time 0.55 with anim_time 0.5 gives alpha 1.1.
			col.a = time / anim_time;
			sr_back.color = col;
		}
	}

	protected virtual IEnumerator cr_Hide() {
		var col = Color.white;
		var time = anim_time;
		while(time > 0f) {
			yield return null;

			time -= Time.deltaTime;
			col.a = time / anim_time;
			sr_back.color = col;
		}
	}
}
