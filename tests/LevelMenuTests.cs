/*
 * Checks the menus and camera around a level in play. This covers pause and help with their
 * pixelate fade, retry, next and back with their scene routes and analytics events, and zoom
 * steps. It also covers the camera drag and its limits, the escape panel, the ad count and the app
 * pause hooks. Room plays a one-monkey 1-4 of a chosen size and runs a second before any click.
 * Finish is used where the result screen's buttons are needed.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class LevelMenuTests : LevelTest
{
	static void Room(int w = 12, int h = 8)
	{
		Level("1-4", map => Scenes.Put(loadResource.monkey, 2, 3), w, h);
		Play("1-4");
		Engine.Run(1f);
	}

	[Fact]
	public void PauseFreezesWhilePixelatingAndResumeWaitsForTheFadeBack()
	{
		Room();
		// Pausing freezes the game at once and pauses the recording.
		Host.Click("TopBar/Pause");
		Assert.Equal(gameController.Mode.pause, Game.mode);
		Assert.True(Game.pauseMenu.gameObject.activeSelf);
		Assert.True(Everyplay.IsPaused());
		string frozen = Game.timer.text;
		// The pixelize level climbs over about half a second: between 4 and 7 after 0.26 s, then
		// 10 after 0.56 s. The timer text stays frozen throughout.
		Engine.Run(0.26f);
		Assert.InRange(Game.simplePixelizer.pixelize, 4, 7);
		Engine.Run(0.3f);
		Assert.Equal(10, Game.simplePixelizer.pixelize);
		Assert.Equal(frozen, Game.timer.text);
		Host.Click("PauseMenu/Resume");
		// Resume does not unfreeze at once: at 0.4 s the mode is still pause with time scale 0. By
		// 0.6 s play is back, pixelize is 1 and recording runs again.
		Engine.Run(0.4f);
		Assert.Equal(gameController.Mode.pause, Game.mode);
		Assert.Equal(0, Time.timeScale);
		Engine.Run(0.2f);
		Assert.Equal(gameController.Mode.begin, Game.mode);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(1, Game.simplePixelizer.pixelize);
		Assert.True(Everyplay.IsRecording());
		Engine.Step(2);
		// Two more frames move the timer off its frozen text.
		Assert.NotEqual(frozen, Game.timer.text);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void HelpOpensFromPauseAndClosesBackToPause()
	{
		Room();
		Host.Click("TopBar/Pause");
		Host.Click("PauseMenu/Help");
		Assert.Equal(gameController.Mode.help, Game.mode);
		Assert.True(Game.helpMenu.gameObject.activeSelf);
		// Closing help returns to pause instead of play, so time stays frozen.
		Host.Click("HelpMenu/Close");
		Assert.Equal(gameController.Mode.pause, Game.mode);
		Assert.False(Game.helpMenu.gameObject.activeSelf);
		Engine.Run(0.5f);
		Assert.Equal(0, Time.timeScale);
	}

	[Fact]
	public void RetryInPlayOrAfterTheEndReloadsTheLevel()
	{
		Room();
		gameController playing = Game;
		// Retrying stops the recording and loads a new level instance, seen as a different
		// gameController.
		Host.Click("TopBar/Retry");
		Assert.False(Everyplay.IsRecording());
		Assert.True(Host.RunUntil(() => Game != playing, 1));

		Finish("1-4");
		gameController first = Game;
		// Retry from the result screen sends an analytics event naming the level, then reloads the
		// same scene.
		Host.Click("Result/Content/Retry");
		Assert.Contains("event Level/Retry/1-4/0", Hits());
		Assert.True(Host.RunUntil(() => Game != first, 1));
		Assert.Equal("1-4", Application.loadedLevelName);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void NextLevelLoadsTheFollowingLevel()
	{
		Finish("1-4");
		// Next plays the confirm sound and sends its event, and one frame later 1-5 is loaded.
		Host.Click("Result/Content/Next");
		Assert.Equal("confirm", Game.myFX.lastOneShot.name);
		Assert.Contains("event Finish/NextLevel/1-4/0", Hits());
		Engine.Step();
		Assert.Equal("1-5", Application.loadedLevelName);
	}

	[Fact]
	public void BackLeavesForTheIslandsSelection()
	{
		Room();
		Host.Click("TopBar/Pause");
		// Back from pause sends its event, ends the recording while keeping it, and loads island
		// 1's selection scene.
		Host.Click("PauseMenu/Back");
		Assert.Contains("event Level/Exit/1-4/0", Hits());
		Assert.False(Everyplay.IsRecording() || Everyplay.IsPaused());
		Assert.Equal(1, Everyplay.Recordings);
		Engine.Step();
		Assert.Equal("1_Selection", Application.loadedLevelName);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void NextAndBackRouteByIsland()
	{
		// level -> after Next, after Back
		foreach(var (level, next, back) in new[] { ("2-3", "2-4", "2_Selection"), ("1-16", "IslandSelection", "1_Selection") })
		{
			// Each click leaves the level, so it is finished again before Back. "2-3" goes on to
			// 2-4, but "1-16" goes to IslandSelection. Back leads to the level's own island
			// selection.
			Finish(level);
			Host.Click("Result/Content/Next");
			Engine.Step();
			Assert.Equal(next, Application.loadedLevelName);
			Finish(level);
			Host.Click("Result/Content/Back");
			Engine.Step();
			Assert.Equal(back, Application.loadedLevelName);
		}
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ZoomStepsBetweenOneAndOneAndAHalf()
	{
		Room();
		tk2dCamera cam = Camera.main.GetComponent<tk2dCamera>();
		// ZoomIn from one steps to oneTwoFive and then OneFive, and a third press stays at
		// OneFive. ZoomOut mirrors this down to one.
		var modes = new[] { gameController.CameraMode.oneTwoFive, gameController.CameraMode.OneFive, gameController.CameraMode.OneFive };
		foreach(var mode in modes)
		{
			Host.Click("TopBar/ZoomIn");
			Assert.Equal(mode, Game.cameraMode);
		}
		Engine.Run(1f);
		Assert.Equal(1.5f, cam.ZoomFactor, 2);
		modes = new[] { gameController.CameraMode.oneTwoFive, gameController.CameraMode.one, gameController.CameraMode.one };
		foreach(var mode in modes)
		{
			Host.Click("TopBar/ZoomOut");
			Assert.Equal(mode, Game.cameraMode);
		}
		Engine.Run(1f);
		Assert.Equal(1f, cam.ZoomFactor, 2);
	}

	[Fact]
	public void MapLargerThanScreenStartsAndZoomsOutToFullMap()
	{
		// A 50 x 30 map starts in fullMap with a zoom below 1.
		Room(50, 30);
		Assert.Equal(gameController.CameraMode.fullMap, Game.cameraMode);
		Assert.True(Camera.main.GetComponent<tk2dCamera>().ZoomFactor < 1);
		Engine.Run(3f);
		float zoom = Camera.main.GetComponent<tk2dCamera>().ZoomFactor;
		// Within three seconds the zoom settles between 0.5 and 0.8, the map's width and height
		// fit inside the screen markers, and a further second leaves it unchanged.
		Assert.InRange(zoom, 0.5f, 0.8f);
		// The whole map's width and height now fit between the screen-edge markers.
		Assert.True(Game.screenRightEdge.transform.position.x - Game.screenLeftEdge.transform.position.x > Game.mapRightEdge.transform.position.x - Game.mapLeftEdge.transform.position.x);
		Assert.True(Game.screenTopEdge.transform.position.y - Game.screenBottomEdge.transform.position.y > Game.mapTopEdge.transform.position.y - Game.mapBottomEdge.transform.position.y);
		Engine.Run(1f);
		Assert.Equal(zoom, Camera.main.GetComponent<tk2dCamera>().ZoomFactor);
		// From fullMap, ZoomIn goes to one and ZoomOut goes back to fullMap.
		Host.Click("TopBar/ZoomIn");
		Assert.Equal(gameController.CameraMode.one, Game.cameraMode);
		Engine.Run(1f);
		Host.Click("TopBar/ZoomOut");
		Assert.Equal(gameController.CameraMode.fullMap, Game.cameraMode);
	}

	// Presses at one screen pixel, moves to another 8 pixels a frame and lets go.
	static void Swipe(Vector2 from, Vector2 to)
	{
		Engine.SetPointer(from, true);
		Engine.Step(2);
		// One step is taken per 8 pixels, so 480 pixels gives 60. Under 8 pixels gives none, and
		// the pointer then moves only on release. The last step lands exactly on the end point.
		int steps = (int)(Vector2.Distance(from, to) / 8);
		for(int k = 1; k <= steps; k++)
		{
			Engine.SetPointer(Vector2.Lerp(from, to, k / (float)steps), true);
			Engine.Step();
		}
		Engine.Step(30);
		Engine.SetPointer(to, false);
		Engine.Step();
	}

	[Fact]
	public void DragOnEmptyGroundMovesTheCameraWithinTheMap()
	{
		Room(50, 30);
		Host.Click("TopBar/ZoomIn");
		Engine.Run(1f);
		// A 480-pixel swipe to the left puts the camera at x 48.
		Swipe(new Vector2(900, 360), new Vector2(420, 360));
		Assert.Equal(48f, Camera.main.transform.position.x, 1);
		// Swiping 160 pixels back runs into minXScroll, 64 units in from the map's left edge, and
		// the camera stops there.
		Swipe(new Vector2(420, 360), new Vector2(580, 360));
		float left = Game.mapLeftEdge.transform.position.x + 64;
		Assert.Equal(left, Game.minXScroll, 2);
		Assert.Equal(left, Camera.main.transform.position.x, 1);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void EscapeFreezesTheLevelUntilCancelAndExitQuits()
	{
		Room();
		// Escape opens the exit panel with the cancel sound and disables the top bar. It freezes
		// time, the timer and the recording, with pixelize at 10.
		Engine.PressKey(KeyCode.Escape);
		Engine.Step();
		Assert.True(Game.exitingGamePanel.gameObject.activeSelf);
		Assert.Equal("cancel", Game.myFX.lastOneShot.name);
		Assert.False(Game.topBarMenu.interactable);
		Assert.Equal(0, Time.timeScale);
		Assert.True(Everyplay.IsPaused());
		string frozen = Game.timer.text;
		Engine.Run(0.6f);
		Assert.Equal(frozen, Game.timer.text);
		Assert.Equal(10, Game.simplePixelizer.pixelize);
		// Cancel undoes all of this. Only Exit, reached after a second Escape, asks the engine to
		// quit.
		Host.Click("ExitPanel/Cancel");
		Engine.Run(0.6f);
		Assert.False(Game.exitingGamePanel.gameObject.activeSelf);
		Assert.True(Game.topBarMenu.interactable);
		Assert.Equal(1, Time.timeScale);
		Assert.True(Everyplay.IsRecording());
		Assert.NotEqual(frozen, Game.timer.text);
		Assert.Equal(1, Game.simplePixelizer.pixelize);
		Assert.False(Engine.QuitRequested);
		Engine.PressKey(KeyCode.Escape);
		Engine.Step();
		Host.Click("ExitPanel/Exit");
		Assert.True(Engine.QuitRequested);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void EveryThirdRetryNextOrBackShowsAnAd()
	{
		int[] shown = { 0, 0, 0, 1, 1, 1, 2 };
		for(int i = 0; i < shown.Length; i++)
		{
			// Actions cycle Retry, Next, Back by i % 3. Back is made from the pause menu of a
			// level in play, built with Room.
			if(i % 3 == 2)
			{
				Room();
				Host.Click("TopBar/Pause");
				Host.Click("PauseMenu/Back");
			}
			else
			{
				Finish("1-4");
				Host.Click(i % 3 == 0 ? "Result/Content/Retry" : "Result/Content/Next");
			}
			// The ad count rises after the 4th and 7th actions. DisplayAd reads 0 after the last
			// of them.
			Assert.Equal(shown[i], AdMob.shown);
		}
		Assert.Equal(0, ObscuredPrefs.GetInt("DisplayAd"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void GoalPopupShowsTheTimeToBeat()
	{
		Room();
		Host.Click("TopBar/GoalPopup");
		Assert.Equal("GOAL 00:35", Game.goalLabel.text);
	}

	[Fact]
	public void ReturningToTheAppOpensThePauseMenuOnlyDuringPlay()
	{
		// In 1-1, opened without Room, returning to the app leaves the pause menu shut.
		Play("1-1");
		Engine.PauseApp(false);
		Assert.False(Game.pauseMenu.gameObject.activeSelf);
		Room();
		// Leaving the app dispatches every queued analytics hit. Returning then opens the pause
		// menu, with the level frozen and the top bar disabled.
		Engine.PauseApp(true);
		Assert.Equal(Scenes.services.analytics.hits.Count, Scenes.services.analytics.dispatched);
		Engine.PauseApp(false);
		Assert.True(Game.pauseMenu.gameObject.activeSelf);
		Assert.Equal(gameController.Mode.pause, Game.mode);
		Assert.False(Game.topBarMenu.interactable);
		Assert.Equal(0, Time.timeScale);
		Assert.Empty(Engine.Errors);
	}
}
