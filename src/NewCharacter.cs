using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's creature: Monkey (size 1), Ape (2), ApeMan (3) or Dr (4). It walks the path that
/// CharacterMgr draws into directionList, tile centre to tile centre, and answers the doors, belts,
/// key, chest and exit by message. Two creatures on one tile merge through CharacterMgr.
/// </summary>
public class NewCharacter : MonoBehaviour
{
	public enum Direction
	{
		up,
		down,
		left,
		right
	}
	
	public enum Action
	{
		idle,
		walk,
		stand,
		open,
		sleep
	}
	
	public int size;
	public Action action;
	public bool canCombine=true;
	
	/// <summary>
	/// The path, one entry per tile. step is the index of the entry being walked; it moves on only
	/// when that tile's centre is reached, so doors can read directionList[step] on contact.
	/// </summary>
	public List<Direction> directionList=new List<Direction>();
	public int step;
	
	public GameObject dotParent;
	public tk2dTileMap map;
	
	/// <summary>
	/// Walking speed in units per second; a tile is 3.2 units.
	/// </summary>
	public float speed=8f;
	
	private tk2dSpriteAnimator animator;
	private string playingClip;
	
	// The centre the current step walks to, set when the step begins.
	private Vector3 target;
	private bool hasTarget;
	
	// Path dots already removed from the front of dotParent.
	private int dotsGone;
	
	private bool dead;
	private bool escaped;
	
	void Awake ()
	{
		map=gameController.myGameController.mapData;
		animator=GetComponent<tk2dSpriteAnimator>();
		
		int x=0;
		int y=0;
		map.GetTileAtPosition(transform.position,out x,out y);
		transform.position=tileCentre(x,y);
		
		dotParent=new GameObject("DotParent");
		dotParent.transform.parent=transform.parent;
		
		if(!CharacterMgr.myCharacterMgr.allCharacter.Contains(gameObject))
			CharacterMgr.myCharacterMgr.allCharacter.Add(gameObject);
	}
	
	void Start ()
	{
		// A creature made by Instantiate gets its parent after Awake, so the dots follow it here.
		// finalCharacter puts a merged creature under this parent.
		if(transform.parent!=CharacterMgr.myCharacterMgr.transform)
			dotParent.transform.parent=transform.parent;
	}
	
	void FixedUpdate ()
	{
		if(action!=Action.walk||dead||escaped)
			return;
		
		// Steady speed: what is left of this frame's move after reaching a centre goes on to the
		// next step.
		float move=speed*Time.deltaTime;
		while(move>0&&action==Action.walk)
		{
			if(!hasTarget)
			{
				if(step>=directionList.Count)
				{
					endPath(Action.idle);
					break;
				}
				int x=0;
				int y=0;
				map.GetTileAtPosition(transform.position,out x,out y);
				target=neighbourCentre(x,y,directionList[step]);
				hasTarget=true;
			}
			
			float distance=Vector3.Distance(transform.position,target);
			if(distance>move)
			{
				transform.position=Vector3.MoveTowards(transform.position,target,move);
				move=0;
			}
			else
			{
				transform.position=target;
				move-=distance;
				hasTarget=false;
				step++;
				removeReachedDots();
				
				if(step>=directionList.Count)
				{
					endPath(Action.idle);
				}
			}
		}
	}
	
	void Update ()
	{
		playStateClip();
	}
	
	/// <summary>
	/// Ends the path where the creature is: path and dots cleared, back on the centre of the tile
	/// it stands on, action stand. A sleeping creature keeps sleeping.
	/// </summary>
	public void stopWalking()
	{
		int x=0;
		int y=0;
		map.GetTileAtPosition(transform.position,out x,out y);
		transform.position=tileCentre(x,y);
		
		endPath(action==Action.sleep?Action.sleep:Action.stand);
	}
	
	/// <summary>
	/// A size door: an open one lets the creature through, a closed one of its size opens for it
	/// (the door sends continueToWalk once open), any other stops it.
	/// </summary>
	void hitDoor(GameObject doorObj)
	{
		door theDoor=doorObj.GetComponent<door>();
		
		if(theDoor.action==door.Action.openIdle)
			return;
		
		if(theDoor.action==door.Action.idle&&theDoor.allowSize==size)
		{
			action=Action.open;
			doorObj.SendMessage("openDoorNow",gameObject);
		}
		else
		{
			stopWalking();
		}
	}
	
	void continueToWalk()
	{
		if(action==Action.open)
		{
			if(step<directionList.Count)
				action=Action.walk;
			else
				endPath(Action.idle);
		}
	}
	
	void hitABSetDoor(ABSetDoor theDoor)
	{
		if(theDoor.locked)
			stopWalking();
	}
	
	/// <summary>
	/// Sent every frame by the belt under the creature: when the creature is not walking it is
	/// carried one tile the way the belt's clip points, as a one step path.
	/// </summary>
	void directionalDoor(tk2dSpriteAnimator belt)
	{
		if((action!=Action.idle&&action!=Action.stand)||dead||escaped||belt.CurrentClip==null)
			return;
		
		Direction dir;
		switch(belt.CurrentClip.name)
		{
		case "Up":
			dir=Direction.up;
			break;
		case "Down":
			dir=Direction.down;
			break;
		case "Left":
			dir=Direction.left;
			break;
		case "Right":
			dir=Direction.right;
			break;
		default:
			return;
		}
		
		int x=0;
		int y=0;
		map.GetTileAtPosition(transform.position,out x,out y);
		// A belt pointing into a wall holds the creature where it is.
		if(map.GetTileIdAtPosition(neighbourCentre(x,y,dir),0)!=-1)
			return;
		
		endPath(Action.idle);
		directionList.Add(dir);
		action=Action.walk;
	}
	
