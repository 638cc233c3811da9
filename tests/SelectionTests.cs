/*
 * Checks the level selection screen: gate sprites and locks worked out from saved star counts, the
 * details panel and its leaderboard, level loading, the back button and the exit prompt. Each test
 * seeds ObscuredPrefs and PlayerPrefs, opens the screen through OpenSelection, clicks through Host
 * or Engine, and asserts on the levelSelection and leaderboardController it exposes. The
 * leaderboard tests also seed players and switch the Kii backend offline.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using KiiCorp.Cloud.Storage;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SelectionTests : GameTest
{
	// The title screen saves the sound flags the selection reads; a player reaches it from there.
	internal static levelSelection OpenSelection()
	{
		// Music on and FX off, so the gates test can see both volumes follow the saved flags: fx 0
		// and music 1.
		PlayerPrefs.SetString("Music", "True");
		PlayerPrefs.SetString("FX", "False");
		Open("1_Selection");
		return Scenes.selection;
	}

	static Transform Gate(int i)
	{
		return Scenes.selection.gateParent.Find(i.ToString());
	}

	static string Cell(int row, string part)
	{
		Transform r = Scenes.selection.myLeaderboard.gridTranform.Find(row.ToString());
		// Any part other than Name or Star reads the Time cell.
		return part == "Name" ? r.Find("Rank").GetChild(0).GetComponentInChildren<Text>().text
			: part == "Star" ? r.Find("Star").GetComponentInChildren<Text>().text : r.Find("Time").GetComponent<Text>().text;
	}

	[Fact]
	public void GatesShowFinishedNextAndLockedFromSavedStars()
	{
		ObscuredPrefs.SetInt("1-1.StarNum", 3);
		ObscuredPrefs.SetInt("1-2.StarNum", 1);
		levelSelection s = OpenSelection();

		Assert.Same(s.levelFinish, Gate(0).GetComponent<Image>().sprite);
		// The star sprite index is the star count less one: 3 stars shows levelStar[2], and 1 star
		// shows levelStar[0].
		Assert.Same(s.levelStar[2], Gate(0).Find("Star").GetComponent<Image>().sprite);
		Assert.Same(s.levelStar[0], Gate(1).Find("Star").GetComponent<Image>().sprite);
		Assert.Same(s.levelNext, Gate(2).GetComponent<Image>().sprite);
		Assert.False(Gate(2).Find("Star").gameObject.activeSelf);
		Assert.True(Gate(2).GetComponent<Button>().interactable);
		// Gates 3 to 15 are all locked, because only the gate after the last finished one is next.
		for(int i = 3; i < 16; i++)
		{
			Assert.Same(s.levelLock, Gate(i).GetComponent<Image>().sprite);
			Assert.False(Gate(i).GetComponent<Button>().interactable);
		}
		// A locked gate's button does not take the click.
		Assert.False(Engine.Click(Gate(3).GetComponent<Button>()));
		Assert.Equal(0f, s.fx.volume);
		Assert.Equal(1f, s.bgMusic.volume);
	}

	[Fact]
	public void FirstGateIsNeverLockedAndOnlyOneGateIsNext()
	{
		ObscuredPrefs.SetInt("1-2.StarNum", 2);
		levelSelection s = OpenSelection();
		// With 1-1 unsaved and 1-2 finished, gate 0 is still next and gate 2 stays locked, so
		// there is one next gate even past a finished level.
		Assert.Same(s.levelNext, Gate(0).GetComponent<Image>().sprite);
		Assert.Same(s.levelFinish, Gate(1).GetComponent<Image>().sprite);
		Assert.Same(s.levelLock, Gate(2).GetComponent<Image>().sprite);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void FinishedGateOpensDetailsWithStarsLabelAndBestTime()
	{
		ObscuredPrefs.SetInt("1-1.StarNum", 2);
		ObscuredPrefs.SetBool("1-1.GotTreasure", true);
		ObscuredPrefs.SetFloat("1-1.Time", 125.5f);
		levelSelection s = OpenSelection();

		Host.Click("Gates/0");
		Engine.Step();

		Assert.Equal("1_Selection", Application.loadedLevelName);
		Assert.Contains("Open", s.confirmPanel.GetComponent<Animator>().triggers);
		// The confirm panel takes the chosen level's name, which is why later clicks address it as
		// 1-1/Play.
		Assert.Equal("1-1", s.confirmPanel.name);
		Assert.Same(s.fullStar, s.treasureStar.sprite);
		Assert.Same(s.emptyStar, s.bestTimeStar.sprite);
		Assert.Equal("LEVEL 1-1", s.levelLabel.text);
		// 125.5 s shows as minutes, seconds and hundredths: 2 min, 5 s and 50 hundredths.
		Assert.Equal("02:05:50", s.bestTimeLabel.text);
		Assert.False(s.gateGroup.interactable);

		ObscuredPrefs.SetBool("1-1.BeatRecord", true);
		ObscuredPrefs.DeleteKey("1-1.GotTreasure");
		// The open details leave the gates uninteractable, so they are turned back on to click
		// gate 0 again with the swapped flags.
		s.gateGroup.interactable = true;
		Host.Click("Gates/0");
		Assert.Same(s.emptyStar, s.treasureStar.sprite);
		Assert.Same(s.fullStar, s.bestTimeStar.sprite);
	}

	[Fact]
	public void UnfinishedGateLoadsItsLevel()
	{
		ObscuredPrefs.SetInt("1-1.StarNum", 1);
		OpenSelection();
		Host.Click("Gates/1");
		Engine.Step();
		Assert.Equal("1-2", Application.loadedLevelName);
	}

	[Fact]
	public void ConfirmLoadsTheChosenLevelOnce()
	{
		int loads = 0;
		// Loading 1-1 adds 1 and loading 1-2 adds 100, so loads == 1 proves 1-1 loaded exactly
		// once and 1-2 never.
		Engine.RegisterScene("1-1", () => loads++);
		Engine.RegisterScene("1-2", () => loads += 100);
		ObscuredPrefs.SetInt("1-1.StarNum", 1);
		levelSelection s = OpenSelection();
		Host.Click("Gates/0");

		Host.Click("1-1/Play");
		// The details closing gives the gates back in the same frame: no other level may start.
		s.gateGroup.interactable = true;
		Host.Click("Gates/1");
		Host.Click("1-1/Play");
		Engine.Step(3);

		Assert.Equal("1-1", Application.loadedLevelName);
		Assert.Equal(1, loads);
	}

	[Fact]
	public void BackLoadsIslandSelection()
	{
		OpenSelection();
		Host.Click("Back");
		Engine.Step();
		Assert.Equal("IslandSelection", Application.loadedLevelName);
	}

	[Fact]
	public void EscapeShowsExitPromptThatCancelHidesAndExitQuits()
	{
		levelSelection s = OpenSelection();
		Engine.PressKey(KeyCode.Escape);
		Engine.Step();
		Assert.True(s.exitingGamePanel.activeSelf);
		Assert.Same(s.cancelBtnFX, s.fx.lastOneShot);
		Host.Click("ExitPanel/Cancel");
		Assert.False(s.exitingGamePanel.activeSelf);
		Assert.False(Engine.QuitRequested);

		Engine.PressKey(KeyCode.Escape);
		Engine.Step();
		Host.Click("ExitPanel/Exit");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void DetailsOpenWithTheGlobalListRows()
	{
		Players.Setup();
		ObscuredPrefs.SetInt("1-1.StarNum", 1);
		leaderboardController board = OpenSelection().myLeaderboard;
		Host.Click("Gates/0");
		Engine.Step(2);

		Assert.Equal("LEVEL 1-1", board.titleLabel.text);
		Assert.False(board.warningPanel.activeSelf);
		Assert.True(board.myGroup.interactable);
		// The fifth row is empty, and its star cell shows "-".
		Assert.Equal(new[] { "Ann", "Cid", "Bob", "Dee", "" }, Enumerable.Range(0, 5).Select(i => Cell(i, "Name")));
		Assert.Equal("3", Cell(0, "Star"));
		// A record of 35.2 s formats as 00:35:20.
		Assert.Equal("00:35:20", Cell(0, "Time"));
		Assert.Equal("01:20:05", Cell(3, "Time"));
		Assert.Equal("-", Cell(4, "Star"));
		RawImage picture = board.gridTranform.Find("0/Rank").GetComponentInChildren<RawImage>();
		Assert.Equal("leaderboardIcon", picture.texture.name);
		// A player with no picture gets the default icon, drawn in white.
		Assert.Equal(Color.white, picture.color);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void RowsShowThePlayersPictureOrTheDefaultIcon()
	{
		leaderboardController board = OpenSelection().myLeaderboard;
		Texture face = new Texture();
		board.generateLeaderboard(new System.Collections.Generic.List<lvResult> {
			new lvResult { name = "Ann", profilePic = face, stars = 2, levelRecord = 83.47f },
			new lvResult { name = "Bob", stars = 1, levelRecord = 90f } });
		Assert.Same(face, board.gridTranform.Find("0/Rank").GetComponentInChildren<RawImage>().texture);
		Assert.Equal("leaderboardIcon", board.gridTranform.Find("1/Rank").GetComponentInChildren<RawImage>().texture.name);
		// 83.47 s formats as 01:23:47.
		Assert.Equal("01:23:47", Cell(0, "Time"));
		Assert.Equal("2", Cell(0, "Star"));
	}

	[Fact]
	public void FriendsListWarnsAndRequestsNothingWhenNotConnected()
	{
		Players.Setup();
		ObscuredPrefs.SetInt("1-1.StarNum", 1);
		leaderboardController board = OpenSelection().myLeaderboard;
		Host.Click("Gates/0");
		Engine.Step(2);

		Host.Click("1-1/Leaderboard/Friends");
		Engine.Step(5);

		Assert.True(board.warningPanel.activeSelf);
		Assert.Equal("PLEASE CONNECT TO FACEBOOK", board.warningText.text);
		Assert.False(board.retryBtn.activeSelf);
		Assert.Equal(leaderboardController.ListType.Global, board.myListType);
		Assert.Equal("Ann", Cell(0, "Name"));
		// The list still holds its four seeded entries, so no friends request replaced them.
		Assert.Equal(4, FacebookScript.instance.leaderboard.Count);
	}

	[Fact]
	public void FriendsListShowsThePlayerAndFriendsOnly()
	{
		Players.Setup();
		Players.Record("100", "Pat", 1, 4.5f);
		Open("titleScreen");
		// Connecting happens on the title screen, and that is what makes the friends list
		// available here.
		Host.Click("SettingGroup/Connect");
		ObscuredPrefs.SetInt("1-1.StarNum", 1);
		leaderboardController board = OpenSelection().myLeaderboard;
		Host.Click("Gates/0");
		Engine.Step(2);

		Host.Click("1-1/Leaderboard/Friends");
		Engine.Step(2);

		Assert.Equal(leaderboardController.ListType.Friends, board.myListType);
		Assert.Equal(new[] { "Ann", "Pat", "Bob", "" }, Enumerable.Range(0, 4).Select(i => Cell(i, "Name")));
		Assert.False(board.warningPanel.activeSelf);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void RetryLoadsTheListAfterAnError()
	{
		Players.Setup();
		// With the backend offline the first load fails, leaving empty rows, the error text and a
		// retry button.
		Kii.Offline = true;
		ObscuredPrefs.SetInt("1-1.StarNum", 1);
		leaderboardController board = OpenSelection().myLeaderboard;
		Host.Click("Gates/0");
		Engine.Step(2);
		Assert.Equal("COULD NOT LOAD THE LEADERBOARD", board.warningText.text);
		Assert.True(board.retryBtn.activeSelf);
		Assert.Equal("", Cell(0, "Name"));

		Kii.Offline = false;
		Host.Click("1-1/Leaderboard/Retry");
		// The retry reloads within the click, with no frame step, so the warning and the retry
		// button are gone at once.
		Assert.False(board.warningPanel.activeSelf);
		Assert.False(board.retryBtn.activeSelf);
		Assert.Equal("Ann", Cell(0, "Name"));
	}
}
