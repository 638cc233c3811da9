// The start: plays one short session of the game on the stand-ins, doing the engine's part
// (scenes from Scenes, pointer and button input, the frame loop) and printing what each screen shows.
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
	// Presses the pointer on a world point and drags it tile by tile through the given points,
	// then lets go, a few frames a step, as a finger would.
	public static void Drag(params Vector3[] worldPoints)
	{
		// Every drag starts by holding the pointer still for two frames on the first point. An
		// empty array throws here, so callers pass at least one point.
		Engine.SetPointer(Scenes.Screen(worldPoints[0]), true);
		Engine.Step(2);
		for(int i = 1; i < worldPoints.Length; i++)
		{
			Vector2 from = Scenes.Screen(worldPoints[i - 1]), to = Scenes.Screen(worldPoints[i]);
			// Each segment between neighbouring points becomes four pointer moves, at k/4 = 0.25,
			// 0.5, 0.75 and 1.0 of the way, with one frame each. A three-tile row therefore takes
			// 2 held frames, 8 moving frames and 1 release frame: 11 in all.
			for(int k = 1; k <= 4; k++)
			{
				Engine.SetPointer(Vector2.Lerp(from, to, k / 4f), true);
				Engine.Step();
			}
		}
		Engine.SetPointer(Scenes.Screen(worldPoints[worldPoints.Length - 1]), false);
		Engine.Step();
	}

	// A press and release without moving.
	public static void Tap(Vector3 world)
	{
		Engine.SetPointer(Scenes.Screen(world), true);
		Engine.Step();
		Engine.SetPointer(Scenes.Screen(world), false);
		Engine.Step();
	}

	// The tiles from (x0, y) to (x1, y), as world points.
	public static Vector3[] Row(int y, int x0, int x1)
	{
		// Both ends are included. Row(3, 4, 9) gives the six tiles x = 4..9, and Row(3, 2, 4)
		// gives three. Math.Sign lets x1 < x0 walk leftwards, and x0 == x1 gives one point because
		// the sign is 0.
		Vector3[] points = new Vector3[Math.Abs(x1 - x0) + 1];
		for(int i = 0; i < points.Length; i++) points[i] = Scenes.Tile(x0 + Math.Sign(x1 - x0) * i, y);
		return points;
	}

	// Presses a button or toggle by its path under the current scene's canvas, e.g. "Result/Content/Back".
	public static void Click(string path)
	{
		// The path is resolved from the canvas the last scene build stored, one Find per segment.
		// Once a segment is not found, t stays null for the remaining segments.
		Transform t = Scenes.canvas;
		foreach(string part in path.Split('/'))
			t = t == null ? null : t.Find(part);
		Engine.Click(t.GetComponent<Selectable>());
	}

	// Steps frames until the condition holds or the time runs out; true if it held.
	public static bool RunUntil(Func<bool> done, float seconds)
	{
		// At most seconds / Engine.FrameTime frames are stepped. The condition is tested once more
		// after the loop, so one that first holds on the final frame still returns true.
		for(float t = 0; t < seconds; t += Engine.FrameTime)
		{
			if(done()) return true;
			Engine.Step();
		}
		return done();
	}
}

public static class Program
{
	static void Say(string text)
	{
		Console.WriteLine("== " + text);
	}

