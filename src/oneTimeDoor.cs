/*
 * Runs a door that starts open, lets one character pass and then stays closed for good. A
 * character within 2 units is captured while the door is open. Once that character leaves or is
 * cleared, Update plays the close clip, and its completion sets close. After that the door stops
 * any character that enters. Update also keeps the layer in step with close every frame.
 */
using UnityEngine;

public class oneTimeDoor : MonoBehaviour {
	public bool close;
	/// <summary>
	/// The field starts at openIdle, the enum's first value, unless it is set in the inspector.
	/// </summary>
	public Action action;
	public enum Action{
		openIdle,
		close
	}
	
	private tk2dSpriteAnimator animationScript;
	public GameObject character;
	private bool inChar = false;
	
	private tk2dTileMap map;
	
	private NewCharacter.Direction characterDirection;
	
	public AudioClip closeFX;
	
	void Awake () {
		map = gameController.myGameController.mapData;
		animationScript = gameObject.GetComponent<tk2dSpriteAnimator>();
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
	}
	
	void Update () {
		if(close)
		{
			gameObject.layer = LayerMask.NameToLayer("Default");
		}
		else
		{
			gameObject.layer = LayerMask.NameToLayer("NotEffectByLight");
		}
		// inChar is never cleared, so once any captured character is gone the door moves to close
		// for good.
		if(inChar)
		{
			if(character == null)
			{
				action = Action.close;
			}
		}
		// The clip starts only if it is not already playing and the door is not yet closed, so it
		// runs once.
		if(action == Action.close && !animationScript.IsPlaying("Close"))
		{
			if(!close)
			{
				animationScript.Play("Close");
				animationScript.AnimationCompleted = closeComplete;
				gameController.myGameController.playFXSound(closeFX);
			}
		}
	}
	
	void OnTriggerStay2D(Collider2D other) {
		if(other.transform.tag == "character" && other is BoxCollider2D)
		{
			if(action == Action.openIdle && !inChar)
			{
				if(Vector3.Distance(transform.position,other.transform.position) < 2f)
				{
					character = other.transform.gameObject;
					inChar = true;
				}
			}
		}
		
		// Same push as on the two-way door: an idle captured character within 1.5 units gets the
		// recorded direction appended and is set walking again.
		if(other.tag == "character" && inChar)
		{
			if(Vector3.Distance(transform.position,other.transform.position) < 1.5f)
			{
				if(other.gameObject == character)
				{
					if(other.GetComponent<NewCharacter>().action == NewCharacter.Action.idle)
					{
						other.GetComponent<NewCharacter>().directionList.Add(characterDirection);
						other.GetComponent<NewCharacter>().action = NewCharacter.Action.walk;
					}
				}
			}
		}
	}
	
	void OnTriggerEnter2D(Collider2D other) {
		if(other.transform.tag == "character" && other is BoxCollider2D)
		{
			characterDirection = other.GetComponent<NewCharacter>().directionList[other.GetComponent<NewCharacter>().step];
		}
		if(other.transform.tag == "character" && other is BoxCollider2D)
		{
			// A character entering while the door is closing or closed is told to stop walking. A
			// missing receiver is ignored.
			if(animationScript.IsPlaying("Close") || close)
			{
				other.transform.gameObject.SendMessage("stopWalking",SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	void closeComplete(tk2dSpriteAnimator sprite,tk2dSpriteAnimationClip clip){
		// Marks the door closed for good and drops the captured character.
		close = true;
		character = null;
	}
	
	void OnTriggerExit2D(Collider2D other) {
		if(other.tag == "character" && other is BoxCollider2D)
		{
			if(inChar && other.transform.gameObject == character)
			{
				character = null;
			}
		}
	}
}
