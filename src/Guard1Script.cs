/*
 * Moves a guard along a tile path given as a list of steps, turns its head sprite toward the way
 * it moves, and kills the player when a character is touched or sighted. Awake turns the path
 * steps into tile-centred world points, and FixedUpdate walks between them. In Yoyo mode the guard
 * goes back and forth, pausing at each end. In repeat mode it loops. lookOutTime, counted down in
 * Update, ends each pause. animationHead starts a clockwise or anticlockwise head clip, and
 * FixedUpdate stops the clip once the head sprite matches targetDirection.
 */
using UnityEngine;
using System.Collections.Generic;

public class Guard1Script : MonoBehaviour {
	public enum DirectionMode{up, down};
	public enum MovingDirection{up, down, left, right};
	public enum Mode{stand, walk, chase};
	public enum LookType{Yoyo, repeat};
	public enum LookDirectionAtA{up, down, left, right};
	public enum LookDirectionAtB{up, down, left, right};

	public LookDirectionAtA lookDirectionAtA;
	public LookDirectionAtB lookDirectionAtB;
	public LookType lookType;
	public DirectionMode directionMode;
	public Mode mode;
	public tk2dSpriteAnimator head;
	public GameObject scan;
	public List<MovingDirection> path = new List<MovingDirection>();

	private List<Vector3> pathPos = new List<Vector3>();
	private tk2dSpriteAnimator selfAnimator;
	private Vector3 direction;
	/// <summary>
	/// Index into pathPos of the point being walked to. It starts at 1 because index 0 holds the
	/// spawn point.
	/// </summary>
	private int currentStep = 1;
	/// <summary>
	/// Seconds left in the current pause at a path end. Update switches stand back to walk once
	/// this runs out.
	/// </summary>
	public float lookOutTime = 0;
	public float lookOutTimeReset = 5;
	/// <summary>
	/// Head facing, as the number in the head sprite names "1" to "8". It is updated only when a
	/// head clip is stopped.
	/// </summary>
	public int currentDirection = 0;
	public int targetDirection = 0;
	private gameController gameControllerScript;
	private tk2dTileMap map;
	/// <summary>
	/// While true, FixedUpdate does no walking and keeps the head halted.
	/// </summary>
	private bool hitCharacter;

