/*
 * Collectable item freed by an opened chest; when a character's box collider touches it, it
 * reports the find and a sound to the game controller, then destroys itself.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class TreasureItem : MonoBehaviour {
	public AudioClip myClip;
	// Use this for initialization
	void Start () {		
	}
	
	// Update is called once per frame
	void Update () {	
	}

	void OnTriggerEnter2D(Collider2D other) {
		if(other.transform.tag == "character" && other is BoxCollider2D) {
			gameController.myGameController.gameObject.SendMessage("gotTreasure",SendMessageOptions.DontRequireReceiver);
			gameController.myGameController.gameObject.SendMessage("playFXSound",myClip,SendMessageOptions.DontRequireReceiver);
			transform.GetChild(0).gameObject.SetActive(true);
			// Detaching the child first keeps it alive after the item is destroyed.
			transform.GetChild(0).parent = null;
			Destroy(gameObject);
		}
	}
}
