/*
 * Lets the player select, path, split and merge characters on a tile map, and shows tutorial
 * finger hints. Each frame, Update lights doors for the selected character's size, picks a
 * character by a raycast on the characterControl layer, drops a selection that is left untouched,
 * and reports a fail when every tracked character sleeps. The tap, double-tap and drag handlers
 * share the selectedSprite and characterSript fields, so a drag or split acts only on a character
 * that Update selected first. A drag turns the tiles under the pointer into a list of direction
 * steps plus marker dots, and a double tap halves a character into a free neighbouring tile.
 * LateUpdate fuses this object's children into one larger character once newComponent holds as
 * many entries as there are children.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class CharacterMgr : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so other scripts can reach the manager before any Start runs. If several
	/// instances wake, the last one to do so is kept.
	/// </summary>
	public static CharacterMgr myCharacterMgr;
	
	/// <summary>
	/// Doors are told every frame to highlight for the selected character's size, or to clear the
	/// highlight. A split treats a door's tile as occupied.
	/// </summary>
	public List<GameObject> allDoor=new List<GameObject>();
	/// <summary>
	/// Tracked characters, used by the all-asleep check, by split occupancy tests and to place the
	/// finger hint. Entries may be null, and the loops skip them. Fusion removes the merged parts
	/// and adds the result.
	/// </summary>
	public List<GameObject> allCharacter=new List<GameObject>();
	
	/// <summary>
	/// Tutorial finger hint. It is destroyed when a path is finished on level "1-1" or "1-2".
	/// </summary>
	private GameObject fing;
	/// <summary>
	/// Character currently picked. Update sets it on touch. It is cleared by the timeout, a
	/// finished drag, a tap that cuts a walk, a failed split or the end of a split move.
	/// </summary>
	public GameObject selectedSprite;
	/// <summary>
	/// Finger that started the current drag. Updated and Ended phases from any other finger are
	/// ignored. The value is not reset when a drag ends.
	/// </summary>
	private int fingerDragIndex=-1;
	
	/// <summary>
	/// NewCharacter of the selected sprite, cached for the length of a drag or a split and nulled
	/// when either finishes.
	/// </summary>
	private NewCharacter characterSript;
	private gameController gameControllerScript;
	
	/// <summary>
	/// Parts waiting to fuse. LateUpdate compares its count with this object's child count, and
	/// finalCharacter clears it afterwards.
	/// </summary>
	public List<GameObject> newComponent;
	
	/// <summary>
	/// Swapped onto a split character: the monkey library for a resulting size of 1, the ape
	/// library for size 2.
	/// </summary>
	public tk2dSpriteAnimation monkeyAnimation;
	public tk2dSpriteAnimation apeAnimation;
	public tk2dSpriteAnimation apeManAnimation;
	public tk2dSpriteAnimation drAnimation;
	
	/// <summary>
	/// Running number that names path dots "Dot0", "Dot1" and so on. It is reset when a drag starts
	/// and decremented when backtracking destroys a dot, so the names follow the dot count.
	/// </summary>
	private int dotNum;
	/// <summary>
	/// The half created by a split. It is nulled at the end of OnDoubleTap, once the move tween
	/// holds it as its callback parameter.
	/// </summary>
	private GameObject newCharacter;
	
	/// <summary>
	/// Tile column and row of the path's current end. Both start at the selected character's tile
	/// and advance as steps are added. The end mark is placed here.
	/// </summary>
	private int freeX;
	private int freeY;
	
	/// <summary>
	/// Seconds left before a released selection is dropped. For example, 0.5 at 60 fps lasts about
	/// 30 frames with the button up.
	/// </summary>
	private float selectTime;
	
	/// <summary>
	/// True only while finalCharacter runs. Update skips the all-asleep check while it is set.
	/// </summary>
	private bool combining;
	
	void Awake () 
	{
		// Registers the instance early and starts with no finger hint.
		myCharacterMgr=this;
		fing=null;
	}
	
	/// <summary>
	/// Start runs after every Awake in the scene, so the controller's static instance is read here.
	/// newComponent is recreated, which drops anything serialized into it.
	/// </summary>
	void Start () 
	{
		//for character combine
		newComponent=new List<GameObject>();

		gameControllerScript=gameController.myGameController;
		dotNum=0;
	}
	
	/// <summary>
	/// OnStart callback of the touch pulse. It disables the box collider of the transform passed as
	/// the tween parameter, so the character cannot be hit while it scales.
	/// </summary>
	void touchStart(TweenEvent e)
	{
		if(e.parms!=null)
			(e.parms[0] as Transform).GetComponent<BoxCollider2D>().enabled=false;
	}

	/// <summary>
	/// OnComplete counterpart of touchStart. It turns the collider back on once the pulse ends.
	/// </summary>
	void touchEnd(TweenEvent e)
	{
		if(e.parms!=null)
			(e.parms[0] as Transform).GetComponent<BoxCollider2D>().enabled=true;
	}
	
	/// <summary>
	/// Runs four steps in order: door highlighting, new selection, selection timeout and the
	/// all-asleep fail.
	/// </summary>
	void Update()
	{
		// Highlighting only changes while time runs at normal scale. When paused, doors keep their
		// last state.
		if(Time.timeScale==1)
		{
			if(selectedSprite!=null)
			{
				for(int i=0;i<allDoor.Count;i++)
				{
					// DontRequireReceiver lets doors without a HighLight handler ignore the
					// message instead of logging an error.
					allDoor[i].gameObject.SendMessage("HighLight",selectedSprite.GetComponent<NewCharacter>().size,SendMessageOptions.DontRequireReceiver);
				}
			}
			else
			{
				for(int i=0;i<allDoor.Count;i++)
				{
					allDoor[i].gameObject.SendMessage("disableHighLight",SendMessageOptions.DontRequireReceiver);
				}
			}
		}


		// A new selection happens only on the frame the left button goes down, and only in
		// Mode.begin.
		if(Time.timeScale==1&&Input.GetMouseButtonDown(0)&&gameControllerScript.mode==gameController.Mode.begin)
		{
			// Casts from the world point under the pointer, masked to the characterControl layer,
			// so only character control colliders can be hit.
			RaycastHit2D hit= Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Input.mousePosition,float.PositiveInfinity,1 << LayerMask.NameToLayer("characterControl"));
			if(hit.collider!=null)
			{
				// Only circle colliders select. The character is the collider's parent.
				if(hit.collider is CircleCollider2D)
				{
					// Skips characters that are already tweening, asleep or walking, so a repeated
					// touch does not restart the pulse.
					if(!HOTween.IsTweening(hit.transform.parent.transform)&&hit.transform.parent.GetComponent<NewCharacter>().action!=NewCharacter.Action.sleep&&hit.transform.parent.GetComponent<NewCharacter>().action!=NewCharacter.Action.walk)
					{
						// Scales to 1.1 over 0.1 s and back again through two yoyo loops, about
						// 0.2 s in all. The collider stays off for the whole pulse through
						// touchStart and touchEnd.
						HOTween.To(hit.transform.parent.transform,0.1f,new TweenParms().
						           Prop("localScale",new Vector3(1.1f,1.1f,1)).
						           Ease(EaseType.Linear).
						           Loops(2,LoopType.Yoyo).
						           OnStart(touchStart,hit.transform.parent.transform).
						           OnComplete(touchEnd,hit.transform.parent.transform));

						selectedSprite=hit.transform.parent.gameObject;
						// The selection survives 0.5 s after release unless a drag or double tap
						// uses it.
						selectTime=0.5f;
					}
				}
			}
		}

		// The countdown runs only while the button is up, so holding keeps the selection alive.
		// Once the time goes below zero, the selection is cleared.
		if(!Input.GetMouseButton(0)&&selectedSprite!=null&&selectTime>0)
		{
			selectTime-=Time.deltaTime;
			if(selectTime<0)
			{
				selectTime=0;
				selectedSprite=null;
			}
		}

		if(allCharacter.Count>0&&!combining)
		{
			// Null entries are never counted as asleep but still count toward allCharacter.Count.
			// So the fail fires only when every entry is a live, sleeping character.
			int sleepCount=0;
			for(int i=0;i<allCharacter.Count;i++)
			{
				if(allCharacter[i]!=null)
				{
					if(allCharacter[i].GetComponent<NewCharacter>().action==NewCharacter.Action.sleep)
					{
						sleepCount++;
					}
				}
			}
			if(sleepCount==allCharacter.Count&&!combining)
			{
				// Random.Range with int arguments excludes the maximum, so the index is always
				// valid. Every entry is non-null here, because all of them were counted as asleep.
				gameControllerScript.die(GameAnalytic.FailType.Sleep,allCharacter[Random.Range(0,allCharacter.Count)].transform);
			}
		}
	}
	
	/// <summary>
	/// Tweens the object's scale back to one over 0.25 s.
	/// </summary>
	void scaleUpComplete(GameObject obj)
	{
		HOTween.To(obj.transform,0.25f,new TweenParms().
		           Prop("localScale",Vector3.one).
		           Ease(EaseType.Linear));
	}
	
	void FixedUpdate()
	{
	}
	
	/// <summary>
	/// Runs after every Update. Fusion starts once each child of this object is matched by an entry
	/// in newComponent. For example, two children and two entries trigger a fusion, while two
	/// children and one entry wait.
	/// </summary>
	void LateUpdate()
	{
		if(newComponent.Count==gameObject.transform.childCount&&newComponent.Count>0)
		{
			//新角色合成/////////////////////////////////////////////////////////////
			finalCharacter();
		}
	}

	/// <summary>
	/// Averages the children's positions, sums their sizes, destroys them and spawns the prefab for
	/// the total size on the tile under the average point.
	/// </summary>
	void finalCharacter()
	{
		combining=true;
		int comSize=0;
		Vector3 pos=Vector3.zero;

		for(int i=0;i<gameObject.transform.childCount;i++)
		{
			pos+=gameObject.transform.GetChild(i).transform.position;
		}
		
		// Only x and y are averaged, and z comes from the first child. For example, children at
		// (0,0) and (3.2,0) average to (1.6,0).
		pos=new Vector3(pos.x/(transform.childCount*1f),pos.y/(transform.childCount*1f),transform.GetChild(0).transform.position.z);

		// The map parent and tile map are read from the first child before the loop below destroys
		// the children.
		Transform mapPar=transform.GetChild(0).GetComponent<NewCharacter>().dotParent.transform.parent;
		tk2dTileMap theMap=transform.GetChild(0).GetComponent<NewCharacter>().map;

		GameObject key=null;

		for(int i=0;i<transform.childCount;i++)
		{
			comSize+=transform.GetChild(i).GetComponent<NewCharacter>().size;

			// The key is detached before its holder is destroyed, so it survives and can be
			// reattached to the new character.
			if(transform.GetChild(i).Find("Key"))
			{
				key=transform.GetChild(i).Find("Key").gameObject;
				key.transform.parent=null;
			}

			allCharacter.Remove(transform.GetChild(i).gameObject);

			// Destroy takes effect at the end of the frame, so childCount and GetChild(i) stay
			// stable for the rest of the loop.
			Destroy(transform.GetChild(i).gameObject);
		}
		
		GameObject newObj=null;
		
		int myIndexX=0;
		int myIndexY=0;
		
		// Finds the tile that holds the averaged point. The new character snaps to that tile.
		theMap.GetTileAtPosition(pos,out myIndexX,out myIndexY);
		
		// The summed size picks the prefab: 2 gives Ape, 3 gives ApeMan and 4 gives Dr. For
		// example, a size-1 part and a size-2 part fuse into an ApeMan.
		switch(comSize)
		{
		case 2:
			newObj=Instantiate(Resources.Load("Ape"))as GameObject;
			// Uses the tile position plus the 1.6 offset applied to every tile-to-world conversion
			// in this class, and keeps the averaged z.
			newObj.transform.position=new Vector3(theMap.GetTilePosition(myIndexX,myIndexY).x+1.6f
			                                      ,theMap.GetTilePosition(myIndexX,myIndexY).y+1.6f
			                                      ,pos.z);
			newObj.transform.parent=mapPar;

			// The Fusion effect spawns at the new character's position with z lowered by 1.
			Instantiate(Resources.Load("Fusion"),new Vector3(newObj.transform.position.x,newObj.transform.position.y,newObj.transform.position.z-1),Quaternion.identity);

			break;
		case 3:
			newObj=Instantiate(Resources.Load("ApeMan"))as GameObject;
			newObj.transform.position=new Vector3(theMap.GetTilePosition(myIndexX,myIndexY).x+1.6f
			                                      ,theMap.GetTilePosition(myIndexX,myIndexY).y+1.6f
			                                      ,pos.z);
			newObj.transform.parent=mapPar;

			Instantiate(Resources.Load("Fusion"),new Vector3(newObj.transform.position.x,newObj.transform.position.y,newObj.transform.position.z-1),Quaternion.identity);

			break;
		case 4:
			newObj=Instantiate(Resources.Load("Dr"))as GameObject;
			newObj.transform.position=new Vector3(theMap.GetTilePosition(myIndexX,myIndexY).x+1.6f
			                                      ,theMap.GetTilePosition(myIndexX,myIndexY).y+1.6f
			                                      ,pos.z);
			newObj.transform.parent=mapPar;

			Instantiate(Resources.Load("Fusion"),new Vector3(newObj.transform.position.x,newObj.transform.position.y,newObj.transform.position.z-1),Quaternion.identity);

			break;
		}


		// Unity's object-to-bool conversion, true only when a key was found and still exists.
		if(key)
		{
			key.transform.parent=newObj.transform;
			// Sits the key 3.5 units above the new character's origin.
			key.transform.localPosition=Vector3.up*3.5f;
		}

		gameController.myGameController.playCombineSound();

		// Clearing the list keeps LateUpdate from fusing again on the next frame.
		newComponent.Clear();
		
		if(!allCharacter.Contains(newObj))
			allCharacter.Add(newObj);
		
		combining=false;
	}
	
	/// <summary>
	/// Splits the selected character into two, placing the new half on a random free neighbouring
	/// tile.
	/// </summary>
	void OnDoubleTap(TapGesture gesture)
	{
		if(Time.timeScale==0)
			return;
		
		// A character whose action is open cannot be split.
		if(selectedSprite!=null&&
		   selectedSprite.GetComponent<NewCharacter>().action==NewCharacter.Action.open)
			return;
		
		if(selectedSprite!=null&&
		   gameControllerScript.mode==gameController.Mode.begin&&
		   selectedSprite.GetComponent<NewCharacter>().canCombine)
		{
			characterSript=selectedSprite.GetComponent<NewCharacter>();
			// A walking character is told to stop before the split is attempted.
			if(characterSript.action==NewCharacter.Action.walk)
			{
				characterSript.stopWalking();
			}
			
			// Starts with all four directions and removes every one whose neighbouring tile is
			// blocked.
			List<NewCharacter.Direction> freeDir=new List<NewCharacter.Direction>();
			
			int myIndexX=0;
			int myIndexY=0;
			
			characterSript.map.GetTileAtPosition(selectedSprite.transform.position,out myIndexX,out myIndexY);
			
			freeDir.Add(NewCharacter.Direction.right);
			freeDir.Add(NewCharacter.Direction.left);
			freeDir.Add(NewCharacter.Direction.up);
			freeDir.Add(NewCharacter.Direction.down);
			
			// Right neighbour. Any tile id other than -1 on layer 0 blocks it. Only when that tile
			// is empty are doors checked, while characters and the treasure are checked either
			// way.
			if(characterSript.map.GetTileIdAtPosition(new Vector3(characterSript.map.GetTilePosition(myIndexX+1,myIndexY).x+1.6f
			                                                      ,characterSript.map.GetTilePosition(myIndexX+1,myIndexY).y+1.6f
			                                                      ,characterSript.map.GetTilePosition(myIndexX+1,myIndexY).z)
			                                          ,0)!=-1)
			{
				freeDir.Remove(NewCharacter.Direction.right);
			}
			else
			{
				for(int i=0;i<allDoor.Count;i++)
				{
					int doorMyIndexX=0;
					int doorMyIndexY=0;
					
					characterSript.map.GetTileAtPosition(allDoor[i].transform.position,out doorMyIndexX,out doorMyIndexY);
					
					if(doorMyIndexX==myIndexX+1&&doorMyIndexY==myIndexY&&freeDir.Contains(NewCharacter.Direction.right))
					{
						freeDir.Remove(NewCharacter.Direction.right);
						break;
					}
				}
			}
			// The selected character sits at (myIndexX, myIndexY), so it never matches a
			// neighbour's offset and cannot block itself.
			for(int i=0;i<allCharacter.Count;i++)
			{
				int charMyIndexX=0;
				int charMyIndexY=0;
				
				// For null entries the lookup is skipped, and the null check in the next condition
				// keeps their zero indices from matching.
				if(allCharacter[i]!=null)
				characterSript.map.GetTileAtPosition(allCharacter[i].transform.position,out charMyIndexX,out charMyIndexY);
				
				if(allCharacter[i]!=null&& charMyIndexX==myIndexX+1&&charMyIndexY==myIndexY&&freeDir.Contains(NewCharacter.Direction.right))
				{
					freeDir.Remove(NewCharacter.Direction.right);
					break;
				}
			}
			// The treasure also occupies its tile.
			if(Treasure.myStaticTreasure!=null)
			{
				int treasureMyIndexX=0;
				int treasureMyIndexY=0;
				
				characterSript.map.GetTileAtPosition(Treasure.myStaticTreasure.transform.position,out treasureMyIndexX,out treasureMyIndexY);
				
				if(treasureMyIndexX==myIndexX+1&&treasureMyIndexY==myIndexY&&freeDir.Contains(NewCharacter.Direction.right))
				{
					freeDir.Remove(NewCharacter.Direction.right);
				}
			}
			
			// Left neighbour, at x - 1, checked the same way.
			if(characterSript.map.GetTileIdAtPosition(new Vector3(characterSript.map.GetTilePosition(myIndexX-1,myIndexY).x+1.6f
			                                                      ,characterSript.map.GetTilePosition(myIndexX-1,myIndexY).y+1.6f
			                                                      ,characterSript.map.GetTilePosition(myIndexX-1,myIndexY).z)
			                                          ,0)!=-1)
			{
				freeDir.Remove(NewCharacter.Direction.left);
			}
			else
			{
				for(int i=0;i<allDoor.Count;i++)
				{
					int doorMyIndexX=0;
					int doorMyIndexY=0;
					
					characterSript.map.GetTileAtPosition(allDoor[i].transform.position,out doorMyIndexX,out doorMyIndexY);
					
					if(doorMyIndexX==myIndexX-1&&doorMyIndexY==myIndexY&&freeDir.Contains(NewCharacter.Direction.left))
					{
						freeDir.Remove(NewCharacter.Direction.left);
						break;
					}
				}
			}
			for(int i=0;i<allCharacter.Count;i++)
			{
				int charMyIndexX=0;
				int charMyIndexY=0;
				
				if(allCharacter[i]!=null)
				characterSript.map.GetTileAtPosition(allCharacter[i].transform.position,out charMyIndexX,out charMyIndexY);
				
				if(allCharacter[i]!=null&& charMyIndexX==myIndexX-1&&charMyIndexY==myIndexY&&freeDir.Contains(NewCharacter.Direction.left))
				{
					freeDir.Remove(NewCharacter.Direction.left);
					break;
				}
			}
			if(Treasure.myStaticTreasure!=null)
			{
				int treasureMyIndexX=0;
				int treasureMyIndexY=0;
				
				characterSript.map.GetTileAtPosition(Treasure.myStaticTreasure.transform.position,out treasureMyIndexX,out treasureMyIndexY);
				
				if(treasureMyIndexX==myIndexX-1&&treasureMyIndexY==myIndexY&&freeDir.Contains(NewCharacter.Direction.left))
				{
					freeDir.Remove(NewCharacter.Direction.left);
				}
			}
			
			// Up is row y + 1 on this map. It is checked the same way.
			if(characterSript.map.GetTileIdAtPosition(new Vector3(characterSript.map.GetTilePosition(myIndexX,myIndexY+1).x+1.6f
			                                                      ,characterSript.map.GetTilePosition(myIndexX,myIndexY+1).y+1.6f
			                                                      ,characterSript.map.GetTilePosition(myIndexX,myIndexY+1).z)
			                                          ,0)!=-1)
			{
				freeDir.Remove(NewCharacter.Direction.up);
			}
			else
			{
				for(int i=0;i<allDoor.Count;i++)
				{
					int doorMyIndexX=0;
					int doorMyIndexY=0;
					
					characterSript.map.GetTileAtPosition(allDoor[i].transform.position,out doorMyIndexX,out doorMyIndexY);
					
					if(doorMyIndexX==myIndexX&&doorMyIndexY==myIndexY+1&&freeDir.Contains(NewCharacter.Direction.up))
					{
						freeDir.Remove(NewCharacter.Direction.up);
						break;
					}
				}
			}
			for(int i=0;i<allCharacter.Count;i++)
			{
				int charMyIndexX=0;
				int charMyIndexY=0;
				
				if(allCharacter[i]!=null)
				characterSript.map.GetTileAtPosition(allCharacter[i].transform.position,out charMyIndexX,out charMyIndexY);
				
				if(allCharacter[i]!=null&& charMyIndexX==myIndexX&&charMyIndexY==myIndexY+1&&freeDir.Contains(NewCharacter.Direction.up))
				{
					freeDir.Remove(NewCharacter.Direction.up);
					break;
				}
			}
			if(Treasure.myStaticTreasure!=null)
			{
				int treasureMyIndexX=0;
				int treasureMyIndexY=0;
				
				characterSript.map.GetTileAtPosition(Treasure.myStaticTreasure.transform.position,out treasureMyIndexX,out treasureMyIndexY);
				
				if(treasureMyIndexX==myIndexX&&treasureMyIndexY==myIndexY+1&&freeDir.Contains(NewCharacter.Direction.up))
				{
					freeDir.Remove(NewCharacter.Direction.up);
				}
			}
			
			// Down, at row y - 1, is checked the same way.
			if(characterSript.map.GetTileIdAtPosition(new Vector3(characterSript.map.GetTilePosition(myIndexX,myIndexY-1).x+1.6f
			                                                      ,characterSript.map.GetTilePosition(myIndexX,myIndexY-1).y+1.6f
			                                                      ,characterSript.map.GetTilePosition(myIndexX,myIndexY-1).z)
			                                          ,0)!=-1)
			{
				freeDir.Remove(NewCharacter.Direction.down);
			}
			else
			{
				for(int i=0;i<allDoor.Count;i++)
				{
					int doorMyIndexX=0;
					int doorMyIndexY=0;
					
					characterSript.map.GetTileAtPosition(allDoor[i].transform.position,out doorMyIndexX,out doorMyIndexY);
					
					if(doorMyIndexX==myIndexX&&doorMyIndexY==myIndexY-1&&freeDir.Contains(NewCharacter.Direction.down))
					{
						freeDir.Remove(NewCharacter.Direction.down);
						break;
					}
				}
			}
			for(int i=0;i<allCharacter.Count;i++)
			{
				int charMyIndexX=0;
				int charMyIndexY=0;
				
				if(allCharacter[i]!=null)
				characterSript.map.GetTileAtPosition(allCharacter[i].transform.position,out charMyIndexX,out charMyIndexY);
				
				if(allCharacter[i]!=null&& charMyIndexX==myIndexX&&charMyIndexY==myIndexY-1&&freeDir.Contains(NewCharacter.Direction.down))
				{
					freeDir.Remove(NewCharacter.Direction.down);
					break;
				}
			}
			if(Treasure.myStaticTreasure!=null)
			{
				int treasureMyIndexX=0;
				int treasureMyIndexY=0;
				
				characterSript.map.GetTileAtPosition(Treasure.myStaticTreasure.transform.position,out treasureMyIndexX,out treasureMyIndexY);
				
				if(treasureMyIndexX==myIndexX&&treasureMyIndexY==myIndexY-1&&freeDir.Contains(NewCharacter.Direction.down))
				{
					freeDir.Remove(NewCharacter.Direction.down);
				}
			}
			
			// With no free neighbour, nothing splits and the selection is dropped.
			if(freeDir.Count==0)
			{
				Debug.Log("No Space");
				selectedSprite=null;
				characterSript=null;
			}
			else
			{
				// Only characters larger than size 1 that are not walking can split.
				if(characterSript.size>1&&characterSript.action!=NewCharacter.Action.walk)
				{
					characterSript.action=NewCharacter.Action.idle;
					characterSript.canCombine=false;
					characterSript.directionList.Clear();
					
					// The size halves, and the remainder stays with the original. For size 3, 3/2
					// = 1 and 3%2 = 1, so the original becomes 2 and the new half is a Monkey.
					// Size 4 becomes 2 and 2 (Ape). Size 2 becomes 1 and 1 (Monkey).
					int myNewSize=characterSript.size/2;
					int mySurplus=characterSript.size%2;
					
					characterSript.size=myNewSize+mySurplus;
					
					// For sizes up to 4, halving always leaves 1 or 2, which selects the monkey or
					// ape library.
					switch(myNewSize+mySurplus)
					{
					case 1:
						selectedSprite.GetComponent<tk2dSpriteAnimator>().Library=monkeyAnimation;
						selectedSprite.GetComponent<tk2dSpriteAnimator>().Play("Idle");
						break;
					case 2:
						selectedSprite.GetComponent<tk2dSpriteAnimator>().Library=apeAnimation;
						selectedSprite.GetComponent<tk2dSpriteAnimator>().Play("Idle");
						break;
					}
					
					// The original's collider stays off until completeMove re-enables it through
					// selectedSprite.
					selectedSprite.GetComponent<BoxCollider2D>().enabled=false;

					Instantiate(Resources.Load("SplitParticle")
					            ,new Vector3(selectedSprite.transform.position.x
					             , selectedSprite.transform.position.y
					             , selectedSprite.transform.position.z-1)
					            ,Quaternion.identity);
					
					// With no remainder, the new half takes the halved size. Otherwise it takes
					// the remainder, which x%2 keeps at 1, so it is a Monkey.
					if(mySurplus==0)
					{
						switch(myNewSize)
						{
						case 1:
							newCharacter=Instantiate(Resources.Load("Monkey"),selectedSprite.transform.position,Quaternion.identity)as GameObject;
							break;
						case 2:
							newCharacter=Instantiate(Resources.Load("Ape"),selectedSprite.transform.position,Quaternion.identity)as GameObject;
							break;
						}
					}
					else if(mySurplus>0)
					{
						switch(mySurplus)
						{
						case 1:
							newCharacter=Instantiate(Resources.Load("Monkey"),selectedSprite.transform.position,Quaternion.identity)as GameObject;
							break;
						case 2:
							newCharacter=Instantiate(Resources.Load("Ape"),selectedSprite.transform.position,Quaternion.identity)as GameObject;
							break;
						}
					}
					
					// freeDir is non-empty in this branch, and the exclusive maximum keeps the
					// index in range.
					int randDir=Random.Range(0,freeDir.Count);
					if(!allCharacter.Contains(newCharacter))
						allCharacter.Add(newCharacter);
					
					// The new half slides to the chosen neighbouring tile in 0.1 s. startMove and
					// completeMove receive it as the tween parameter.
					switch(freeDir[randDir])
					{
					case NewCharacter.Direction.down:
						HOTween.To(newCharacter.transform,0.1f,new TweenParms().
						           Prop("position",new Vector3(characterSript.map.GetTilePosition(myIndexX,myIndexY-1).x+1.6f
						                                       ,characterSript.map.GetTilePosition(myIndexX,myIndexY-1).y+1.6f
						                                       ,newCharacter.transform.position.z)).
						           Ease(EaseType.Linear).
						           OnStart(startMove,newCharacter).
						           OnComplete(completeMove,newCharacter));
						break;
					case NewCharacter.Direction.up:
						HOTween.To(newCharacter.transform,0.1f,new TweenParms().
						           Prop("position",new Vector3(characterSript.map.GetTilePosition(myIndexX,myIndexY+1).x+1.6f
						                                       ,characterSript.map.GetTilePosition(myIndexX,myIndexY+1).y+1.6f
						                                       ,newCharacter.transform.position.z)).
						           Ease(EaseType.Linear).
						           OnStart(startMove,newCharacter).
						           OnComplete(completeMove,newCharacter));
						break;
					case NewCharacter.Direction.left:
						HOTween.To(newCharacter.transform,0.1f,new TweenParms().
						           Prop("position",new Vector3(characterSript.map.GetTilePosition(myIndexX-1,myIndexY).x+1.6f
						                                       ,characterSript.map.GetTilePosition(myIndexX-1,myIndexY).y+1.6f
						                                       ,newCharacter.transform.position.z)).
						           Ease(EaseType.Linear).
						           OnStart(startMove,newCharacter).
						           OnComplete(completeMove,newCharacter));
						break;
					case NewCharacter.Direction.right:
						HOTween.To(newCharacter.transform,0.1f,new TweenParms().
						           Prop("position",new Vector3(characterSript.map.GetTilePosition(myIndexX+1,myIndexY).x+1.6f
						                                       ,characterSript.map.GetTilePosition(myIndexX+1,myIndexY).y+1.6f
						                                       ,newCharacter.transform.position.z)).
						           Ease(EaseType.Linear).
						           OnStart(startMove,newCharacter).
						           OnComplete(completeMove,newCharacter));
						break;
					}

					gameController.myGameController.playSplitSound();
				}
				// The move tween already holds the new object as its parameter, so the field can
				// be cleared right away.
				newCharacter=null;
			}
		}
	}
	
	/// <summary>
	/// While the new half slides, it cannot combine, and the original's collider stays off.
	/// </summary>
	void startMove(TweenEvent e)
	{
		if(e.parms!=null)
		{
			(e.parms[0] as GameObject).GetComponent<NewCharacter>().canCombine=false;
			selectedSprite.GetComponent<BoxCollider2D>().enabled=false;
		}
	}
	
	/// <summary>
	/// When the slide ends, both characters can combine again, the collider returns, and the
	/// selection is cleared.
	/// </summary>
	void completeMove(TweenEvent e)
	{
		if(e.parms!=null)
		{
			(e.parms[0] as GameObject).GetComponent<NewCharacter>().canCombine=true;
			selectedSprite.GetComponent<BoxCollider2D>().enabled=true;
			characterSript.canCombine=true;
			
			
			characterSript=null;
			selectedSprite=null;
		}
	}
	
	/// <summary>
	/// Tapping a walking character cuts its remaining path and removes its dots.
	/// </summary>
	void OnTap(TapGesture gesture)
	{
		if(Time.timeScale==0)
			return;
		
		if(gesture.Selection!=null&&gameControllerScript!=null&&
		   gameControllerScript.mode!=gameController.Mode.pause&&
		   gesture.Selection.transform.parent.transform.tag=="character"&&
		   gesture.Selection.transform.parent.GetComponent<NewCharacter>().action==NewCharacter.Action.walk)
		{
			// Removes Count - step - 1 entries starting at step. For example, with 6 entries and
			// step 2 it removes indices 2 to 4 and keeps indices 0, 1 and 5.
			gesture.Selection.transform.parent.GetComponent<NewCharacter>().directionList.RemoveRange(gesture.Selection.transform.parent.GetComponent<NewCharacter>().step
			                                                                                          ,gesture.Selection.transform.parent.GetComponent<NewCharacter>().directionList.Count-gesture.Selection.transform.parent.GetComponent<NewCharacter>().step-1);
			
			// Destroy is deferred, so childCount stays constant while the loop runs.
			for(int i=0;i<gesture.Selection.transform.parent.GetComponent<NewCharacter>().dotParent.transform.childCount;i++)
			{
				Destroy(gesture.Selection.transform.parent.GetComponent<NewCharacter>().dotParent.transform.GetChild(i).gameObject);
			}
			selectedSprite=null;
		}
	}
	
	/// <summary>
	/// Started places a pulsing first dot on the character's tile. Updated pans the camera near the
	/// screen edges and extends or undoes path steps. Ended places the end mark and starts the
	/// walk.
	/// </summary>
	void OnDrag (DragGesture gesture)
	{
		if(Time.timeScale==0)
			return;
		
		if(selectedSprite!=null&&selectedSprite.GetComponent<NewCharacter>().action==NewCharacter.Action.open)
			return;
		
		// Only the first finger of the gesture is followed.
		FingerGestures.Finger finger = gesture.Fingers[0];
		
		if(gesture.Phase == ContinuousGesturePhase.Started&&
		   gameControllerScript.mode==gameController.Mode.begin)
		{
			if(selectedSprite!=null)
			{
				// Dot numbering restarts with each new drag.
				dotNum=0;
				
				characterSript=selectedSprite.GetComponent<NewCharacter>();

				
				characterSript.map.GetTileAtPosition(selectedSprite.transform.position,out freeX,out freeY);
				
				GameObject dot=Instantiate(Resources.Load("Dot"))as GameObject;
				// Loops of -1 with yoyo make the start dot pulse between its scale and 1.5x
				// indefinitely.
				HOTween.To(dot.transform,0.5f,new TweenParms().
				           Prop("localScale",Vector3.one*1.5f)
				           .Ease(EaseType.Linear).Loops(-1,LoopType.Yoyo));
				// z + 0.5 relative to the character. Later path dots use the same offset.
				dot.transform.position=new Vector3(characterSript.map.GetTilePosition(freeX,freeY).x+1.6f
				                                   ,characterSript.map.GetTilePosition(freeX,freeY).y+1.6f
				                                   ,selectedSprite.transform.position.z+0.5f);
				dot.name="Dot"+dotNum;
				dotNum++;
				dot.transform.parent=characterSript.dotParent.transform;
				
				fingerDragIndex=finger.Index;
			}
		}
		else if(finger.Index == fingerDragIndex&&selectedSprite!=null
		        &&gameControllerScript.mode==gameController.Mode.begin)
		{
			// Ignores drag updates once the cached script has been cleared, for example after a
			// split or an earlier Ended phase.
			if(characterSript==null)
				return;
			if(gesture.Phase == ContinuousGesturePhase.Updated)
			{
				// Pans up when the pointer is within 5 world units of the top screen marker and
				// the map reaches past it. The target moves 2.5 units along the drag's normalized
				// y, blended by deltaTime times the clamped drag distance. For a straight upward
				// drag at 60 fps, this moves about 2.5 × 2/60 ≈ 0.08 units per frame.
				if(Mathf.Abs(Camera.main.ScreenToWorldPoint(gesture.Position).y-gameControllerScript.screenTopEdge.transform.position.y)<5
				   &&gameControllerScript.mapTopEdge.transform.position.y>gameControllerScript.screenTopEdge.transform.position.y)
				{
					Camera.main.transform.position=Vector3.Lerp(Camera.main.transform.position,new Vector3(Camera.main.transform.position.x,Camera.main.transform.position.y+((gesture.Position-gesture.StartPosition).normalized.y*2.5f),Camera.main.transform.position.z),Time.deltaTime*Mathf.Clamp(Vector3.Distance(gesture.StartPosition, gesture.Position),0,2));
				}
				else if(Mathf.Abs(Camera.main.ScreenToWorldPoint(gesture.Position).y-gameControllerScript.screenBottomEdge.transform.position.y)<5)
				{
					if(gameControllerScript.mapBottomEdge.transform.position.y<gameControllerScript.screenBottomEdge.transform.position.y)
					{
						Camera.main.transform.position=Vector3.Lerp(Camera.main.transform.position,new Vector3(Camera.main.transform.position.x,Camera.main.transform.position.y+((gesture.Position-gesture.StartPosition).normalized.y*2.5f),Camera.main.transform.position.z),Time.deltaTime*Mathf.Clamp(Vector3.Distance(gesture.StartPosition, gesture.Position),0,2));
					}
				}
				
				// Horizontal panning is tested separately from vertical, so a pointer near a
				// corner pans on both axes.
				if(Mathf.Abs(Camera.main.ScreenToWorldPoint(gesture.Position).x-gameControllerScript.screenRightEdge.transform.position.x)<5
				   &&gameControllerScript.mapRightEdge.transform.position.x>gameControllerScript.screenRightEdge.transform.position.x)
				{
					Camera.main.transform.position=Vector3.Lerp(Camera.main.transform.position,new Vector3(Camera.main.transform.position.x+((gesture.Position-gesture.StartPosition).normalized.x*2.5f),Camera.main.transform.position.y,Camera.main.transform.position.z),Time.deltaTime*Mathf.Clamp(Vector3.Distance(gesture.StartPosition, gesture.Position),0,2));
				}
				else if(Mathf.Abs(Camera.main.ScreenToWorldPoint(gesture.Position).x-gameControllerScript.screenLeftEdge.transform.position.x)<5)
				{
					if(gameControllerScript.mapLeftEdge.transform.position.x<gameControllerScript.screenLeftEdge.transform.position.x)
					{
						Camera.main.transform.position=Vector3.Lerp(Camera.main.transform.position,new Vector3(Camera.main.transform.position.x+((gesture.Position-gesture.StartPosition).normalized.x*2.5f),Camera.main.transform.position.y,Camera.main.transform.position.z),Time.deltaTime*Mathf.Clamp(Vector3.Distance(gesture.StartPosition, gesture.Position),0,2));
					}
				}
				
				// A pointer over a non-empty tile changes nothing in the path this frame.
				if(characterSript!=null)
				if(characterSript.map.GetTileIdAtPosition(Camera.main.ScreenToWorldPoint(gesture.Position),0)!=-1)
					return;
				
				// Starts from the current end, and the lookup below overwrites both values with
				// the tile under the pointer.
				int nowX=freeX;
				int nowY=freeY;
				
				characterSript.map.GetTileAtPosition(new Vector3(Camera.main.ScreenToWorldPoint(gesture.Position).x
				                                                 ,Camera.main.ScreenToWorldPoint(gesture.Position).y
				                                                 ,selectedSprite.transform.position.z),out nowX,out nowY);
				
				// Column changes are applied before row changes, so a diagonal jump adds
				// horizontal steps and then vertical ones.
				if(freeX!=nowX)
				{
					// Adds one step per column crossed. For example, an end at x=3 with the
					// pointer at x=6 adds right steps and dots at x=4, 5 and 6, then sets freeX to
					// 6.
					for(int i=0;i<Mathf.Abs(freeX-nowX);i++)
					{
						if(freeX<nowX)
						{
							// Moving right after a left step undoes that step. It removes the last
							// direction and the last dot, sets the end column to the pointer's
							// column and returns.
							if(characterSript.directionList.Count>0&&characterSript.directionList[characterSript.directionList.Count-1]==NewCharacter.Direction.left)
							{
								characterSript.directionList.RemoveAt(characterSript.directionList.Count-1);
								if(characterSript.dotParent.transform.childCount>0)
								{
									
									Destroy(characterSript.dotParent.transform.GetChild(characterSript.dotParent.transform.childCount-1).gameObject);
									dotNum--;
									freeX=nowX;
									return;
								}
							}
							// Path building stops at the first wall tile. The tiles before it keep
							// their dots, and the end tile moves to the last of them.
							if(characterSript.map.GetTileIdAtPosition(new Vector3(characterSript.map.GetTilePosition(freeX+i+1,freeY).x+1.6f
							                                                      ,characterSript.map.GetTilePosition(freeX+i+1,freeY).y+1.6f
							                                                      ,selectedSprite.transform.position.z)
							   ,0)!=-1)
							{
								// i counts the tiles already added. For example, an end at 3, the
								// pointer at 6 and a wall at 5 add x=4, then stop at i=1 and leave
								// the end at 4.
								freeX+=i;
								return;
							}
							
							characterSript.directionList.Add(NewCharacter.Direction.right);
							GameObject dot=Instantiate(Resources.Load("Dot"))as GameObject;
							dot.transform.position=new Vector3(characterSript.map.GetTilePosition(freeX+i+1,freeY).x+1.6f
							                                   ,characterSript.map.GetTilePosition(freeX+i+1,freeY).y+1.6f
							                                   ,selectedSprite.transform.position.z+0.5f);
							dot.name="Dot"+dotNum;
							dotNum++;
							dot.transform.parent=characterSript.dotParent.transform;
						}
						else
						{
							// Moving left after a right step undoes one step and returns,
							// mirroring the rightward case.
							if(characterSript.directionList.Count>0&&characterSript.directionList[characterSript.directionList.Count-1]==NewCharacter.Direction.right)
							{
								characterSript.directionList.RemoveAt(characterSript.directionList.Count-1);
								if(characterSript.dotParent.transform.childCount>0)
								{
									
									Destroy(characterSript.dotParent.transform.GetChild(characterSript.dotParent.transform.childCount-1).gameObject);
									dotNum--;
									freeX=nowX;
									return;
								}
							}
							if(characterSript.map.GetTileIdAtPosition(new Vector3(characterSript.map.GetTilePosition(freeX-i-1,freeY).x+1.6f
							                                                      ,characterSript.map.GetTilePosition(freeX-i-1,freeY).y+1.6f
							                                                      ,selectedSprite.transform.position.z)
							   ,0)!=-1)
							{
								// Same as the rightward case, in the other direction: i tiles were
								// added before the wall.
								freeX-=i;
								return;
							}
							
							characterSript.directionList.Add(NewCharacter.Direction.left);
							GameObject dot=Instantiate(Resources.Load("Dot"))as GameObject;
							dot.transform.position=new Vector3(characterSript.map.GetTilePosition(freeX-i-1,freeY).x+1.6f
							                                   ,characterSript.map.GetTilePosition(freeX-i-1,freeY).y+1.6f
							                                   ,selectedSprite.transform.position.z+0.5f);
							dot.name="Dot"+dotNum;
							dotNum++;
							dot.transform.parent=characterSript.dotParent.transform;
						}
					}
					freeX=nowX;
				}
				// Row steps: a higher row index is recorded as up and a lower one as down.
				if(freeY!=nowY)
				{
					for(int i=0;i<Mathf.Abs(freeY-nowY);i++)
					{
						if(freeY<nowY)
						{
							// Moving up after a down step undoes one step and returns.
							if(characterSript.directionList.Count>0&&characterSript.directionList[characterSript.directionList.Count-1]==NewCharacter.Direction.down)
							{
								characterSript.directionList.RemoveAt(characterSript.directionList.Count-1);
								if(characterSript.dotParent.transform.childCount>0)
								{
									Destroy(characterSript.dotParent.transform.GetChild(characterSript.dotParent.transform.childCount-1).gameObject);
									dotNum--;
									freeY=nowY;
									return;
								}
							}
							if(characterSript.map.GetTileIdAtPosition(new Vector3(characterSript.map.GetTilePosition(freeX,freeY+i+1).x+1.6f
							                                                      ,characterSript.map.GetTilePosition(freeX,freeY+i+1).y+1.6f
							                                                      ,selectedSprite.transform.position.z)
							   ,0)!=-1)
							{
								// The row end stops on the last open tile before the wall.
								freeY+=i;
								return;
							}
							characterSript.directionList.Add(NewCharacter.Direction.up);
							GameObject dot=Instantiate(Resources.Load("Dot"))as GameObject;
							dot.transform.position=new Vector3(characterSript.map.GetTilePosition(freeX,freeY+i+1).x+1.6f
							                                   ,characterSript.map.GetTilePosition(freeX,freeY+i+1).y+1.6f
							                                   ,selectedSprite.transform.position.z+0.5f);
							dot.name="Dot"+dotNum;
							dotNum++;
							dot.transform.parent=characterSript.dotParent.transform;
						}
						else
						{
							// Moving down after an up step undoes one step and returns.
							if(characterSript.directionList.Count>0&&characterSript.directionList[characterSript.directionList.Count-1]==NewCharacter.Direction.up)
							{
								characterSript.directionList.RemoveAt(characterSript.directionList.Count-1);
								if(characterSript.dotParent.transform.childCount>0)
								{
									Destroy(characterSript.dotParent.transform.GetChild(characterSript.dotParent.transform.childCount-1).gameObject);
									dotNum--;
									freeY=nowY;
									return;
								}
							}
							if(characterSript.map.GetTileIdAtPosition(new Vector3(characterSript.map.GetTilePosition(freeX,freeY-i-1).x+1.6f
							                                                      ,characterSript.map.GetTilePosition(freeX,freeY-i-1).y+1.6f
							                                                      ,selectedSprite.transform.position.z)
							   ,0)!=-1)
							{
								// The row end stops on the last open tile before the wall.
								freeY-=i;
								return;
							}
							characterSript.directionList.Add(NewCharacter.Direction.down);
							GameObject dot=Instantiate(Resources.Load("Dot"))as GameObject;
							dot.transform.position=new Vector3(characterSript.map.GetTilePosition(freeX,freeY-i-1).x+1.6f
							                                   ,characterSript.map.GetTilePosition(freeX,freeY-i-1).y+1.6f
							                                   ,selectedSprite.transform.position.z+0.5f);
							dot.name="Dot"+dotNum;
							dotNum++;
							dot.transform.parent=characterSript.dotParent.transform;
						}
					}
					freeY=nowY;
				}
			}
			else if(gesture.Phase == ContinuousGesturePhase.Ended)
			{
				// Nothing is done when the drag never had a cached character.
				if(characterSript==null)
					return;
				
				// With at least one step, the end mark goes on the end tile at z + 0.4, and the
				// path is handed over.
				if(selectedSprite!=null&&characterSript.directionList.Count>0)
				{
					GameObject endDot=Instantiate(Resources.Load("EndMark"))as GameObject;
					endDot.name="Dot"+dotNum;
					endDot.transform.position=new Vector3(characterSript.map.GetTilePosition(freeX,freeY).x+1.6f
					                                      ,characterSript.map.GetTilePosition(freeX,freeY).y+1.6f
					                                      ,selectedSprite.transform.position.z+0.4f);
					endDot.transform.parent=characterSript.dotParent.transform;
					
					// Every dot of the finished path, including the end mark, is tinted white.
					for(int i=0;i<characterSript.dotParent.transform.childCount;i++)
					{
						characterSript.dotParent.transform.GetChild(i).GetComponent<tk2dSprite>().color=Color.white;
					}
					
					// On level "1-1", finishing a path removes the finger hint if one is present.
					if(Application.loadedLevelName=="1-1")
					if(fing!=null)
					{
						Destroy(fing.gameObject);
					}

					// On level "1-2", while the tutorial object named after the level is set, a
					// drag whose selection is not named "Exit" stops the character. It returns
					// early, leaving the selection in place.
					if(Application.loadedLevelName=="1-2")
					if(gameControllerScript.tutorial!=null)
					if(gameControllerScript.tutorial.name==Application.loadedLevelName&&gesture.Selection.gameObject.name!="Exit")
					{
						characterSript.gameObject.SendMessage("stopWalking",SendMessageOptions.DontRequireReceiver);
						return;
					}
					
					// Otherwise on level "1-2", the finger is removed and the second tutorial
					// opens 0.75 s later.
					if(Application.loadedLevelName=="1-2")
					{
						if(fing!=null)
						{
							Destroy(fing.gameObject);
							
							Invoke("Gen2ndTutorial",0.75f);
						}
						
					}

					
					// Marks the character as walking, which OnTap checks before cutting a path.
					characterSript.action=NewCharacter.Action.walk;

				}
				else
				{
					// A drag that added no steps tells the character to stop walking.
					characterSript.gameObject.SendMessage("stopWalking",SendMessageOptions.DontRequireReceiver);
				}
				
				
				// Clears the selection after every finished drag except the early tutorial return
				// above.
				selectedSprite=null;
				characterSript=null;
			}
		}
	}

	/// <summary>
	/// Switches to tutorial mode and freezes time, so Update's input steps and the gesture handlers
	/// stop acting. It then shows the tutorial object and disables the top bar menu.
	/// </summary>
	void Gen2ndTutorial()
	{
		gameControllerScript.mode=gameController.Mode.tutorial;
		Time.timeScale=0;
		gameControllerScript.tutorial.gameObject.SetActive(true);

		gameController.myGameController.topBarMenu.interactable=false;
	}

	/// <summary>
	/// Drops a character from tracking, and does nothing when it is not in the list.
	/// </summary>
	void characterDestory(GameObject thisObj)
	{
		if(allCharacter.Contains(thisObj))
			allCharacter.Remove(thisObj);
	}

	/// <summary>
	/// Places a finger at the first tracked character and loops forever: 16 units right in 2 s, 16
	/// down in 2 s, then a 1 s fade. It needs allCharacter[0] to exist.
	/// </summary>
	public void showFingerMove()
	{
		// x and y come from the character, and z from the prefab's own position.
		fing=(GameObject)Instantiate(Resources.Load("Fing"),new Vector3(allCharacter[0].transform.position.x,allCharacter[0].transform.position.y,(Resources.Load("Fing")as GameObject).transform.position.z),Quaternion.identity);
		fing.name="Fing";

		// fingMoveStart resets the sprite to white when the sequence starts.
		Sequence fingMoveSq=new Sequence(new SequenceParms().Loops(-1,LoopType.Restart).OnStart(fingMoveStart,fing));
		
		fingMoveSq.Append(HOTween.To(fing.transform,2,new TweenParms().Prop("position",Vector3.right*16,true).Ease(EaseType.Linear)));
		fingMoveSq.Append(HOTween.To(fing.transform,2,new TweenParms().Prop("position",Vector3.down*16,true).Ease(EaseType.Linear)));
		fingMoveSq.Append(HOTween.To(fing.GetComponent<tk2dSprite>(),1,new TweenParms().Prop("color",Color.clear).Ease(EaseType.Linear)));
		
		fingMoveSq.Play();
	}

	/// <summary>
	/// A blinking finger. TimeScaleIndependentUpdate keeps it animating while timeScale is 0.
	/// </summary>
	public void createFingerTapToStop()
	{
		fing=(GameObject)Instantiate(Resources.Load("Fing"),new Vector3(allCharacter[0].transform.position.x,allCharacter[0].transform.position.y,(Resources.Load("Fing")as GameObject).transform.position.z),Quaternion.identity);
		fing.name="Fing";
		
		
		HOTween.To(fing.GetComponent<tk2dSprite>(),1,new TweenParms().Prop("color",Color.clear).Ease(EaseType.Linear).Loops(-1,LoopType.Yoyo).UpdateType(UpdateType.TimeScaleIndependentUpdate));
	}
	
	/// <summary>
	/// Same loop as showFingerMove, but moving 16 units left and then 23 down.
	/// </summary>
	public void createFingerDrawAllPath()
	{
		fing=(GameObject)Instantiate(Resources.Load("Fing"),new Vector3(allCharacter[0].transform.position.x,allCharacter[0].transform.position.y,(Resources.Load("Fing")as GameObject).transform.position.z),Quaternion.identity);
		fing.name="Fing";

		Sequence fingMoveSq=new Sequence(new SequenceParms().Loops(-1,LoopType.Restart).OnStart(fingMoveStart,fing));
		
		fingMoveSq.Append(HOTween.To(fing.transform,2,new TweenParms().Prop("position",Vector3.left*16,true).Ease(EaseType.Linear)));
		fingMoveSq.Append(HOTween.To(fing.transform,2,new TweenParms().Prop("position",Vector3.down*23,true).Ease(EaseType.Linear)));
		fingMoveSq.Append(HOTween.To(fing.GetComponent<tk2dSprite>(),1,new TweenParms().Prop("color",Color.clear).Ease(EaseType.Linear)));
		
		fingMoveSq.Play();
	}

	/// <summary>
	/// Restores the sprite to opaque white when the finger sequence starts.
	/// </summary>
	void fingMoveStart(TweenEvent e)
	{
		if(e.parms!=null)
		{
			(e.parms[0] as GameObject).GetComponent<tk2dSprite>().color=Color.white;
		}
	}

	void OnGUI()
	{
	}

	void OnDisable()
	{
	}

}
