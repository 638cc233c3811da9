/*
 * Drives whole levels and checks what a player meets: music, label, pixel fade and timer at start,
 * the tutorial hold on the early levels, and the restart once every creature is asleep. Each test
 * registers or reuses a level and plays it. It then advances time with Run (seconds) or Step
 * (frames) and asserts on the live gameController reached through Game. Most tests end by
 * requiring an empty engine error log.
 */
using UnityEngine;
using Xunit;

public class LevelTests : LevelTest
{
	[Fact]
	public void StartPlaysIslandMusicShowsLabelFadesPixelsAndRunsTimer()
	{
		// The level's first number picks the track: 2-5 asserts island2, and 0-3 below asserts
		// island1.
		Level("2-5", map => Scenes.Put(loadResource.monkey, 2, 3));
		Play("2-5");
		Assert.Equal("island2", Game.myBG.clip.name);
		Assert.True(Game.myBG.isPlaying);
		Assert.Equal("2 - 5", Game.levelName.text);
		// The pixel effect starts coarse at 10 and is down to 1 within half a second; one more
		// second puts the timer at one second.
		Assert.Equal(10, Game.simplePixelizer.pixelize);
		Engine.Run(0.5f);
		Assert.Equal(1, Game.simplePixelizer.pixelize);
		Engine.Run(1f);
		Assert.Matches(@"^00:01:\d\d$", Game.timer.text);
		Assert.Equal(gameController.Mode.begin, Game.mode);
		Assert.True(Everyplay.IsRecording());
		Assert.Contains("event Level/Start/2-5/0|screen 2-5", Hits());

		Level("0-3", map => Scenes.Put(loadResource.monkey, 2, 3));
		Play("0-3");
		Assert.Equal("island1", Game.myBG.clip.name);
		Assert.Equal("0 - 3", Game.levelName.text);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void FirstTutorialOpensAfterTwoSecondsAndCloseStartsPlayWithFingerHint()
	{
		Play("1-1");
		Engine.Run(1.9f);
		Assert.False(Game.tutorial.gameObject.activeSelf);
		Engine.Run(0.2f);
		Assert.Equal(gameController.Mode.tutorial, Game.mode);
		Assert.True(Game.tutorial.gameObject.activeInHierarchy);
		Assert.False(Scenes.characters.enabled);
		Assert.False(Game.topBarMenu.interactable);
		Assert.Equal("00:00:00", Game.timer.text);
		Host.Click("1-1/Close");
		Engine.Step(2);
		// Unity's == reports a destroyed object as null, which Assert.Null would not see, so the
		// tutorial's removal is checked this way.
		Assert.True(Game.tutorial == null);
		Assert.Null(Scenes.canvas.Find("1-1"));
		Assert.Equal(gameController.Mode.begin, Game.mode);
		Assert.Equal(1, Time.timeScale);
		Assert.True(Scenes.characters.enabled);
		Assert.True(Game.topBarMenu.interactable);
		Assert.NotNull(GameObject.Find("Fing"));
		Assert.True(Everyplay.IsRecording());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void OnlyTutorialLevelsHoldPlayForTheirTutorial()
	{
		foreach(string name in new[] { "1-2", "1-3", "1-4" })
		{
			Level(name, map => {
				Game.tutorial = Scenes.Group(name, Scenes.levelCanvas);
				Scenes.Btn("Close", Game.tutorial.transform, Game.exitTutorial);
				Scenes.Put(loadResource.monkey, 2, 3);
			});
			Play(name);
			// 1-4 builds a tutorial group too, but it must start straight into play and leave that
			// group inactive.
			bool tutorial = name != "1-4";
			Assert.Equal(tutorial ? gameController.Mode.initializing : gameController.Mode.begin, Game.mode);
			Engine.Run(2.1f);
			Assert.Equal(tutorial, Game.tutorial.gameObject.activeSelf);
			if(!tutorial) continue;
			Assert.Equal(gameController.Mode.tutorial, Game.mode);
			Host.Click(name + "/Close");
			Engine.Step(2);
			Assert.True(Game.tutorial == null);
			Assert.Equal(gameController.Mode.begin, Game.mode);
			Assert.Null(GameObject.Find("Fing"));
		}
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AllCreaturesAsleepRestartsTheLevel()
	{
		Level("1-4", map => {
			Scenes.Put(loadResource.monkey, 2, 3);
			Scenes.Put(loadResource.monkey, 4, 5);
		});
		Play("1-4");
		gameController first = Game;
		Creature(0).action = NewCharacter.Action.sleep;
		Engine.Run(0.5f);
		Assert.Equal(gameController.Mode.begin, Game.mode);
		Creature(1).action = NewCharacter.Action.sleep;
		Engine.Step(2);
		Assert.Equal(gameController.Mode.end, Game.mode);
		Assert.Equal("fail", Game.myFX.lastOneShot.name);
		Assert.False(Everyplay.IsRecording());
		Assert.Contains("event Fail/Sleep/1-4/0", Hits());
		// Game moves off the first controller only once the reloaded scene has built its own, so
		// this waits up to 2 s for the new instance.
		Assert.True(Host.RunUntil(() => Game != first, 2));
		Assert.Equal("1-4", Application.loadedLevelName);
		Engine.Step(2);
		Assert.Equal(gameController.Mode.begin, Game.mode);
		Assert.Empty(Engine.Errors);
	}
}