	/// <summary>
	/// Shows the key ring (Resources "Key") as a child named "Key" 3.5 units above the creature.
	/// </summary>
	void KeyGen()
	{
		if(transform.Find("Key")!=null)
			return;
		
		GameObject key=Instantiate(Resources.Load("Key"))as GameObject;
		key.name="Key";
		key.transform.parent=transform;
		key.transform.localPosition=Vector3.up*3.5f;
	}
	
	void deKey()
	{
		Transform key=transform.Find("Key");
		if(key!=null)
		{
			key.parent=null;
			Destroy(key.gameObject);
		}
	}
	
	/// <summary>
	/// Sent by the exit, once per level. Every creature standing on the exit's tile has reached
	/// it; endLevel gives the escape star only when that is every listed creature.
	/// </summary>
	void EndGame()
	{
		stopWalking();
		escaped=true;
		
		int myX=0;
		int myY=0;
		map.GetTileAtPosition(transform.position,out myX,out myY);
		
		int finished=0;
		List<GameObject> all=CharacterMgr.myCharacterMgr.allCharacter;
		for(int i=0;i<all.Count;i++)
		{
			if(all[i]!=null)
			{
				int x=0;
				int y=0;
				map.GetTileAtPosition(all[i].transform.position,out x,out y);
				if(x==myX&&y==myY)
					finished++;
			}
		}
		
		gameController.myGameController.endLevel(finished);
	}
	
	void die()
	{
		stopWalking();
		dead=true;
	}
	
	void OnTriggerEnter2D(Collider2D other)
	{
		combineWith(other);
	}
	
	void OnTriggerStay2D(Collider2D other)
	{
		combineWith(other);
	}
	
	/// <summary>
	/// Two creatures on one tile whose sizes add up to 4 or less both stop and go under
	/// CharacterMgr, which merges its children in LateUpdate. A sleeping creature merges too.
	/// </summary>
	void combineWith(Collider2D other)
	{
		if(other.tag!="character"||!(other is BoxCollider2D))
			return;
		
		NewCharacter partner=other.GetComponent<NewCharacter>();
		if(partner==null||partner==this)
			return;
		
		if(!canCombine||!partner.canCombine||size+partner.size>4)
			return;
		
		if(dead||escaped||partner.dead||partner.escaped)
			return;
		
		// Half a tile: only a creature on this tile counts, not one passing the next.
		if(Vector2.Distance(transform.position,other.transform.position)>=1.6f)
			return;
		
		CharacterMgr mgr=CharacterMgr.myCharacterMgr;
		if(mgr.newComponent.Contains(gameObject)||mgr.newComponent.Contains(partner.gameObject))
			return;
		
		joinCombine(mgr);
		partner.joinCombine(mgr);
	}
	
	void joinCombine(CharacterMgr mgr)
	{
		endPath(Action.stand);
		transform.parent=mgr.transform;
		mgr.newComponent.Add(gameObject);
	}
	
	void OnDestroy()
	{
		if(CharacterMgr.myCharacterMgr!=null)
			CharacterMgr.myCharacterMgr.gameObject.SendMessage("characterDestory",gameObject,SendMessageOptions.DontRequireReceiver);
		
		if(dotParent!=null)
			Destroy(dotParent);
	}
	
	/// <summary>
	/// Clears the path, the step and every dot, and sets the action.
	/// </summary>
	void endPath(Action newAction)
	{
		directionList.Clear();
		step=0;
		hasTarget=false;
		dotsGone=0;
		
		if(dotParent!=null)
		{
			for(int i=dotParent.transform.childCount-1;i>=0;i--)
			{
				Destroy(dotParent.transform.GetChild(i).gameObject);
			}
		}
		
		action=newAction;
	}
	
	/// <summary>
	/// The dots lie in walking order: the start tile's, one per step, then the end mark. Reaching
	/// the tile of step n removes all up to dot n. Each is taken off dotParent at once, so the next
	/// one is always child 0.
	/// </summary>
	void removeReachedDots()
	{
		while(dotsGone<=step&&dotParent.transform.childCount>0)
		{
			Transform dot=dotParent.transform.GetChild(0);
			dot.parent=null;
			Destroy(dot.gameObject);
			dotsGone++;
		}
	}
	
	/// <summary>
	/// Plays the clip of the current state once each time the state changes, the NoCombine ones
	/// while canCombine is false.
	/// </summary>
	void playStateClip()
	{
		if(animator==null)
			return;
		
		string clip;
		if(dead)
			clip=canCombine?animationName.Dead:animationName.noCombineDead;
		else if(action==Action.walk)
			clip=canCombine?animationName.frontWalk:animationName.noCombineFrontWalk;
		else if(action==Action.sleep)
			clip=canCombine?animationName.sleep:animationName.noCombineSleep;
		else if(action==Action.open)
			clip=animationName.open;
		else
			clip=canCombine?animationName.idle:animationName.noCombineIdle;
		
		if(clip!=playingClip)
		{
			playingClip=clip;
			animator.Play(clip);
		}
	}
	
	Vector3 tileCentre(int x,int y)
	{
		return new Vector3(map.GetTilePosition(x,y).x+1.6f,map.GetTilePosition(x,y).y+1.6f,transform.position.z);
	}
	
	Vector3 neighbourCentre(int x,int y,Direction dir)
	{
		switch(dir)
		{
		case Direction.up:
			return tileCentre(x,y+1);
		case Direction.down:
			return tileCentre(x,y-1);
		case Direction.left:
			return tileCentre(x-1,y);
		default:
			return tileCentre(x+1,y);
		}
	}
}
