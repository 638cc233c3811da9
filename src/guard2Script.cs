/*
 * Walks a guard along a tile path and turns its head and scan cone through eight directions. Awake
 * snaps the guard to its tile, turns the inspector move list into world waypoints and sets the
 * first facing. FixedUpdate walks between waypoints, turns the head through setScanPivot and
 * animationHead, and runs the look-around sequence that midScan tracks. A Yoyo guard walks to the
 * end, pauses and walks back, while a repeat guard loops; Update counts down each pause and
 * restarts walking.
 */
using UnityEngine;
using System.Collections.Generic;

public class Guard2Script : MonoBehaviour 
{
	public enum MovingDirection{up,down,left,right};
	/// <summary>
	/// Each entry is one tile move; Awake turns path[i] into the step from pathPos[i] to
	/// pathPos[i+1], so pathPos ends with path.Count + 1 points.
	/// </summary>
	public List<MovingDirection> path = new List<MovingDirection>();
	private List<Vector3> pathPos = new List<Vector3>();
	
	// ENUM AND VARIABLE FOR YOYO OR REPEAT
	public enum LookDirectionAtA{up,down,left,right};
	public LookDirectionAtA lookDirectionAtA;
	public enum LookDirectionAtB{up,down,left,right};
	public LookDirectionAtB lookDirectionAtB;
	public enum LookType{Yoyo,repeat};
	public LookType lookType;

	// ENUM AND VARIABLE FOR UP OR DOWN
	public enum DirectionMode{up,down};
	public DirectionMode directionMode;

	// ENUM AND VARIABLE FOR HEAD ROTATION WHEN WALK
	public enum Mode{stand,walk,chase};
	public Mode mode;

	// VISUAL OBJECT
	public tk2dSpriteAnimator head;
	public GameObject scan;

	private tk2dSpriteAnimator selfAnimator;

	// DIRECTION VARIABLES
	private Vector3 direction;

	public float lookOutTime;
	private float lookOutTimeReset = 5f;
		
	/// <summary>
	/// Directions 1 to 8 are head sprite names: by setScanPivot's mapping 1 is down, 3 left, 5 up,
	/// 7 right, and the even numbers are the diagonals between them, rising clockwise on screen.
	/// </summary>
	public int currentDirection;
	public int targetDirection;
	private tk2dTileMap map;

	/// <summary>
	/// Index in pathPos of the waypoint being walked to; it starts at 1 because pathPos[0] is where
	/// the guard already stands.
	/// </summary>
	private int currentStep = 1;
	/// <summary>
	/// Look-around phase: -1 means none and lets walking run; 0, 1 and 2 are the three head turns
	/// of one scan.
	/// </summary>
	private int midScan = -1;
	/// <summary>
	/// A scan starts when the next waypoint index is a multiple of this; it must be non-zero,
	/// because % by zero throws.
	/// </summary>
	public int stepBeforeTrack;

