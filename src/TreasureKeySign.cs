/*
 * Draws a 4 second progress bar over a spinning background and destroys itself once full; enabling
 * or disabling restarts it from empty.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class TreasureKeySign : MonoBehaviour {
	public Transform bg;
	public Transform bar;

	float currentTime;
	float totalTime = 4;

// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if(transform.parent != null) {
			transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);
		}
		bg.Rotate(-Vector3.forward * Time.deltaTime * 15);
		// currentTime grows inside the clamp; at 2 s the bar's x scale is 0.5 while y and z stay
		// 1.
		bar.localScale = Vector3.right * Mathf.Lerp(0,1,Mathf.Clamp(currentTime +=Time.deltaTime,0,totalTime) / totalTime) + Vector3.up + Vector3.forward;
		if(currentTime >=totalTime) {
		Destroy (gameObject);
		}
	}

	void OnEnable() {
	bar.localScale = Vector3.up + Vector3.forward;
	currentTime = 0;
	}

	void OnDisable() {
		bar.localScale = Vector3.up + Vector3.forward;
		currentTime =0;
	}
}
