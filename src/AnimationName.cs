/// <summary>
/// Holds the string names that other code passes when choosing animation clips, grouped loosely
/// into walking, door, rotation and guard states.
/// </summary>
public class animationName {
	
	public const string frontWalk= "FrontWalk";
	public const string idle= "Idle";
	public const string sleep = "Sleep";
	public const string noCombineFrontWalk = "NoCombineFrontWalk";
	public const string noCombineIdle= "NoCombineIdle";
	public const string noCombineSleep= "NoCombineSleep";
	public const string noCombineDead = "NoCombineDead";
	public const string open = "Open";
	public const string backOpen = "backOpen";
	public const string leftOpen = "leftOpen";
	public const string Action = "Action";
	
	public const string Dead = "Dead";
	
	/// <summary>
	/// doorOpen and open share the value "Open", as do doorIdle and idle with "Idle" and guardDead
	/// and Dead with "Dead", so each pair selects the same clip name.
	/// </summary>
	public const string doorOpen = "Open";
	public const string doorClose = "Close";
	public const string doorIdle = "Idle";
	public const string doorOpenIdle = "openIdle";
	public const string doorHighlight = "Highlight";
	
	public const string clockwise = "clockwise";
	public const string antiClockwise = "antiClockwise";
	
	public const string guardDead = "Dead";
	public const string guardWalking= "walking";
}
