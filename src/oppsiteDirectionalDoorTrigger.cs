/*
 * Runs a floor switch that reverses every door in directionalDoors each time a character walks
 * over it. It tags itself "door", snaps to its tile and adds itself once to CharacterMgr's door
 * list. OnTriggerStay2D arms the switch when a character comes within 1.5 units. The flip happens
 * in OnTriggerExit2D when that same character leaves, so one pass over the switch gives one flip,
 * a sound and a toggle between the Trigger and Reset clips.
 */
using UnityEngine;

public class oppsiteDirectionalDoorTrigger : MonoBehaviour {

	public GameObject[] directionalDoors;
	
	private bool trigger;
	private GameObject character;
	
	private tk2dTileMap map;
	private tk2dSpriteAnimator selfAnimator;
	private int clipIndex = 0;
	public AudioClip swtichFX;
	
	// Use this for initialization
	void Awake () {
		selfAnimator = transform.GetComponent<tk2dSpriteAnimator>();
		map = gameController.myGameController.mapData;
		int mapX = 0;
		int mapY = 0;
		map.GetTileAtPosition(transform.position, out mapX, out mapY);
		transform.position = new Vector3(map.GetTilePosition(mapX,mapY).x + 1.6f,map.GetTilePosition(mapX,mapY).y + 1.6f,transform.position.z);
		// The tag is forced here, so the switch always joins the door list whatever tag it was
		// given.
		gameObject.tag = "door";
		if(gameObject.tag == "door")
		{
			if(!CharacterMgr.myCharacterMgr.allDoor.Contains(gameObject))
			{
				CharacterMgr.myCharacterMgr.allDoor.Add(gameObject);
			}
		}
	}
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnTriggerStay2D(Collider2D other) {
		// Any character-tagged collider can arm the switch, and only the first one to arm it is
		// held.
		if(other.tag == "character")
		{
			if(!trigger)
			{
				if(Vector2.Distance(other.transform.position,transform.position) < 1.5f)
				{
					trigger = true;
					character = other.gameObject;
				}
			}
		}
	}
	
	void OnTriggerExit2D(Collider2D other) {
		if(trigger)
		{
			if(other.gameObject == character)
			{
				trigger = false;
				character = null;
				// clipIndex alternates the Trigger and Reset clips: 0 plays Trigger, 1 plays Reset.
				if(clipIndex == 0)
				{
					selfAnimator.Play("Trigger");
					clipIndex = 1;
				}
				else
				{
					selfAnimator.Play("Reset");
					clipIndex = 0;
				}
				gameController.myGameController.playFXSound(swtichFX);
				for(int i = 0;i < directionalDoors.Length;i++)
				{
					// Each listed door gets beOpposite. Objects without that handler ignore it.
					directionalDoors[i].SendMessage("beOpposite",SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}
