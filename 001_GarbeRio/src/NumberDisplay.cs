/*
 * Shows an integer on the object's SpriteText and counts it step by step toward a target.
 * SetNumber jumps straight to a value, while ChangeBy and ChangeTo move only the target. Each of
 * these calls restarts the single AnimateChange coroutine, and all of them are ignored while the
 * object is inactive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class NumberDisplay: MonoBehaviour
{
	
	private int number = 0;
	private int target = 0;
	private SpriteText text;
	public float timeBetweenTicks;
	
	public string replaceZeroWith;

	private Action<int> changeDelegate;

	private bool forceUpdate = false;

	private string appended = string.Empty;

	public void SetChangeNotifyDelegate(Action<int> del) {
		changeDelegate = del;
	}

	public void SetAppendedText(string text) {
		appended = text;
	}
	
	// aNumber is the number to be displayed
	public void SetNumber(int aNumber) {

		if(gameObject.active == false) {
			return;
		}

		number = aNumber;
		target = aNumber;
		forceUpdate = true;

		StopAllCoroutines ();
		StartCoroutine(AnimateChange());				
	}
	
	public void ChangeBy(int delta) {
		if(gameObject.active == false) {
			return;
		}

		target += delta;

		StopAllCoroutines ();
		StartCoroutine(AnimateChange());				
	}
	
	public void ChangeTo(int aNumber) {
		if(gameObject == null || gameObject.active == false) {
			return;
		}

		target = aNumber;
		
		StopAllCoroutines ();
		StartCoroutine(AnimateChange());				
	}
	
	private IEnumerator AnimateChange() {
		// Wait until UI fidgeting has stopped before actually starting to animate
		yield return new WaitForEndOfFrame();

		// forceUpdate makes SetNumber redraw once even though number already equals target.
		while(number != target || forceUpdate) {
			if(MainGameUIController.Instance != null && MainGameUIController.Instance.OngoingFight) {
				yield return new WaitForSeconds(1);
			} else {
				int sign;
				if(target >= number ) {
					sign = 1;
				} else {
					sign = -1;
				}

				int oldNumber = number;

				// Each tick steps by the largest of 10000, 1000, 100 or 10 that the gap exceeds,
				// else by 1. From 250 toward 0 the values run 150, 50, 40, 30, 20, 10, 9 and on
				// down to 0.
				if (Mathf.Abs(target - number) > 10000) {
					number += 10000 * sign;
				} else if (Mathf.Abs(target - number) > 1000) {
					number += 1000 * sign;
				} else if (Mathf.Abs(target - number) > 100) {
					number += 100 * sign;
				} else if (Mathf.Abs(target - number) > 10) {
					number += 10 * sign;
				} else if (Mathf.Abs(target - number) != 0) {
					number += sign;
				}

				// The delegate gets the direction, +1 or -1, once for each tick that changed the
				// number.
				if(oldNumber != number && changeDelegate != null) {
					changeDelegate(sign);
				}

				// replaceZeroWith is shown on its own, without the appended text.
				if (number == 0 && replaceZeroWith != null && replaceZeroWith != string.Empty) {
					text.Text = replaceZeroWith;
				} else if (number > 9999){
					text.Text = number.ToString("### ### ##0") + this.appended;
				} else {
					text.Text = number.ToString() + this.appended;
				}

				forceUpdate = false;

				yield return new WaitForSeconds(timeBetweenTicks);
			}
		}
	}
	
	public void Destroy() {
		GameObject.Destroy(gameObject);
	}
	
	private void Start() {
		text = this.gameObject.GetComponent<SpriteText>();
		text.Text = number.ToString() + this.appended;
	}
}
