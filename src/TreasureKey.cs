/*
 * Runs the key that opens a chest while a character stands on it. Coming within 1.5 units opens
 * the chest and starts a 4 second countdown in Update; leaving before it runs out resets the
 * countdown and closes the chest. When the countdown passes zero, the key becomes unlocked, logs
 * analytics and sends treasureOut to the game controller. genArrow adds a pulsing pointer, which
 * is removed when the key is pressed or the chest is gone.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class TreasureKey : MonoBehaviour {
	tk2dSprite keySprite;
	public Treasure myTreasure;
	GameObject activeObj;
	tk2dTileMap map;
	bool unlocked;
	/// <summary>
	/// Seconds a character must stay on the key; reset to 4 when it leaves early.
	/// </summary>
	float counter = 4;
	/// <summary>
	/// Guards OnTriggerStay2D, which fires every frame of contact, so the press runs once per
	/// entry.
	/// </summary>
	bool inside;
	public AudioClip myClip;
	
	GameObject treasureArrowPrefab;
	GameObject treasureArrow;

	void Awake() {
		map = gameController.myGameController.mapData;
		keySprite = transform.GetComponent<tk2dSprite>();
		int cellx = 0, celly = 0;
		map.GetTileAtPosition(transform.position, out cellx, out celly);
		transform.position = new Vector3(map.GetTilePosition(cellx,celly).x + 1.6f,
		                                 map.GetTilePosition(cellx,celly).y + 1.6f,
		                                 transform.position.z);
		if(myTreasure == null) {
			myTreasure = FindObjectOfType<Treasure>();
		}
	}
	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {	
		if(activeObj != null && counter > 0 && !unlocked) {
			counter -= Time.deltaTime;
			// Checks for below zero, so with 0.3 s left and a 0.5 s frame the counter reaches -0.2
			// and finishes.
			if(counter < 0) {
				keySprite.SetSprite(keySprite.GetSpriteIdByName("key_btn_finish"));
				GameAnalytic.treasureOut(gameController.myGameController.googleAnalytics,Application.loadedLevelName);
				
				gameController.myGameController.gameObject.SendMessage("treasureOut",SendMessageOptions.DontRequireReceiver);
				unlocked = true;
				activeObj = null;
			}
		}
		
		// Unity reports a destroyed chest as null, so the arrow goes with it.
		if(myTreasure == null && treasureArrow != null && treasureArrow.gameObject.activeInHierarchy) {
			Destroy(treasureArrow.gameObject);
			treasureArrow = null;
		}
	}

	public void genArrow() {
		if(treasureArrow == null) {
			treasureArrow = Instantiate(Resources.Load("TreasureArrow")) as GameObject;
			treasureArrow.transform.parent = transform;
			treasureArrow.transform.localPosition = Vector3.forward * -5;
			// Loops(-1) repeats forever: each second the arrow fades to clear or back and bobs 2
			// units.
			HOTween.To(treasureArrow.GetComponent<SpriteRenderer>(),1,new TweenParms()
				.Prop("color",Color.clear)
				.Ease(EaseType.Linear)
				.Loops(-1,LoopType.Yoyo));
			HOTween.To(treasureArrow.transform,1,new TweenParms()
				.Prop("localPosition",Vector3.up * 2,true)
				.Ease(EaseType.Linear)
				.Loops(-1,LoopType.Yoyo));
		}
	}

	void OnTriggerStay2D(Collider2D other) {
		if(other.transform.tag == "character" && other is BoxCollider2D &&
		   Vector2.Distance(other.transform.position,transform.position) < 1.5f &&
		   !inside && !unlocked) {
				activeObj = other.gameObject ;
				inside = true;
				if(other.gameObject != null && !unlocked) {
					other.gameObject.SendMessage("KeyGen",SendMessageOptions.DontRequireReceiver);
				}

				if(treasureArrow != null) {
					Destroy(treasureArrow.gameObject);
				}
				gameController.myGameController.gameObject.SendMessage("playFXSound",myClip,SendMessageOptions.DontRequireReceiver);
				keySprite.SetSprite(keySprite.GetSpriteIdByName("key_btn_press"));
				if(myTreasure != null) {
					myTreasure.openTreasureNow();
				}
		}
	}

	void OnTriggerExit2D(Collider2D other) {
		if(other.transform.tag == "character" && other is BoxCollider2D &&
		   activeObj != null && activeObj == other.gameObject && inside && !unlocked) {
			activeObj = null;
			inside = false;
			other.gameObject.SendMessage("deKey",SendMessageOptions.DontRequireReceiver);
			if(counter >0) {
				counter = 4;
				keySprite.SetSprite(keySprite.GetSpriteIdByName("key_btn"));
				if(myTreasure != null) {
					myTreasure.closeTreasureNow();
				}
			}
			gameObject.SetActive(true);
		}
	}
}
