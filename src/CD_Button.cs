/*
 * Greys out a button for a set time while a radial fill drains from full to empty. Init sets the
 * duration and must come before StartCD.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CD_Button : MonoBehaviour {
	public Button button;
	public Image fill;

	float time;
	public void Init(float cd) {
		time = cd;
	}
	
	public void StartCD() {
		button.interactable = false;
		fill.enabled = true;
		fill.fillAmount = 1;
		StartCoroutine("cr_Timer");
	}
	
	IEnumerator cr_Timer() {
		float t = time;
		while(t>0) {
			yield return null;
			t-= Time.deltaTime;
			fill.fillAmount = t/time;
		}
		button.interactable = true;
		fill.enabled = false;
	}
}