	void Awake () {
		gameControllerScript = gameController.myGameController;
		map = gameControllerScript.mapData;
		int mapX = 0;
		int mapY = 0;
		// The spawn tile's coordinates seed the walk below. Each path step moves them by one tile.
		map.GetTileAtPosition(transform.position, out mapX, out mapY);
		// Snaps the guard to its tile plus 1.6 on both axes, so every path point has the same
		// offset from its tile.
		transform.position = new Vector3(map.GetTilePosition(mapX, mapY).x+1.6f, map.GetTilePosition(mapX, mapY).y+1.6f, transform.position.z);
		selfAnimator = gameObject.GetComponent<tk2dSpriteAnimator>();
		pathPos.Add(transform.position);
		currentDirection = 0;
		targetDirection = 0;
		// Builds one point per step. Example: from tile (3,4), the steps [up, right] give the
		// points (3,4), (3,5) and (4,5), each offset as above.
		for(int i=0; i<path.Count; i++){
			switch(path[i]){
			case MovingDirection.up:
				mapY++;
				pathPos.Add(new Vector3(map.GetTilePosition(mapX, mapY).x+1.6f, map.GetTilePosition(mapX, mapY).y+1.6f, transform.position.z));
				break;
			case MovingDirection.down:
				mapY--;
				pathPos.Add(new Vector3(map.GetTilePosition(mapX, mapY).x+1.6f, map.GetTilePosition(mapX, mapY).y+1.6f, transform.position.z));
				break;
			case MovingDirection.left:
				mapX--;
				pathPos.Add(new Vector3(map.GetTilePosition(mapX, mapY).x+1.6f, map.GetTilePosition(mapX, mapY).y+1.6f, transform.position.z));
				break;
			case MovingDirection.right:
				mapX++;
				pathPos.Add(new Vector3(map.GetTilePosition(mapX, mapY).x+1.6f, map.GetTilePosition(mapX, mapY).y+1.6f, transform.position.z));
				break;
			}
		}

		if(lookType == LookType.repeat){
			mode = Mode.walk;
		}else if(lookType == LookType.Yoyo){
			// Yoyo guards begin with a pause at end A, facing lookDirectionAtA.
			lookOutTime = lookOutTimeReset;
			switch(lookDirectionAtA){
			case LookDirectionAtA.up:
				head.GetComponent<tk2dSprite>().spriteId = head.GetComponent<tk2dSprite>().GetSpriteIdByName("5");
				// Vector3.Lerp clamps its factor to 1, so once deltaTime*500 reaches 1 the scan is
				// set straight to the target angle.
				scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles, new Vector3(0,0,180), Time.deltaTime*500);
				break;
			case LookDirectionAtA.down:
				head.GetComponent<tk2dSprite>().spriteId = head.GetComponent<tk2dSprite>().GetSpriteIdByName("1");
				scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles, Vector3.zero, Time.deltaTime*500);
				break;
			case LookDirectionAtA.left:
				head.GetComponent<tk2dSprite>().spriteId = head.GetComponent<tk2dSprite>().GetSpriteIdByName("3");
				scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles, new Vector3(0,0,270), Time.deltaTime*500);
				break;
			case LookDirectionAtA.right:
				head.GetComponent<tk2dSprite>().spriteId = head.GetComponent<tk2dSprite>().GetSpriteIdByName("7");
				scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles, new Vector3(0,0,90), Time.deltaTime*500);
				break;
			}
		}

		// Reads the initial facing back from the head sprite. currentDirection stays 0 if no
		// sprite named "1" to "8" matches.
		for(int c=1; c<9; c++){
			if(head.GetComponent<tk2dSprite>().spriteId == head.GetComponent<tk2dSprite>().GetSpriteIdByName(c.ToString())){ 
				currentDirection = c;
				break;
			}
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Keeps the scan child pinned to the guard's origin; only its rotation changes.
		scan.transform.localPosition = Vector3.zero;
		if(lookOutTime > 0){
			lookOutTime -= Time.deltaTime;
			// Clamps to zero and resumes walking only when the countdown passes below zero while
			// standing.
			if(lookOutTime < 0){
				lookOutTime = 0;
				if(mode == Mode.stand){
					mode = Mode.walk;
				}
			}
		}
	}

	void FixedUpdate () {
		if(hitCharacter == false){
			// Walking needs a point still ahead. currentStep < Count guards the indexing below.
			if(mode == Mode.walk && pathPos.Count > 0 && currentStep < pathPos.Count){
				// The z value is replaced by the guard's own z, so the heading lies in the 2D
				// plane.
				direction = (new Vector3(pathPos[currentStep].x, pathPos[currentStep].y, transform.position.z) - transform.position).normalized;
				setScanPivot(direction);
				if(!selfAnimator.IsPlaying("walking")){
					selfAnimator.Play("walking");
				}
				// A guard within 0.125 units counts as arrived. Otherwise it keeps stepping toward
				// the point at 3.5 units per second.
				if(Vector3.Distance(transform.position, new Vector3(pathPos[currentStep].x, pathPos[currentStep].y, transform.position.z)) < 0.125f){
					if(lookType == LookType.Yoyo){
						if(directionMode == DirectionMode.up){
							currentStep++;
							if(currentStep >= pathPos.Count){
								transform.Translate(Vector3.zero);
								mode = Mode.stand;
								lookOutTime = lookOutTimeReset;
								directionMode = DirectionMode.down;
								// The last point has just been reached, so the way back starts at
								// the one before it. Example: with 3 points, index 3 overflows,
								// and the guard pauses and then heads to 1, 0, and below 0.
								currentStep = pathPos.Count-2;
								switch(lookDirectionAtB){
								case LookDirectionAtB.up:
									targetDirection = 5;
									animationHead();
									break;
								case LookDirectionAtB.down:
									targetDirection = 1;
									animationHead();
									break;
								case LookDirectionAtB.left:
									targetDirection = 3;
									animationHead();
									break;
								case LookDirectionAtB.right:
									targetDirection = 7;
									animationHead();
									break;
								}
							}
						}else if(directionMode == DirectionMode.down){
							currentStep--;
							if(currentStep < 0){
								transform.Translate(Vector3.zero);
								mode = Mode.stand;
								lookOutTime = lookOutTimeReset;
								directionMode = DirectionMode.up;
								// After reaching index 0 the next target is 1, mirroring the
								// turnaround at end B.
								currentStep = 1;
								switch(lookDirectionAtA){
								case LookDirectionAtA.up:
									targetDirection = 5;
									animationHead();
									break;
								case LookDirectionAtA.down:
									targetDirection = 1;
									animationHead();
									break;
								case LookDirectionAtA.left:
									targetDirection = 3;
									animationHead();
									break;
								case LookDirectionAtA.right:
									targetDirection = 7;
									animationHead();
									break;
								}
							}
						}
					}else if(lookType == LookType.repeat){
						currentStep++;
						if(currentStep >= pathPos.Count){
							// Wraps to index 1, so the spawn point at index 0 is only ever the
							// start.
							currentStep = 1;
						}
					}
				}else{
					// Inside FixedUpdate, Time.deltaTime gives the fixed step, so the speed does
					// not depend on frame rate.
					transform.Translate(direction*3.5f*Time.deltaTime);
				}
			}

			if(mode == Mode.stand){
				if(selfAnimator.IsPlaying("walking")){
					selfAnimator.Stop();
				}
			}

			// Ends a head turn: once the clip shows the target sprite, the clip is stopped and the
			// new facing is recorded.
			if(head.GetComponent<tk2dSprite>().spriteId == head.GetComponent<tk2dSprite>().GetSpriteIdByName(targetDirection.ToString())){
				if(head.Playing){
					head.Stop();
					currentDirection = targetDirection;
				}
			}

			// Aims the scan by the raw sprite id shown on the head. Ids not listed leave the angle
			// unchanged.
			switch(head.GetComponent<tk2dSprite>().spriteId){
			case 1:
				scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles, Vector3.zero, Time.deltaTime*500);
				break;
			case 9:
				scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles, new Vector3(0,0,315), Time.deltaTime*500);
				break;
			case 8:
				scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles, new Vector3(0,0,270), Time.deltaTime*500);
				break;
			case 2:
				scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles, new Vector3(0,0,225), Time.deltaTime*500);
				break;
			case 11:
				scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles, new Vector3(0,0,180), Time.deltaTime*500);
				break;
			case 4:
				scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles, new Vector3(0,0,135), Time.deltaTime*500);
				break;
			case 7:
				scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles, new Vector3(0,0,90), Time.deltaTime*500);
				break;
			case 5:
				scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles, new Vector3(0,0,45), Time.deltaTime*500);
				break;
			}
		}else{
			// When a hit is flagged, any head turn in progress is cut off and the target counts as
			// reached.
			head.Stop();
			currentDirection = targetDirection;
		}
	}


	
	/// <summary>
	/// Rounds each part of the unit move direction to pick one of eight facings. Example: (0.71,
	/// 0.71) rounds to (1, 1), so it faces 6. A turn starts only if the head isn't already on that
	/// sprite.
	/// </summary>
	void setScanPivot(Vector3 dir){
		if(Mathf.RoundToInt(dir.x) == 1 && Mathf.RoundToInt(dir.y) == 0){
			if(head.GetComponent<tk2dSprite>().spriteId != head.GetComponent<tk2dSprite>().GetSpriteIdByName("7"))
			 	if(!head.Playing){
					targetDirection = 7;
					animationHead();
				}
		}else if(Mathf.RoundToInt(dir.x) == 0 && Mathf.RoundToInt(dir.y) == 1){
			if(head.GetComponent<tk2dSprite>().spriteId != head.GetComponent<tk2dSprite>().GetSpriteIdByName("5"))
			if(!head.Playing){
					targetDirection = 5;
					animationHead();
			 }
		}else if(Mathf.RoundToInt(dir.x) == -1 && Mathf.RoundToInt(dir.y) == 0){
			if(head.GetComponent<tk2dSprite>().spriteId != head.GetComponent<tk2dSprite>().GetSpriteIdByName("3"))
			if(!head.Playing){
					targetDirection = 3;
					animationHead();
			 }
		}else if(Mathf.RoundToInt(dir.x) == 0 && Mathf.RoundToInt(dir.y) == -1){
			if(head.GetComponent<tk2dSprite>().spriteId != head.GetComponent<tk2dSprite>().GetSpriteIdByName("1"))
			if(!head.Playing){
					targetDirection = 1;
					animationHead();
			 }
		}else if(Mathf.RoundToInt(dir.x) == 1 && Mathf.RoundToInt(dir.y) == 1){
			if(head.GetComponent<tk2dSprite>().spriteId != head.GetComponent<tk2dSprite>().GetSpriteIdByName("6"))
			if(!head.Playing){
					targetDirection = 6;
					animationHead();
				}
		}else if(Mathf.RoundToInt(dir.x) == -1 && Mathf.RoundToInt(dir.y) == 1){
			if(head.GetComponent<tk2dSprite>().spriteId != head.GetComponent<tk2dSprite>().GetSpriteIdByName("4")){
				if(!head.Playing){
					targetDirection = 4;
					animationHead();
				}
			}
		}else if(Mathf.RoundToInt(dir.x) == -1 && Mathf.RoundToInt(dir.y) == -1){
			if(head.GetComponent<tk2dSprite>().spriteId != head.GetComponent<tk2dSprite>().GetSpriteIdByName("2"))
			if(!head.Playing){
					targetDirection = 2;
					animationHead();
			}
		}else if(Mathf.RoundToInt(dir.x) == 1 && Mathf.RoundToInt(dir.y) == -1){
			if(head.GetComponent<tk2dSprite>().spriteId != head.GetComponent<tk2dSprite>().GetSpriteIdByName("8")){
				targetDirection = 8;
				animationHead();
			}
		}
	}

	/// <summary>
	/// Chooses which way to spin the head from currentDirection to targetDirection. Clockwise
	/// starts at frame currentDirection-1 and anticlockwise at frame 9-currentDirection. Example:
	/// going from 3 to 5 plays clockwise from frame 2, and going from 7 to 5 plays anticlockwise
	/// from frame 2. When both numbers are equal, most cases start no clip.
	/// </summary>
	void animationHead(){
		switch(targetDirection){
		case 1:
			if(currentDirection <5){
				head.PlayFromFrame("antiClockwise",(8-currentDirection)+1);
			}else{
				head.PlayFromFrame("clockwise",currentDirection-1);
			}
			break;
		case 2:
			if(currentDirection > targetDirection && currentDirection <= 6){
				head.PlayFromFrame("antiClockwise",(8-currentDirection)+1);
			}else if(targetDirection > currentDirection || currentDirection > 6){
				head.PlayFromFrame("clockwise",currentDirection-1);
			}
			break;
		case 3:
			if(currentDirection > targetDirection && currentDirection <= 7){
				head.PlayFromFrame("antiClockwise",(8-currentDirection)+1);
			}else if(targetDirection > currentDirection || currentDirection > 7){
				head.PlayFromFrame("clockwise",currentDirection-1);
			}
			break;
		case 4:
			if(currentDirection > targetDirection){
				head.PlayFromFrame("antiClockwise",(8-currentDirection)+1);
			}else if(targetDirection > currentDirection){
				head.PlayFromFrame("clockwise",currentDirection-1);
			}
			break;
		case 5:
			if(currentDirection > targetDirection){
				head.PlayFromFrame("antiClockwise",(8-currentDirection)+1);
			}else if(targetDirection > currentDirection){
				head.PlayFromFrame("clockwise",currentDirection-1);
			}
			break;
		case 6:
			if(currentDirection > targetDirection || currentDirection == 1){
				head.PlayFromFrame("antiClockwise",(8-currentDirection)+1);
			}else if(targetDirection > currentDirection && currentDirection >= 2){
				head.PlayFromFrame("clockwise",currentDirection-1);
			}
			break;
		case 7:
			if(currentDirection > targetDirection){
				head.PlayFromFrame("antiClockwise",(8-currentDirection)+1);
			}else if(targetDirection > currentDirection){
				// The facing is four steps from 7, either way round, so the direction of the turn
				// is picked at random.
				if(targetDirection-currentDirection == 4){
					switch(Random.Range(0,2)){
					case 0:
						head.PlayFromFrame("clockwise",currentDirection-1);
						break;
					case 1:
						head.PlayFromFrame("antiClockwise",(8-currentDirection)+1);
						break;
					}
				}else if(targetDirection-currentDirection > 4){
					head.PlayFromFrame("antiClockwise",(8-currentDirection)+1);
				}else if(targetDirection-currentDirection < 4){
					head.PlayFromFrame("clockwise",currentDirection-1);
				}
			}
			break;
		case 8:
			// Only starts a turn when no head clip is running.
			if(!head.Playing){
				if(currentDirection <= 4){
					head.PlayFromFrame("antiClockwise",(8-currentDirection)+1);
				}else{
					head.PlayFromFrame("clockwise",currentDirection-1);
				}
			}
			break;
		}
	}
	
	void OnTriggerEnter2D(Collider2D other){
		Debug.Log("Detect " + other.name);
		if(other.transform.tag == "character"){
			// Only the character's box collider counts as contact, so other colliders on that
			// object are ignored.
			if(other is BoxCollider2D){
				gameControllerScript.die(GameAnalytic.FailType.Guard, other.transform);
			}
		}
	}

	void HitCharacter(){
		hitCharacter = true;
	}

	public void characterDetected(Transform character){
		// Casts from the guard toward the character, but only against the Default layer. The kill
		// happens only if the first thing hit is tagged character, so walls on that layer block
		// the sight line.
		RaycastHit2D ray = Physics2D.Raycast(transform.position, character.position - transform.position, Mathf.Infinity, 1<<LayerMask.NameToLayer("Default"));
		Debug.Log(ray.transform.name);
		if(ray.transform.tag == "character"){
			hitCharacter = true;
			gameControllerScript.die(GameAnalytic.FailType.Guard, character);
		}
	}
}
