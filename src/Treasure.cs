/*
 * Runs a chest, snapped to a tile, that opens while its key is held. A character touching the
 * chest makes the key show its arrow and stops the character; TreasureKey then calls
 * openTreasureNow or closeTreasureNow. When opening finishes, the item is freed, bounced and made
 * collectable while the chest fades out and destroys itself.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class Treasure : MonoBehaviour {
	
	/// <summary>
	/// Cleared in OnDestroy, so it is null once the chest is gone.
	/// </summary>
	public static Treasure myStaticTreasure;
	tk2dSpriteAnimator myAnimator;
	const string idle = "TreasureIdle";
	const string open = "TreasureOpen";
	const string close = "TreasureClose";
	bool opened;
	tk2dTileMap map;
	public GameObject treasureItem;
	public GameObject key;
	public AudioClip myClip;
	public TreasureKey myKey;

	void Awake() {
		myStaticTreasure = this;
		treasureItem.SetActive(false);
		key.SetActive(false);
		map = gameController.myGameController.mapData;
		 myAnimator = transform.GetComponent<tk2dSpriteAnimator>();
		int cellx = 0, celly = 0;
		map.GetTileAtPosition(transform.position, out cellx, out celly);
		// Snaps the chest to its tile's position, offset 1.6 right and 2.1 up;
		// gameController.myGameController must already be set.
		transform.position = new Vector3(map.GetTilePosition(cellx,celly).x + 1.6f,
		                                 map.GetTilePosition(cellx,celly).y + 2.1f,
		                                 transform.position.z);
	}


	// Use this for initialization
	void Start () {	
	}

	// Update is called once per frame
	void Update () {	
	}

	public void openTreasureNow() {
		myAnimator.Play(open); 
		key.SetActive(true);
		// Replacing the callback here and in closeTreasureNow means an open that a close cuts
		// short never reaches openComplete.
		myAnimator.AnimationCompleted = openComplete;
	}

	void OnTriggerEnter2D(Collider2D other) {
		if(transform.name == "Treasure" &&
		   other.transform.tag == "character" && 
		   other is BoxCollider2D && !opened) {
				myKey.genArrow();
				other.gameObject.SendMessage("stopWalking",gameObject);
		}
	}

	 void openComplete(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip) {
		opened = true;
		transform.collider2D.enabled = false;
		treasureItem.SetActive(true);
		treasureItem.transform.parent = transform.parent;
		treasureItem.collider2D.enabled = false;
		key.SetActive(false);
		GameObject.FindGameObjectWithTag("gameContoller").SendMessage("playFXSound",myClip,SendMessageOptions.DontRequireReceiver);
		// Two 0.25 s yoyo loops lift the item 2 units and back before its collider turns on;
		// reparenting above keeps the item when the chest is destroyed.
		HOTween.To(treasureItem.transform,0.25f,new TweenParms()
			.Prop("localPosition",Vector3.up * 2,true)
			.Ease(EaseType.EaseOutSine)
			.Loops(2,LoopType.Yoyo)
			.OnComplete(treasureArrived));

		HOTween.To(transform.GetComponent<tk2dSprite>(),0.5f,new TweenParms()
			.Prop("color",Color.clear)
			.Ease(EaseType.Linear)
			.OnComplete(treasureDisappear));
	}

	void treasureDisappear() {
		Destroy(gameObject);
	}

	void treasureArrived() {
		treasureItem.collider2D.enabled = true;
	}


	public void closeTreasureNow() {
		if(myAnimator.IsPlaying(open)) {
		myAnimator.Stop(); 
		}
		// The close clip begins at the frame index the open clip had reached.
		myAnimator.PlayFromFrame(close,myAnimator.CurrentFrame); 
		myAnimator.AnimationCompleted = closeComplete;
		key.SetActive(false);
	}
	
	 void closeComplete(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip) {
		myAnimator.Play(idle); 
	}

	void OnDestroy() {
		myStaticTreasure = null;
	}
}
