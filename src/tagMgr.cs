/*
 * Holds tag names as constants so code can use them without repeating string literals. Each value
 * equals its field name.
 */
using UnityEngine;

public class tagMgr {

    public const string characterControl = "characterControl";
    public const string wall = "wall";
    public const string door = "door";
    public const string character = "character";
    public const string dot = "dot";
    public const string endDot = "endDot";
    public const string characterMgr = "characterMgr";
    public const string end = "end";
    public const string gameContoller = "gameContoller";
    public const string guard1 = "guard1";
    public const string ghostGuard = "ghostGuard";
    public const string characterParent = "characterParent";
    public const string map = "map";
    public const string enemyLight = "enemyLight";
}