	void Awake () 
	{
		map = GameObject.FindGameObjectWithTag("map").GetComponent<tk2dTileMap>();
		int xIndex = 0;
		int yIndex = 0;
		map.GetTileAtPosition(transform.position, out xIndex, out yIndex); 
		transform.position = new Vector3(map.GetTilePosition(xIndex,yIndex).x + 1.6f,
		                       			 map.GetTilePosition(xIndex,yIndex).y + 1.6f,
		                       			 transform.position.z);
		selfAnimator = gameObject.GetComponent<tk2dSpriteAnimator>();

		// Build Path
		pathPos.Add(transform.position);

		currentDirection = 0;
		targetDirection = 0;

		// Each move shifts the tile index by one and records that tile; for example, up then right
		// from tile (2,3) adds tiles (2,4) and then (3,4).
		for(int i=0; i<path.Count;i++)
		{
			switch(path[i])
			{
			case MovingDirection.up:
				{
					yIndex++;
					pathPos.Add(new Vector3(map.GetTilePosition(xIndex,yIndex).x + 1.6f,
					                        map.GetTilePosition(xIndex,yIndex).y + 1.6f,
					                        transform.position.z));
				}
				break;
			case MovingDirection.down:
				{
					yIndex--;
					pathPos.Add(new Vector3(map.GetTilePosition(xIndex,yIndex).x + 1.6f,
					                        map.GetTilePosition(xIndex,yIndex).y + 1.6f,
					                        transform.position.z));
				}
				break;
			case MovingDirection.left:
				{
					xIndex--;
					pathPos.Add(new Vector3(map.GetTilePosition(xIndex,yIndex).x + 1.6f,
					                        map.GetTilePosition(xIndex,yIndex).y + 1.6f,
					                        transform.position.z));
				}
				break;
			case MovingDirection.right:
				{
					xIndex++;
					pathPos.Add(new Vector3(map.GetTilePosition(xIndex,yIndex).x + 1.6f,
					                        map.GetTilePosition(xIndex,yIndex).y + 1.6f,
					                        transform.position.z));
				}
				break;
			default: break;
			}
		}

		// repeat or yoyo
		if(lookType == LookType.repeat)
		{
			// repeat
			mode = Mode.walk;
			// Repeat guards start walking at once; Yoyo guards keep their inspector mode and get a
			// lookOutTime pause instead. Both face lookDirectionAtA.
			switch(lookDirectionAtA)
			{
				//up
				case LookDirectionAtA.up:
					{
						head.GetComponent<tk2dSprite>().spriteId = 11;
						// Vector3.Lerp clamps its factor to 1, so with Time.deltaTime * 500 the
						// scan snaps to the angle whenever deltaTime is at least 0.002 s.
						scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles,new Vector3(0,0,180),Time.deltaTime * 500);
					}
					break;

				// down
				case LookDirectionAtA.down:
					{
						head.GetComponent<tk2dSprite>().spriteId = 1;
						scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles,new Vector3(0,0,0),Time.deltaTime * 500);
					}
					break;

				// left
				case LookDirectionAtA.left:
					{
						head.GetComponent<tk2dSprite>().spriteId = 8;
						scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles,new Vector3(0,0,270),Time.deltaTime * 500);
					}
					break;

