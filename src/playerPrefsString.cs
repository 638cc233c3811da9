/*
 * Holds key names for saved preferences. Values that start with a dot are suffixes joined to
 * another key; for example, resultController reads Application.loadedLevelName + timeRecord.
 */
using UnityEngine;

public class playerPrefsString {

    #region playerPrefs string format

    public const string watchedIntro = "WatchedIntro";
    public const string beatRecord = ".BeatRecord";
    public const string gotTreasure = ".GotTreasure";
    public const string stars = ".StarNum";
    public const string timeRecord = ".Time";
    public const string score = ".Score";

    public const string uri = ".uri";
    public const string myGroupURI = "FBGroupURI";

    public const string needReset = "NeedReset";
    public const string myTotalStar = "myTotalStar";

    public const string remaining = "Remaining";
    public const string connectedToFB = "Connected";

    public const string myURI = "MyURI";

    #endregion
}
