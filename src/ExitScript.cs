/*
 * Places the level exit at its tile plus an offset of (1.6, 1) and positions its ExitCover child.
 * It ends the game when a "character"-tagged collider stays within 0.7 units.
 */
using UnityEngine;

public class ExitScript : MonoBehaviour 
{
	private tk2dTileMap map;
	private gameController gameControllerScript;

	void Awake () 
	{
		gameControllerScript = gameController.myGameController;
		map = gameControllerScript.mapData;
		int xIndex = 0;
		int yIndex = 0;
		map.GetTileAtPosition(transform.position, out xIndex, out yIndex); 
		transform.position = new Vector3(map.GetTilePosition(xIndex,yIndex).x + 1.6f,
		                                 map.GetTilePosition(xIndex,yIndex).y + 1f,
		                                 transform.position.z);
	}
	
	void Start () 
	{
		transform.FindChild("ExitCover").localPosition = new Vector3(2.1f,-0.4f,0);
	}
	
	void Update () 
	{
	
	}

	void OnTriggerStay2D(Collider2D other)
	{
		if(other.tag == "character" && Vector2.Distance(other.transform.position, transform.position) <= 0.7f
		   && gameControllerScript.mode != gameController.Mode.end)
		{	
			// Setting mode to end before sending EndGame makes later trigger frames fail the mode
			// check, so the message is sent once.
			gameControllerScript.mode = gameController.Mode.end;
			other.gameObject.SendMessage("EndGame",SendMessageOptions.RequireReceiver);
		}
	}
}