				//right
				case LookDirectionAtA.right:
					{
						head.GetComponent<tk2dSprite>().spriteId = 7;
						scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles,new Vector3(0,0,90),Time.deltaTime * 500);					
					}
					break;
			}
		}
		
		// yoyo
		else if(lookType == LookType.Yoyo)
		{
			// The timer lets Update switch a standing guard to walking after 5 seconds.
			lookOutTime = lookOutTimeReset;
			switch(lookDirectionAtA)
			{
				//up
				case LookDirectionAtA.up:
					{
						head.GetComponent<tk2dSprite>().spriteId = 11;
						scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles,new Vector3(0,0,180),Time.deltaTime * 500);
					}
					break;
				
				// down
				case LookDirectionAtA.down:
					{
						head.GetComponent<tk2dSprite>().spriteId = 1;
						scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles,new Vector3(0,0,0),Time.deltaTime * 500);
					}
					break;
				
				// left
				case LookDirectionAtA.left:
					{
						head.GetComponent<tk2dSprite>().spriteId = 8;
						scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles,new Vector3(0,0,270),Time.deltaTime * 500);
					}
					break;
				
				//right
				case LookDirectionAtA.right:
					{
						head.GetComponent<tk2dSprite>().spriteId = 7;
						scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles,new Vector3(0,0,90),Time.deltaTime * 500);					
					}
					break;
			}
		}

		// Recovers the direction number from the head's sprite by name; if no name from 1 to 8
		// matches, currentDirection stays 0.
		for(int a=1;a<9;a++)
		{
			if(head.GetComponent<tk2dSprite>().spriteId == head.GetComponent<tk2dSprite>().GetSpriteIdByName(a.ToString()))
			{
				currentDirection = a;
				break;
			}
		}
	}

	void Start () 
	{
	
	}
	
	void Update () 
	{
		scan.transform.GetChild(0).localEulerAngles = new Vector3(0, 0, 0);
			
		if(lookOutTime > 0)
		{
			lookOutTime -= Time.deltaTime;
			// Once the countdown passes below zero it is clamped to 0, which ends the countdown,
			// and a standing guard resumes walking.
			if(lookOutTime < 0)
			{
				lookOutTime = 0;
				if(mode == Mode.stand)
				{
					mode = Mode.walk;
				}
			}
		}
	}

	void FixedUpdate()
	{
		// Moving around.
		if(mode == Mode.walk && pathPos.Count > 0 && currentStep < pathPos.Count && midScan == -1)
		{
			// Reached only in walk mode with no look-around running and a valid currentStep; the
			// direction is normalised so setScanPivot can round it to a grid step.
			direction = new Vector3(pathPos[currentStep].x,pathPos[currentStep].y,transform.position.z) - transform.position;
			direction = direction.normalized;
			setScanPivot(direction);

			//Playing animation.
			if(!selfAnimator.IsPlaying("walking"))
			{
				selfAnimator.Play("walking");
			}

			//next step.
			if(Vector3.Distance(transform.position,new Vector3(pathPos[currentStep].x,pathPos[currentStep].y,transform.position.z)) < 0.125f)
			{
				// Arrival counts within 0.125 units; at the default 0.02 s fixed step each move
				// covers 3.5 * 0.02 = 0.07 units, too short to pass over that zone.
				if(lookType == LookType.Yoyo)
				{
					//direction up
					if(directionMode == DirectionMode.up)
					{
						currentStep++;
						
						// The test uses the index of the next waypoint, not the one just reached.
						// Example: with currentDirection 7 the target becomes 5; with
						// currentDirection 1, 1 - 2 wraps to 7.
						if(currentStep%stepBeforeTrack == 0 && currentStep < pathPos.Count)
						{
							midScan = 0;
							targetDirection = currentDirection;
							targetDirection = targetDirection - 2;
							if(targetDirection < 1)
							{
								targetDirection = 8 + targetDirection;
							}

							animationHead();
						}
					
						// Past the last waypoint: stand for 5 seconds, reverse, and aim next at
						// Count - 2, the point just before the end where the guard now stands.
						if(currentStep >= pathPos.Count)
						{
							transform.Translate(Vector3.zero);
							mode = Mode.stand;
							lookOutTime = lookOutTimeReset;

							directionMode = DirectionMode.down;
							currentStep = pathPos.Count - 2;

							//Animate towards look out direction.
							switch(lookDirectionAtB)
							{
								case LookDirectionAtB.up:
								{
									targetDirection = 5;
									animationHead();
								}
								break;

								case LookDirectionAtB.down:
								{
									targetDirection = 1;
									animationHead();
								}
								break;

								case LookDirectionAtB.left:
								{
									targetDirection = 3;
									animationHead();
								}
								break;

								case LookDirectionAtB.right:
								{
									targetDirection = 7;
									animationHead();
								}
								break;
							}
						}
					}
					
					// direction down
					else if(directionMode == DirectionMode.down)
					{
						currentStep--;

						// Going down, arriving at waypoint 1 sets currentStep to 0, and 0 %
						// stepBeforeTrack is 0, so a scan starts there.
						if(currentStep%stepBeforeTrack == 0 && currentStep < pathPos.Count)
						{
							midScan = 0;
							targetDirection = currentDirection;
							targetDirection = targetDirection - 2;
							if(targetDirection < 1)
							{
								targetDirection = 8 + targetDirection;
							}
							
							animationHead();
						}
					
						// After the start point the index is -1: stand, reverse to up, aim next at
						// waypoint 1, and face lookDirectionAtA.
						if(currentStep < 0)
						{
							transform.Translate(Vector3.zero);
							mode = Mode.stand;
							lookOutTime = lookOutTimeReset;

							directionMode = DirectionMode.up;
							currentStep = 1;
						
							//Animate towards look out direction.
							switch(lookDirectionAtA)
							{
								case LookDirectionAtA.up:
								{
									targetDirection = 5;
									animationHead();
								}
								break;
							
								case LookDirectionAtA.down:
								{
									targetDirection = 1;
									animationHead();
								}
								break;
							
								case LookDirectionAtA.left:
								{
									targetDirection = 3;
									animationHead();
								}
								break;
							
								case LookDirectionAtA.right:
								{
									targetDirection = 7;
									animationHead();
								}
								break;
							}
						}
					}
				}
				
				// repeat
				else if(lookType == LookType.repeat)
				{
					currentStep++;

					// path[currentStep-2] is the move just made and path[currentStep-1] the next
					// one, so a repeat guard scans only before going straight on; currentStep is
					// at least 2 here, so both indexes are valid.
					if(currentStep%stepBeforeTrack == 0 && currentStep < pathPos.Count && path[currentStep-1] == path[currentStep-2])
					{
						midScan = 0;
						targetDirection = currentDirection;
						targetDirection = targetDirection - 2;
						if(targetDirection < 1)
						{
							targetDirection = 8 + targetDirection;
						}
						
						animationHead();
					}

					// reset
					if(currentStep >= pathPos.Count)
					{
						// The loop skips pathPos[0]: from the last waypoint the guard heads
						// straight to pathPos[1].
						currentStep = 1;
					}
				}
			}
			else
			{
				// Moves 3.5 units per second toward the waypoint; inside FixedUpdate,
				// Time.deltaTime is the fixed step.
				transform.Translate(direction*3.5f*Time.deltaTime);
			}
		}

		if(mode == Mode.stand)
		{
			if(selfAnimator.IsPlaying("walking"))
			{
				selfAnimator.Stop();
			}
		}

		//Check if animation completed.
		if(head.GetComponent<tk2dSprite>().spriteId == head.GetComponent<tk2dSprite>().GetSpriteIdByName(targetDirection.ToString()) && head.Playing)
		{
			// A turn ends when the head shows the sprite named targetDirection while playing. The
			// phases then chain: phase 0 turns +4 (half a circle, wrapping 9 to 12 back to 1 to
			// 4), phase 1 turns -2, and phase 2 ends the scan. Example: 5 goes to 1 and then to 7.
			head.Stop();
			currentDirection = targetDirection;
			
			if(midScan == 0)
			{
				targetDirection = targetDirection + 4;
				if(targetDirection > 8)
				{
					targetDirection = 0 + targetDirection - 8;
				}

				animationHead();
				midScan = 1;
			}

			else if(midScan == 1)
			{
				targetDirection = targetDirection - 2;
				if(targetDirection < 1)
				{
					targetDirection = 8 + targetDirection;
				}
				
				animationHead();
				midScan = 2;
			}

			else if(midScan == 2)
			{
				midScan = -1;
			}
		}
		
		//animating sign head.
		switch(head.GetComponent<tk2dSprite>().spriteId)
		{
			//down
			case 1:
				// These cases key on raw sprite ids, not on the direction names 1 to 8; each id
				// maps to a scan angle, 45 degrees apart, with down at 0 and up at 180.
				scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles,new Vector3(0,0,0),Time.deltaTime * 500);
				break;
			//down-left
			case 9:
				scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles,new Vector3(0,0,315),Time.deltaTime * 500);
				break;
			//left
			case 8:
				scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles,new Vector3(0,0,270),Time.deltaTime * 500);
				break;
			//up-left
			case 2:
				scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles,new Vector3(0,0,225),Time.deltaTime * 500);
				break; 
			//up
			case 11:
				scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles,new Vector3(0,0,180),Time.deltaTime * 500);
				break; 
			//up-right
			case 4:
				scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles,new Vector3(0,0,135),Time.deltaTime * 500);
				break; 
			//right
			case 7:
				scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles,new Vector3(0,0,90),Time.deltaTime * 500);
				break; 
			//down-right
			case 5:
				scan.transform.localEulerAngles = Vector3.Lerp(scan.transform.localEulerAngles,new Vector3(0,0,45),Time.deltaTime * 500);
				break; 
		}
	}

	void OnTriggerEnter(Collider other)
	{
	}

	void setScanPivot(Vector3 dir)
	{
		// Normalised moves round to one of eight (x, y) pairs; a turn starts only if the head is
		// not already showing that direction and no turn is playing. A zero direction matches no
		// case.
		if(Mathf.RoundToInt(dir.x) == 1 && Mathf.RoundToInt(dir.y) == 0)
		{
			if(head.GetComponent<tk2dSprite>().spriteId != head.GetComponent<tk2dSprite>().GetSpriteIdByName("7")
			   && !head.Playing)
			{
				targetDirection = 7;
				animationHead();
			}
		}
		
		else if(Mathf.RoundToInt(dir.x) == 0 && Mathf.RoundToInt(dir.y) == 1)
		{
			if(head.GetComponent<tk2dSprite>().spriteId != head.GetComponent<tk2dSprite>().GetSpriteIdByName("5")
			   && !head.Playing)
			{
				targetDirection = 5;
				animationHead();
			}
		}
		
		else if(Mathf.RoundToInt(dir.x) == -1 && Mathf.RoundToInt(dir.y) == 0)
		{
			if(head.GetComponent<tk2dSprite>().spriteId != head.GetComponent<tk2dSprite>().GetSpriteIdByName("3")
			   && !head.Playing)
			{
				targetDirection = 3;
				animationHead();
			}
		}
		
		else if(Mathf.RoundToInt(dir.x) == 0 && Mathf.RoundToInt(dir.y) == -1)
		{
			if(head.GetComponent<tk2dSprite>().spriteId != head.GetComponent<tk2dSprite>().GetSpriteIdByName("1")
			   && !head.Playing)
			{
				targetDirection = 1;
				animationHead();
			}
		}
		
		else if(Mathf.RoundToInt(dir.x) == 1 && Mathf.RoundToInt(dir.y) == 1)
		{
			if(head.GetComponent<tk2dSprite>().spriteId != head.GetComponent<tk2dSprite>().GetSpriteIdByName("6")
			   && !head.Playing)
			{
				targetDirection = 6;
				animationHead();
			}
		}
		
		else if(Mathf.RoundToInt(dir.x) == -1 && Mathf.RoundToInt(dir.y) == 1)
		{
			if(head.GetComponent<tk2dSprite>().spriteId != head.GetComponent<tk2dSprite>().GetSpriteIdByName("4")
			   && !head.Playing)
			{
				targetDirection = 4;
				animationHead();
			}
		}
		
		else if(Mathf.RoundToInt(dir.x) == -1 && Mathf.RoundToInt(dir.y) == -1)
		{
			if(head.GetComponent<tk2dSprite>().spriteId != head.GetComponent<tk2dSprite>().GetSpriteIdByName("2")
			   && !head.Playing)
			{
				targetDirection = 2;
				animationHead();
			}
		}
		
		else if(Mathf.RoundToInt(dir.x) == 1 && Mathf.RoundToInt(dir.y) == -1)
		{
			// This case has no Playing check of its own, but animationHead's case 8 makes that
			// check itself.
			if(head.GetComponent<tk2dSprite>().spriteId != head.GetComponent<tk2dSprite>().GetSpriteIdByName("8"))
			{
				targetDirection = 8;
				animationHead();
			}
		}
	}

	void headTurnComplete(tk2dSpriteAnimator animator,tk2dSpriteAnimationClip clip)
	{
		Debug.Log("HI");
	}

	void animationHead()
	{
		// Clockwise turns play the 'clockwise' clip from frame currentDirection - 1, and
		// anticlockwise turns play 'antiClockwise' from frame 9 - currentDirection; FixedUpdate
		// stops the clip when the target sprite shows. When currentDirection equals
		// targetDirection, cases 2 to 7 start no clip.
		switch(targetDirection)
		{
			// toward 1
			case 1:
				{
					// Directions 5 to 8 turn clockwise through 8 to reach 1, so 7 plays
					// 'clockwise' from frame 6; directions below 5 turn anticlockwise.
					if(currentDirection >= 5)
					{
						head.PlayFromFrame("clockwise",currentDirection-1);
					}
					else
					{
						head.PlayFromFrame("antiClockwise",8 - currentDirection + 1);
					}
				}
				break;

			// to wards 2
			case 2:
				{
					// Directions above the target, up to 6, turn back anticlockwise; 7, 8 and 1
					// wrap round clockwise.
					if(currentDirection > targetDirection && currentDirection <= 6)
					{
						head.PlayFromFrame("antiClockwise",8 - currentDirection + 1);
					}
					
					else if(targetDirection > currentDirection || currentDirection > 6)
					{
						head.PlayFromFrame("clockwise",currentDirection - 1);
					}
				}
				break;

			// towards 3
			case 3:
				{
					if(currentDirection > targetDirection && currentDirection <= 7)
					{
						head.PlayFromFrame("antiClockwise",8 - currentDirection + 1);
					}
					
					else if(targetDirection > currentDirection || currentDirection > 7)
					{
						head.PlayFromFrame("clockwise",currentDirection - 1);
					}
				}
				break;

			// towards 4
			case 4:
				{
					if(currentDirection > targetDirection)
					{
						head.PlayFromFrame("antiClockwise",8 - currentDirection + 1);
					}
					
					else if(targetDirection > currentDirection)
					{
						head.PlayFromFrame("clockwise",currentDirection - 1);
					}
				}
				break;

			// towards 5
			case 5:
				{
					if(currentDirection > targetDirection)
					{
						head.PlayFromFrame("antiClockwise",8 - currentDirection + 1);
					}
					
					else if(targetDirection > currentDirection)
					{
						head.PlayFromFrame("clockwise",currentDirection - 1);
					}
				}
				break;

			// towards 6
			case 6:
				{
					// Direction 1 reaches 6 faster anticlockwise through 8 and 7, so it is sent
					// that way.
					if(currentDirection > targetDirection || currentDirection == 1)
					{
						head.PlayFromFrame("antiClockwise",8 - currentDirection + 1);
					}
					
					else if(targetDirection > currentDirection && currentDirection >= 2)
					{
						head.PlayFromFrame("clockwise",currentDirection - 1);
					}
				}
				break;

			// towards 7
			case 7:
				{
					//choose a random rotation.
					if(currentDirection > targetDirection)
					{
						head.PlayFromFrame("antiClockwise",8 - currentDirection + 1);
					}
					
					else if(targetDirection > currentDirection)
					{
						// Four steps is half a circle, so both ways are equally long;
						// Random.Range(0, 2) returns 0 or 1 to pick one.
						if(targetDirection - currentDirection == 4)
						{
							switch(Random.Range(0,2))
							{
								case 0:
								{
									head.PlayFromFrame("clockwise",currentDirection - 1);
								}
								break;
								
								case 1:
								{
									head.PlayFromFrame("antiClockwise",8 - currentDirection + 1);
								}
								break;
							}
						}

						// optimal route is antiClockwise.
						else if(targetDirection - currentDirection > 4)
						{
							head.PlayFromFrame("antiClockwise",8 - currentDirection + 1);
						}

						// optimal route is clockwise.
						else if(targetDirection - currentDirection < 4)
						{
							head.PlayFromFrame("clockwise",currentDirection - 1);
						}
					}
				}
				break;
			
			// towards 8
			case 8:
				{
					// Starts only when no turn is playing; directions up to 4 turn anticlockwise,
					// and 5 and above turn clockwise.
					if(!head.Playing)
					{
						if(currentDirection <= 4)
						{
							head.PlayFromFrame("antiClockwise",8 - currentDirection + 1);
						}
						
						else
						{
							head.PlayFromFrame("clockwise",currentDirection - 1);
						}
					}
				}
				break;
		}
	}

	public void characterDetected(Transform character)
	{
		RaycastHit hit;
		// Checks line of sight: the ray from the guard must first hit a box collider tagged
		// "character" before the log runs.
		if(Physics.Raycast(new Ray(transform.position, character.position - transform.position), out hit, Mathf.Infinity)
		   && hit.transform.tag == "character" && hit.transform.collider is BoxCollider)
		{
			Debug.Log("Called");
		}
	}
}
