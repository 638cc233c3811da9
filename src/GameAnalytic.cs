using UnityEngine;

/// <summary>
/// The game's analytics events. Each call logs one event on the given tracker: a category, an
/// action, the level's scene name as the label, and the time in whole seconds where there is one.
/// </summary>
public static class GameAnalytic
{
	public enum FailType
	{
		GhostGuard,
		CCTV,
		Guard,
		Sleep
	}
	
	public enum FinishAction
	{
		NextLevel
	}
	
	public static void startLevel(GoogleAnalyticsV3 ga, string level)
	{
		logEvent(ga, "Level", "Start", level, 0);
	}
	
	public static void retryLevel(GoogleAnalyticsV3 ga, string level)
	{
		logEvent(ga, "Level", "Retry", level, 0);
	}
	
	public static void exitLevel(GoogleAnalyticsV3 ga, string level)
	{
		logEvent(ga, "Level", "Exit", level, 0);
	}
	
	public static void levelFinish(GoogleAnalyticsV3 ga, string level, FinishAction finishAction)
	{
		logEvent(ga, "Finish", finishAction.ToString(), level, 0);
	}
	
	/// <summary>
	/// The action names the cause, e.g. "Guard", or "Guard_TreasureOut" once the treasure was out.
	/// </summary>
	public static void failLevel(GoogleAnalyticsV3 ga, string level, float time, FailType failType, bool treasureIsOut)
	{
		logEvent(ga, "Fail", failType.ToString() + (treasureIsOut ? "_TreasureOut" : ""), level, (long)Mathf.Floor(time));
	}
	
	public static void treasureOut(GoogleAnalyticsV3 ga, string level)
	{
		logEvent(ga, "Treasure", "Out", level, 0);
	}
	
	// Without a tracker (off the mobile platforms the controller finds none) nothing is logged.
	static void logEvent(GoogleAnalyticsV3 ga, string category, string action, string label, long value)
	{
		if(ga != null)
		{
			ga.LogEvent(category, action, label, value);
		}
	}
}
