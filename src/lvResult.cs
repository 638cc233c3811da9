/*
 * Holds one entry's name, id, profile picture, star count and level record.
 */
using UnityEngine;

[System.Serializable]
public class lvResult : System.Object
{
	public string name;
	public string id;
	public Texture profilePic;
	public int stars;
	public float levelRecord;
}