	public static void Main()
	{
		// Scene builders and prefabs are registered first. The Facebook user and cloud records are
		// seeded next, so they exist before the title's Connect button logs in.
		Scenes.Register();
		Players.Setup();

		Engine.LoadScene("titleScreen");
		Engine.Step(5);
		// Scenes.title is set by the title scene's builder, so it is read only after LoadScene and
		// some frames.
		titleScreenController title = Scenes.title;
		Say("Title screen: music " + PlayerPrefs.GetString("Music") + " (volume " + title.bgMusic.volume + "), FX " + PlayerPrefs.GetString("FX") + " (volume " + title.fx.volume + ")");

		Host.Click("SettingGroup/Connect");
		Engine.Step(5);
		Say("Connect to Facebook: logged in " + FB.IsLoggedIn + " as " + FB.UserId + ", panel shown " + title.panel.activeSelf + ", saved \"" + playerPrefsString.connectedToFB + "\" " + PlayerPrefs.HasKey(playerPrefsString.connectedToFB));

		Host.Click("TitleGroup/Start");
		Engine.Step(10);
		Say("Start game: pixelate " + title.simplePixelizer.pixelize);
		// Waits up to two seconds for the start button to load another scene.
		Host.RunUntil(() => Application.loadedLevelName != "titleScreen", 2);
		Say("Loaded \"" + Application.loadedLevelName + "\"; this code has no island selection, so the session opens 1_Selection as that screen would");

		Engine.LoadScene("1_Selection");
		Engine.Step(2);
		PrintGates(3);

		// Gate "0" is the first of the sixteen gate buttons, all wired to GateSelect, which is
		// what loads level 1-1 here.
		Host.Click("Gates/0");
		Engine.Step(2);
		Say("Gate 0 pressed: loaded \"" + Application.loadedLevelName + "\"");

		// Scenes.game is the controller that Level built when the gate press loaded "1-1".
		gameController game = Scenes.game;
		Engine.Step(5);
		Say("Level " + game.levelName.text + ": music \"" + game.myBG.clip.name + "\", timer " + game.timer.text + ", mode " + game.mode);
		Host.RunUntil(() => game.mode == gameController.Mode.tutorial, 3);
		Say("Tutorial \"" + game.tutorial.name + "\" open: " + game.tutorial.gameObject.activeInHierarchy + ", mode " + game.mode);
		// "1-1" is the tutorial group that Level11 names after its level; its Close button calls
		// exitTutorial.
		Host.Click("1-1/Close");
		Engine.Step(2);
		Say("Tutorial closed: mode " + game.mode + ", finger hint " + (GameObject.FindObjectOfType<tk2dSprite>() != null));

		// Row(3, 2, 4) covers tiles (2,3), (3,3) and (4,3), from the first monkey onto the second
		// monkey's tile.
		Host.Drag(Host.Row(3, 2, 4));
		Say("Drew a path for the first monkey: " + Scenes.characters.allCharacter.Count + " creatures");
		// A merge is recognised as exactly one creature left, non-null, whose NewCharacter size is
		// 2.
		Host.RunUntil(() => Scenes.characters.allCharacter.Count == 1 && Scenes.characters.allCharacter[0] != null && Scenes.characters.allCharacter[0].GetComponent<NewCharacter>().size == 2, 5);
		NewCharacter ape = Scenes.characters.allCharacter[0].GetComponent<NewCharacter>();
		Say("Merged: " + Scenes.characters.allCharacter.Count + " creature of size " + ape.size + " (" + ape.name + ")");

		Engine.Step(30);
		// Row(3, 4, 9) goes from the ape at x = 4, through the door at (6,3), which is the only
		// gap in the wall column, to the exit at (9,3).
		Host.Drag(Host.Row(3, 4, 9));
		Say("Drew a path for the ape through the size-2 door to the exit");
		Host.RunUntil(() => game.mode == gameController.Mode.end, 10);
		Engine.Step(30);
		Transform content = game.result.transform.Find("Content");
		Say("Level end: result shown " + game.result.gameObject.activeSelf + ", stars " + content.GetComponent<Animator>().GetInteger("Star")
			+ ", time " + content.GetComponent<resultController>().thisTime.text + ", best time " + content.GetComponent<resultController>().bestTime.text);
		// The saved keys are the level name followed by the playerPrefsString suffixes, the same
		// keys FacebookScript uploads and queries.
		Say("Saved: 1-1.StarNum " + ObscuredPrefs.GetInt("1-1" + playerPrefsString.stars) + ", 1-1.Time " + ObscuredPrefs.GetFloat("1-1" + playerPrefsString.timeRecord).ToString("0.00"));

		Host.Click("Result/Content/Back");
		Engine.Step(2);
		Say("Back: loaded \"" + Application.loadedLevelName + "\"");
		PrintGates(3);
		Host.Click("Gates/0");
		Engine.Step(2);
		// The board's warning panel going inactive is taken as the sign that the list has arrived.
		Host.RunUntil(() => !Scenes.selection.myLeaderboard.warningPanel.activeSelf, 2);
		levelSelection s = Scenes.selection;
		Say("Details: " + s.levelLabel.text + ", best time " + s.bestTimeLabel.text + ", treasure " + s.treasureStar.sprite.name + ", time star " + s.bestTimeStar.sprite.name);
		PrintBoard("Global");
		// The Friends list is requested by calling the board directly rather than through its
		// button.
		s.myLeaderboard.getFriendsList();
		Engine.Step(2);
		Host.RunUntil(() => !s.myLeaderboard.warningPanel.activeSelf, 2);
		PrintBoard("Friends");
	}

	static void PrintGates(int count)
	{
		for(int i = 0; i < count; i++)
		{
			Transform gate = Scenes.selection.gateParent.Find(i.ToString());
			Transform star = gate.Find("Star");
			Say("Gate " + i + ": " + gate.GetComponent<Image>().sprite.name + (star.gameObject.activeSelf ? " with " + star.GetComponent<Image>().sprite.name : "")
				+ (gate.GetComponent<Button>().interactable ? "" : " (locked)"));
		}
	}

	/// <summary>
	/// The lookups follow the row layout built in Selection: Rank/NameHolder/Name and Rank/Picture,
	/// Star/Count, and Time. Rows with an empty name are skipped, but the printed rank keeps the
	/// grid index plus one.
	/// </summary>
	static void PrintBoard(string list)
	{
		leaderboardController board = Scenes.selection.myLeaderboard;
		Say("Leaderboard " + list + " for " + board.titleLabel.text + ":");
		for(int i = 0; i < board.gridTranform.childCount; i++)
		{
			Transform row = board.gridTranform.GetChild(i);
			string name = row.Find("Rank").GetChild(0).GetComponentInChildren<Text>().text;
			if(name == string.Empty) continue;
			Console.WriteLine("   " + (i + 1) + ". " + name + "  stars " + row.Find("Star").GetComponentInChildren<Text>().text + "  time " + row.Find("Time").GetComponent<Text>().text
				+ "  picture " + row.Find("Rank").GetComponentInChildren<RawImage>().texture.name);
		}
	}
}

// The players the services know: the Facebook user this device signs in as, and other players'
// records already in the cloud.
public static class Players
{
	public static void Setup()
	{
		FB.SetUpUser("100", "Pat", "101", "102");
		Record("101", "Ann", 3, 35.20f);
		Record("102", "Bob", 1, 12.75f);
		Record("103", "Cid", 2, 18.40f);
		Record("104", "Dee", 1, 80.05f);
	}

	/// <summary>
	/// The object's fields match what FacebookScript queries: ID, name, and the per-level keys
	/// "1-1" plus the stars and time suffixes, which getLeaderboard requires through HasField.
	/// </summary>
	public static void Record(string id, string name, int stars, float time)
	{
		KiiCorp.Cloud.Storage.KiiObject o = KiiCorp.Cloud.Storage.Kii.Bucket("Data").NewKiiObject();
		o["ID"] = id;
		o["name"] = name;
		o["1-1" + playerPrefsString.stars] = stars;
		o["1-1" + playerPrefsString.timeRecord] = time;
		o.Save(true);
	}
}
