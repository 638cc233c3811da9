using UnityEngine;

/// <summary>
/// The designer's table of levels, one entry per level scene; gameController looks its level up
/// by scene name.
/// </summary>
public class LevelScriptableObjectClass : ScriptableObject
{
	public LevelInfo[] myLevelInfo;
}

[System.Serializable]
public class LevelInfo
{
	/// <summary>
	/// The level's scene name, e.g. "1-4".
	/// </summary>
	public string name;
	/// <summary>
	/// Seconds: the designer's time to beat, shown as the goal and compared in endLevel.
	/// </summary>
	public float bestTime;
}
