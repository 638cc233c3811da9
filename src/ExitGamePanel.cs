using UnityEngine;

public class ExitGamePanel : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Forwards the panel's confirm press to the shared game controller.
	/// </summary>
	public void exitGamePress(){
		gameController.myGameController.exitGame();
	}

	public void cancelExitGamePress(){
		gameController.myGameController.cancelExitgame();
	}
}
