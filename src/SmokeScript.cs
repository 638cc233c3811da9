using UnityEngine;

public class SmokeScript : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// The object removes itself once its particle system has stopped.
		if(!particleSystem.isPlaying)
			Destroy(this.gameObject);
	
	}
}
