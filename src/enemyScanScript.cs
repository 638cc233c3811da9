/*
 * Passes a trigger entry by a box-collider object tagged "character" to the parent object as a
 * characterDetected message with that object's transform.
 */
using UnityEngine;

public class enemyScanScript : MonoBehaviour 
{

	// Use this for initialization
	void Awake () 
	{
	
	}
	
	void Start () 
	{
	
	}

	void Update () 
	{
	
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.transform.tag == "character" && other is BoxCollider)
		{	
			transform.parent.gameObject.SendMessage("characterDetected", other.transform ,SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnTriggerExit(Collider other)
	{
	}
}
