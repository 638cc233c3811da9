using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds a list of door objects; nothing in this class reads or changes it.
/// </summary>
public class ABSetDoorMaster : MonoBehaviour {

    public List<GameObject> doorMaster = new List<GameObject>();

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
