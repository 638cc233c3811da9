/*
 * Runs a tile-snapped door that opens for a character, carries it through and closes again. The
 * door steps through idle, open, openIdle and back to idle. openDoorNow starts opening, the
 * open-complete callback moves to openIdle and tells the character to continue, and a close clip
 * ends in the close-complete callback, which returns to idle. The trigger callbacks note the
 * direction the character entered with and capture the character once the door is open. An idle
 * captured character is nudged onward in that direction. Leaving the trigger, CloseDoor, or losing
 * the character starts the close.
 */
using UnityEngine;

public class door : MonoBehaviour {
	
	/// <summary>
	/// HighLight only shows the highlight when the size it is given equals this value.
	/// </summary>
	public int allowSize;
	private gameController gameControllerScript;
	public Action action;
	public enum Action{
		idle,
		open,
		openIdle,
		close
	}
	
	private tk2dSpriteAnimator animationScript;
	public GameObject character;
	public AudioClip openFX;
	public AudioClip closeFX;
	private tk2dTileMap map;
	/// <summary>
	/// Set when a character is captured in openIdle, so only one capture happens.
	/// </summary>
	private bool inChar = false;
	
	private NewCharacter.Direction characterDirection;
	void Awake () {
		map = gameController.myGameController.mapData;
		
		int mapX = 0;
		int mapY = 0;
		
		animationScript = gameObject.GetComponent<tk2dSpriteAnimator>();
		map.GetTileAtPosition(transform.position, out mapX, out mapY);
		
		transform.position = new Vector3(map.GetTilePosition(mapX,mapY).x + 1.6f,map.GetTilePosition(mapX,mapY).y + 1.6f,transform.position.z);
		action = Action.idle;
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
	
	void Update () {
		if(character == null)
		{
			if(action != Action.idle)
			{
				if(!animationScript.IsPlaying("Close"))
				{
					animationScript.Play("Close");
					gameController.myGameController.playFXSound(closeFX);
					// The IsPlaying check starts the close clip and sound only once instead of
					// every frame. Assigning AnimationCompleted replaces any earlier callback, so
					// only the close-complete handler runs.
					animationScript.AnimationCompleted = doorCloseCompletely;
				}
			}
		}
	}
	
	void OnTriggerEnter2D(Collider2D other) {
		if(other.transform.tag == "character" && other is BoxCollider2D)
		{
			// Records the direction at the character's current step of directionList when it
			// enters. This is the direction it is later pushed on through the door.
			characterDirection = other.GetComponent<NewCharacter>().directionList[other.GetComponent<NewCharacter>().step];
		}
		if(other.transform.tag == "character" && other is BoxCollider2D)
		{
			// Tells the character it has reached this door. The character can then answer with
			// openDoorNow.
			other.gameObject.SendMessage("hitDoor",gameObject);
		}
	}
	
	void OnTriggerStay2D(Collider2D other)
	{
		if(other.transform.tag == "character" && other is BoxCollider2D)
		{
			if(action == Action.openIdle && !inChar)
			{
				// Capture needs the door fully open (openIdle) and the character within 2 units.
				if(Vector3.Distance(transform.position,other.transform.position) < 2f)
				{
					character = other.transform.gameObject;
					inChar = true;
				}
			}
		}
		
		if(other.tag == "character" && inChar)
		{
			if(Vector3.Distance(transform.position,other.transform.position) < 1.5f)
			{
				if(other.gameObject == character)
				{
					// If the captured character stops within 1.5 units of the door, the recorded
					// direction is appended and it is set walking again, so it continues through
					// in the same direction.
					if(other.GetComponent<NewCharacter>().action == NewCharacter.Action.idle)
					{
						other.GetComponent<NewCharacter>().directionList.Add(characterDirection);
						other.GetComponent<NewCharacter>().action = NewCharacter.Action.walk;
					}
				}
			}
		}
	}
	
	void OnTriggerExit2D(Collider2D other) {
		if(other.tag == "character" && character != null)
		{
			if(character == other.gameObject)
			{
				if(other is BoxCollider2D && action == Action.openIdle)
				{
					// The character is told it has passed before the close begins, and the door
					// then releases it.
					character.SendMessage("passThroughDoor",SendMessageOptions.DontRequireReceiver);
					
					animationScript.Play("Close");
					gameController.myGameController.playFXSound(closeFX);
					animationScript.AnimationCompleted = doorCloseCompletely;
					character = null;
				}
			}
		}
	}
	
	/// <summary>
	/// Starts a close from outside. Any held character is told it has passed. The clip plays only
	/// if the door is not already idle, and the door always releases its character.
	/// </summary>
	void CloseDoor()
	{
		if(character != null)
		{
			character.SendMessage("passThroughDoor",SendMessageOptions.DontRequireReceiver);	
		}
		
		if(action != Action.idle)
		{
			animationScript.Play("Close");
			gameController.myGameController.playFXSound(closeFX);
			animationScript.AnimationCompleted = doorCloseCompletely;
			
		}
		character = null;
	}
	
	void doorCloseCompletely(tk2dSpriteAnimator sprite,tk2dSpriteAnimationClip clip)
	{
		action = Action.idle;
		// A closed door goes back to the NotEffectByLight layer. openDoorNow moves it to Default
		// while it is opening and open.
		gameObject.layer = LayerMask.NameToLayer("NotEffectByLight");
		animationScript.Play("Idle");
	}
	
	void openDoorNow(GameObject thisCharacter)
	{
		action = Action.open;
		character = thisCharacter;
		animationScript.Play("Open");
		gameController.myGameController.playFXSound(openFX);
		gameObject.layer = LayerMask.NameToLayer("Default");
		animationScript.AnimationCompleted = doorOpenCompletely;
	}
	
	void HighLight(int matchSize)
	{
		if(action == Action.idle)
		{
			if(matchSize == allowSize)
			{
				animationScript.Play("Highlight");
			}
		}
	}
	
	void disableHighLight()
	{
		if(action == Action.idle)
		{
			animationScript.Play("Idle");
		}
	}
	
	void doorOpenCompletely(tk2dSpriteAnimator sprite,tk2dSpriteAnimationClip clip)
	{
		action = Action.openIdle;
		// Sent without DontRequireReceiver, so the character object must have a continueToWalk
		// handler.
		character.SendMessage("continueToWalk");
	}
}
