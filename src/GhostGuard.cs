/*
 * Runs an invisible patrolling guard that walks a tile path and kills the character on contact.
 * Awake snaps the guard to a tile centre and turns the inspector's list of moves into world
 * waypoints. FixedUpdate walks the guard between waypoints. Update counts down the standing pause
 * before each walk. Yoyo guards walk the path forward and back, pausing at each end. Repeat guards
 * loop without pausing. Contact freezes movement, fades the sprite in and reports the death to the
 * game controller.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class GhostGuard : MonoBehaviour {
	
	public LookType lookType;
	public enum LookType{
		Yoyo,
		repeat
	}
	
	public DirectionMode directionMode;
	public enum DirectionMode{
		up,
		down
	}
	public Mode mode;
	public enum Mode{
		stand,
		walk,
		chase
	}
	public List<MovingDirection> path = new List<MovingDirection>();
	private List<Vector3> pathPos = new List<Vector3>();
	public enum MovingDirection{
		up,
		down,
		left,
		right
	}
	
	private gameController gameControllerScript;
	private tk2dSpriteAnimator selfAnimator;
	public tk2dSprite selfSprite;
	private tk2dTileMap map;
	/// <summary>
	/// Index into pathPos of the waypoint being walked to. It starts at 1 because waypoint 0 is the
	/// start tile the guard is already on.
	/// </summary>
	private int currentStep = 1;
	public Vector3 direction;
	public float lookOutTime;
	/// <summary>
	/// Pause in seconds that the guard stands before walking, and at each end of a Yoyo path.
	/// </summary>
	private float lookOutTimeReset = 5;
	
	/// <summary>
	/// Set once contact is made. From then on FixedUpdate and visible do nothing.
	/// </summary>
	private bool hit;
	
	void Awake () {
		gameControllerScript = gameController.myGameController;
		map = gameControllerScript.mapData;
		int mapX = 0;
		int mapY = 0;
		map.GetTileAtPosition(transform.position, out mapX, out mapY);
		// Moves the guard onto its tile by adding 1.6 to the tile's x and y. Every waypoint gets
		// the same offset, so arrival checks line up.
		transform.position = new Vector3(map.GetTilePosition(mapX,mapY).x + 1.6f,map.GetTilePosition(mapX,mapY).y + 1.6f,transform.position.z);
		selfAnimator = gameObject.GetComponent<tk2dSpriteAnimator>();
		
		// pathPos[0] is the start tile and each path entry adds one neighbouring tile. For
		// example, path [up, right] from tile (3,4) gives waypoints (3,4), (3,5), (4,5). With an
		// empty path there is only one waypoint, so the guard never walks.
		pathPos.Add(transform.position);
		
		for(int i = 0;i < path.Count;i++)
		{
			switch(path[i])
			{
			case MovingDirection.up:
				mapY+=1;
				pathPos.Add(new Vector3(map.GetTilePosition(mapX,mapY).x + 1.6f,map.GetTilePosition(mapX,mapY).y + 1.6f,transform.position.z));
				break;
			case MovingDirection.down:
				mapY-=1;
				pathPos.Add(new Vector3(map.GetTilePosition(mapX,mapY).x + 1.6f,map.GetTilePosition(mapX,mapY).y + 1.6f,transform.position.z));
				break;
			case MovingDirection.left:
				mapX-=1;
				pathPos.Add(new Vector3(map.GetTilePosition(mapX,mapY).x + 1.6f,map.GetTilePosition(mapX,mapY).y + 1.6f,transform.position.z));
				break;
			case MovingDirection.right:
				mapX+=1;
				pathPos.Add(new Vector3(map.GetTilePosition(mapX,mapY).x + 1.6f,map.GetTilePosition(mapX,mapY).y + 1.6f,transform.position.z));
				break;
			}
		}
		
		if(lookType == LookType.repeat)
		{
			// Repeat guards start walking at once. Yoyo guards keep their inspector mode and get a
			// full pause. If that mode is stand, Update switches them to walk when the pause ends.
			mode = Mode.walk;
		}
		else if(lookType == LookType.Yoyo)
		{
			lookOutTime = lookOutTimeReset;
		}
		
		
	}
	
	void Start () {
		selfSprite.color = Color.clear;
	}
	
	void Update () {
		if(lookOutTime > 0)
		{
			lookOutTime -= Time.deltaTime;
			// The switch happens only when the timer drops below zero. It is then clamped to 0, so
			// this branch runs once per pause.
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
	
	void FixedUpdate () {
		if(!hit)
		{
			if(mode == Mode.walk && pathPos.Count > 0 && currentStep < pathPos.Count)
			{
				// The target uses the guard's own z, so the direction and distance are measured in
				// the plane only.
				direction = (new Vector3(pathPos[currentStep].x,pathPos[currentStep].y,transform.position.z)-transform.position).normalized;
				// A waypoint counts as reached within 0.125 units, which fits a speed of 4 units
				// per second on fixed steps.
				if(Vector3.Distance(transform.position,new Vector3(pathPos[currentStep].x,pathPos[currentStep].y,transform.position.z)) < 0.125f)
				{
					if(lookType == LookType.Yoyo)
					{
						
						if(directionMode == DirectionMode.up)
						{
							currentStep += 1;
							if(currentStep >= pathPos.Count)
							{
								transform.Translate(Vector3.zero);
								mode = Mode.stand;
								lookOutTime = lookOutTimeReset;
								directionMode = DirectionMode.down;
								
								// The guard is already on the last waypoint, so the next arrival
								// check passes at once and the walk back continues from Count - 2.
								currentStep = pathPos.Count - 1;
							}
							
						}
						else if(directionMode == DirectionMode.down)
						{
							currentStep-=1;
							if(currentStep < 0)
							{
								transform.Translate(Vector3.zero);
								mode = Mode.stand;
								lookOutTime = lookOutTimeReset;
								directionMode = DirectionMode.up;
								
								// The guard has just reached waypoint 0, so it heads to waypoint 1
								// next.
								currentStep = 1;
							}
						}
					}
					else if(lookType == LookType.repeat)
					{
						currentStep+=1;
						 if(currentStep >= pathPos.Count)
						{
							// After the last waypoint the loop jumps to waypoint 1, not 0. With 3
							// waypoints the steps run 1, 2, 1, 2 in a straight line from the end
							// back to waypoint 1.
							currentStep = 1;
						}
					}
					
				}
				else
				{
					// Moving mostly upward (y of 0.9 or more) shows the back-facing walk clip. Any
					// other direction uses the front-facing clip.
					if(direction.y >= 0.9f)
					{
						if(!selfAnimator.IsPlaying("BackWalk"))
						{
							selfAnimator.Play("BackWalk");
						}
					}
					else
					{
						if(!selfAnimator.IsPlaying("FrontWalk"))
						{
							selfAnimator.Play("FrontWalk");
						}
					}
					transform.Translate(direction*4*Time.deltaTime);
				}
			}
			if(mode == Mode.stand)
			{
				// Stops only the walk clips, so any other clip keeps playing while the guard
				// stands.
				if(selfAnimator.IsPlaying("FrontWalk") || selfAnimator.IsPlaying("BackWalk"))
				{
					selfAnimator.Stop();
				}
			}
		} 
	}
	
	void OnTriggerEnter2D(Collider2D other) {
		// Only a BoxCollider2D on a character-tagged object counts as contact.
		if(other.transform.tag == "character" && other is BoxCollider2D)
		{
			characterDetected(other.transform);
		}
	}
	
	public void characterDetected(Transform thisObj)
	{
		hit = true;
		// Fades the guard to fully visible over 0.5 s as the death is reported.
		HOTween.To(selfSprite,0.5f,new TweenParms().Prop("color",Color.white).Ease(EaseType.Linear));
		gameControllerScript.die (GameAnalytic.FailType.GhostGuard, thisObj);
	}
	
	
	
	/// <summary>
	/// Fades in when lightOn is true and out otherwise. A fade starts only from fully clear or
	/// fully white and only if no tween is running, so a fade in progress is never restarted. After
	/// contact the guard stays visible.
	/// </summary>
	void visible(bool lightOn)
	{
		if(!hit)
		{
			if(lightOn)
			{
				if(selfSprite.color == Color.clear)
				{
					if(!HOTween.IsTweening(selfSprite))
					{
						HOTween.To(selfSprite,0.5f,new TweenParms().Prop("color",Color.white).Ease(EaseType.Linear));
					}
				}
			}
			else
			{
				if(selfSprite.color == Color.white)
				{
					if(!HOTween.IsTweening(selfSprite))
					{
						HOTween.To(selfSprite,0.5f,new TweenParms().Prop("color",Color.clear).Ease(EaseType.Linear));
					}
				}
			}
		}
	}
}
