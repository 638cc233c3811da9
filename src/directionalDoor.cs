/*
 * Runs a tile-snapped conveyor door whose direction clip is passed to a character standing on it.
 * Awake snaps the door to its tile and adds it once to CharacterMgr's door list when tagged
 * "door". Start plays the clip for the current direction. OnTriggerStay2D and OnTriggerExit2D hold
 * one character at a time, and Update sends that character the animator every frame. beOpposite,
 * sent by oppsiteDirectionalDoorTrigger, reverses the direction and its clip.
 */
using UnityEngine;

public class directionalDoor : MonoBehaviour {
	
	public DoorDirection direction;
	public enum DoorDirection{
		Up,
		Down,
		Left,
		Right
	}
	
	private tk2dTileMap map;
	private tk2dSpriteAnimator selfAnimator;
	private NewCharacter.Direction characterDirection;
	private GameObject character;
	public AudioClip beltFX;
	// Use this for initialization
	void Awake () {
		selfAnimator = transform.GetComponent<tk2dSpriteAnimator>();
		map = gameController.myGameController.mapData;
		int mapX = 0;
		int mapY = 0;
		map.GetTileAtPosition(transform.position, out mapX, out mapY);
		transform.position = new Vector3(map.GetTilePosition(mapX,mapY).x + 1.6f,map.GetTilePosition(mapX,mapY).y + 1.6f,transform.position.z);
		
		if(gameObject.tag == "door")
		{
			if(!CharacterMgr.myCharacterMgr.allDoor.Contains(gameObject))
			{
				CharacterMgr.myCharacterMgr.allDoor.Add(gameObject);
			}
		}
	}
	
	void Start () {
		switch(direction)
		{
		case DoorDirection.Up:
			selfAnimator.Play("Up");
			break;
		case DoorDirection.Down:
			selfAnimator.Play("Down");
			break;
		case DoorDirection.Left:
			selfAnimator.Play("Left");
			break;
		case DoorDirection.Right:
			selfAnimator.Play("Right");
			break;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(character != null)
		{
			// Sent every frame while a character is held, so the character always sees the current
			// clip, even right after beOpposite. A missing receiver is ignored.
			character.SendMessage("directionalDoor",selfAnimator,SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void OnTriggerEnter2D(Collider2D other) {
	}
	
	/// <summary>
	/// Swaps each direction for its opposite and plays the matching clip, so state and animation
	/// stay in step.
	/// </summary>
	void beOpposite()
	{
		switch(direction)
		{
		case DoorDirection.Up:
			direction = DoorDirection.Down;
			selfAnimator.Play("Down");
			break;
		case DoorDirection.Down:
			direction = DoorDirection.Up;
			selfAnimator.Play("Up");
			break;
		case DoorDirection.Left:
			direction = DoorDirection.Right;
			selfAnimator.Play("Right");
			break;
		case DoorDirection.Right:
			direction = DoorDirection.Left;
			selfAnimator.Play("Left");
			break;
		}
	}
	
	void OnTriggerStay2D(Collider2D other) {
		if(other.transform.tag == "character" && other is BoxCollider2D)
		{
			// A character is captured only within 1.5 units of the door centre. The null check
			// limits the belt sound to once per capture and ignores a second character.
			if(Vector2.Distance(transform.position,other.transform.position) < 1.5f)
			{
				if(character == null)
				{
					gameController.myGameController.playFXSound(beltFX);
					character = other.gameObject;
				}
			}
		}
	}
	
	void OnTriggerExit2D(Collider2D other) {
		if(other.transform.tag == "character" && other is BoxCollider2D)
		{
			if(character != null)
			{
				// Only the held character's exit releases the door.
				if(other.gameObject == character)
				{
					character = null;
				}
			}
		}
	}
}
