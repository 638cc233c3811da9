/// <summary>
/// Makes the doors under one parent take turns being open. Awake snaps each door to its tile and
/// registers it in the parent's ABSetDoorMaster list, adding that component if it is missing; doors
/// tagged "door" also go into the character manager's door list. Start reads the highest id among
/// the siblings, opens door 1 and locks the rest. When a character passes through an open door and
/// leaves it, the door closes and sends unlockNext to every sibling, which opens the next id in the
/// cycle. Update sets the layer to match the locked flag.
/// </summary>
public class ABSetDoor : UnityEngine.MonoBehaviour {
	public UnityEngine.AudioClip fx;
	
	public int id = 1;
	
	public bool locked;
	
	private bool passChar;
	
	private int maxID;
	
	private tk2dTileMap map;
	
	private NewCharacter.Direction characterDirection;

	private void Awake ()
	{
		this.map = gameController.myGameController.mapData;
		int x = 0;
		int y = 0;
		this.map.GetTileAtPosition(this.transform.position, out x, out y);
		// Moves the door 1.6 units along both x and y from the origin of the tile it sits on.
		this.transform.position = new UnityEngine.Vector3(this.map.GetTilePosition(x, y).x + 1.6f, this.map.GetTilePosition(x, y).y + 1.6f, this.transform.position.z);
		if (this.transform.parent.transform.GetComponent<ABSetDoorMaster>() == null)
		{
			this.transform.parent.transform.gameObject.AddComponent<ABSetDoorMaster>();
		}
		if (this.transform.parent.transform.GetComponent<ABSetDoorMaster>() != null)
		{
			this.transform.parent.transform.GetComponent<ABSetDoorMaster>().doorMaster.Add(this.gameObject);
		}
		if (this.gameObject.tag == "door" && !CharacterMgr.myCharacterMgr.allDoor.Contains(this.gameObject))
		{
			CharacterMgr.myCharacterMgr.allDoor.Add(this.gameObject);
		}
	}

	private void Start ()
	{
		// Reads the sibling list that each door's Awake filled in.
		for (int i = 0; i < this.transform.parent.transform.GetComponent<ABSetDoorMaster>().doorMaster.Count; i++)
		{
			if (this.transform.parent.transform.GetComponent<ABSetDoorMaster>().doorMaster[i].GetComponent<ABSetDoor>().id > this.maxID)
			{
				this.maxID = this.transform.parent.transform.GetComponent<ABSetDoorMaster>().doorMaster[i].GetComponent<ABSetDoor>().id;
			}
		}
		this.collider2D.isTrigger = true;
		// maxID becomes one past the highest sibling id, for example 4 when the ids are 1, 2 and
		// 3, so unlockNext can wrap around.
		this.maxID++;
		if (this.id == 1)
		{
			this.locked = false;
			this.transform.GetComponent<tk2dSpriteAnimator>().Play("openIndle");
		}
		else
		{
			this.locked = true;
			this.transform.GetComponent<tk2dSpriteAnimator>().Play("closeIndle");
		}
	}

	private void Update ()
	{
		if (!this.locked)
		{
			this.gameObject.layer = UnityEngine.LayerMask.NameToLayer("Default");
		}
		else
		{
			this.gameObject.layer = UnityEngine.LayerMask.NameToLayer("NotEffectByLight");
		}
	}

	private void OnTriggerEnter2D (UnityEngine.Collider2D other)
	{
		if (other.transform.tag == "character" && other is UnityEngine.BoxCollider2D)
		{
			// Stores the direction the character was taking at its current step when it entered,
			// so it can be replayed once the character is inside.
			this.characterDirection = other.GetComponent<NewCharacter>().directionList[other.GetComponent<NewCharacter>().step];
			other.gameObject.SendMessage("hitABSetDoor", this);
		}
	}

	private void OnTriggerStay2D (UnityEngine.Collider2D other)
	{
		if (!this.locked)
		{
			if (other.tag == "character" && !this.passChar && UnityEngine.Vector2.Distance(this.transform.position, other.transform.position) < 1.5f)
			{
				this.passChar = true;
			}
			// Once the character has come within 1.5 units and is standing, it gets the stored
			// direction again and starts walking, so it keeps moving through the door.
			if (other.tag == "character" && this.passChar && UnityEngine.Vector2.Distance(this.transform.position, other.transform.position) < 1.5f && other.GetComponent<NewCharacter>().action == NewCharacter.Action.stand)
			{
				other.GetComponent<NewCharacter>().directionList.Add(this.characterDirection);
				other.GetComponent<NewCharacter>().action = NewCharacter.Action.walk;
			}
		}
	}

	private void OnTriggerExit2D (UnityEngine.Collider2D other)
	{
		// passChar makes sure only a character that actually came close enough closes the door on
		// the way out.
		if (!this.locked && other.tag == "character" && other is UnityEngine.BoxCollider2D && this.passChar)
		{
			this.locked = true;
			this.transform.GetComponent<tk2dSpriteAnimator>().Play("close");
			for (int i = 0; i < this.transform.parent.transform.GetComponent<ABSetDoorMaster>().doorMaster.Count; i++)
			{
				this.transform.parent.transform.GetComponent<ABSetDoorMaster>().doorMaster[i].gameObject.SendMessage("unlockNext", this.id, UnityEngine.SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	private void OnCollisionExit (UnityEngine.Collision other)
	{
	}

	private void unlockNext (int justLockedID)
	{
		// Example with maxID 4: 1 leads to 2 and 2 to 3, while 3 gives 4, which is not below
		// maxID, so it wraps to 1.
		int nextID = justLockedID + 1;
		if (nextID >= this.maxID)
		{
			nextID = 1;
		}
		if (this.id == nextID)
		{
			this.passChar = false;
			this.locked = false;
			this.transform.GetComponent<tk2dSpriteAnimator>().Play("open");
			gameController.myGameController.playFXSound(this.fx);
		}
		// Closes any other door that is still open. The sender itself is already locked, so it
		// skips this step.
		if (this.id != nextID && !this.locked)
		{
			this.locked = true;
			this.transform.GetComponent<tk2dSpriteAnimator>().Play("close");
			gameController.myGameController.playFXSound(this.fx);
		}
	}
}
