/*
 * Exercises the title screen: the start transition, the music and FX toggles with their saved
 * strings, progress reset, the exit prompt, Facebook login and invites, the page and Everyplay
 * buttons, and the ambient animation. Tests open the titleScreen scene and act through Host
 * clicks, key presses and time steps. They assert on titleScreenController, PlayerPrefs,
 * ObscuredPrefs and the FB and Kii login state.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using KiiCorp.Cloud.Storage;
using UnityEngine;
using Xunit;

public class TitleScreenTests : GameTest
{
	[Fact]
	public void StartGamePixelatesThenLoadsIslandSelection()
	{
		Open("titleScreen");
		Host.Click("TitleGroup/Start");
		Engine.Run(0.26f);
		// At 0.26 s the pixel size is between 4 and 7, and by 0.56 s the island selection has
		// loaded.
		int midway = Scenes.title.simplePixelizer.pixelize;
		Assert.InRange(midway, 4, 7);
		Engine.Run(0.3f);
		Assert.Equal("IslandSelection", Application.loadedLevelName);
	}

	[Fact]
	public void TogglesSaveTrueFalseAndSetVolumesWithDefaultsOnFirstRun()
	{
		Open("titleScreen");
		titleScreenController t = Scenes.title;
		Assert.Equal("True", PlayerPrefs.GetString("Music"));
		Assert.Equal("True", PlayerPrefs.GetString("FX"));
		// The toggle reads the other way round: isOn false means sound on, and after muting, music
		// comes back as isOn true.
		Assert.False(t.musicToggleBtn.isOn);
		Assert.Equal(1f, t.bgMusic.volume);

		Engine.Click(Scenes.title.musicToggleBtn);
		Engine.Click(Scenes.title.fxToggleBtn);
		Assert.Equal("False", PlayerPrefs.GetString("Music"));
		Assert.Equal("False", PlayerPrefs.GetString("FX"));
		Assert.Equal(0f, t.bgMusic.volume);
		Assert.Equal(0f, t.fx.volume);

		Engine.Click(Scenes.title.fxToggleBtn);
		Assert.Equal("True", PlayerPrefs.GetString("FX"));
		Assert.Equal(1f, t.fx.volume);

		// The saved flags come back on the next visit.
		Open("titleScreen");
		Assert.True(Scenes.title.musicToggleBtn.isOn);
		Assert.Equal(0f, Scenes.title.bgMusic.volume);
		Assert.False(Scenes.title.fxToggleBtn.isOn);
	}

	[Fact]
	public void ResetProgressKeepsSetUnlocksAndLogsOut()
	{
		FB.SetUpUser("100", "Pat");
		Open("titleScreen");
		Host.Click("SettingGroup/Connect");
		ObscuredPrefs.SetBool("com.lorravo.jbisland.secondset", true);
		ObscuredPrefs.SetInt("1-1.StarNum", 3);
		// Muting music first lets the test see the reset put Music back to True and the volume
		// back to 1.
		Engine.Click(Scenes.title.musicToggleBtn);

		Engine.Step();
		// While logged in, the connect button is off; the reset logs out and turns it back on.
		Assert.False(Scenes.title.facebookConnectBtn.interactable);
		Host.Click("SettingGroup/Reset");
		Engine.Step();
		Assert.True(Scenes.title.facebookConnectBtn.interactable);

		// The reset keeps an unlocked second set and creates no first-set flag; the second part
		// shows that an unlocked first set survives too.
		Assert.True(ObscuredPrefs.GetBool("com.lorravo.jbisland.secondset"));
		Assert.False(ObscuredPrefs.HasKey("com.lorravo.jbisland.firstset"));
		Assert.False(ObscuredPrefs.HasKey("1-1.StarNum"));
		Assert.False(FB.IsLoggedIn);
		Assert.Null(KiiUser.CurrentUser);
		Assert.False(PlayerPrefs.HasKey("Connected"));
		// The reset sets playIntro to 1, and the escape test relies on its absence to show that a
		// blocked reset did nothing.
		Assert.Equal(1, PlayerPrefs.GetInt("playIntro"));
		Assert.Equal("True", PlayerPrefs.GetString("Music"));
		Assert.Equal(1f, Scenes.title.bgMusic.volume);

		ObscuredPrefs.SetBool("com.lorravo.jbisland.firstset", true);
		Host.Click("SettingGroup/Reset");
		Assert.True(ObscuredPrefs.GetBool("com.lorravo.jbisland.firstset"));
		Assert.True(ObscuredPrefs.GetBool("com.lorravo.jbisland.secondset"));
	}

	[Fact]
	public void EscapeShowsExitPromptThatBlocksTheTitleUntilCancelled()
	{
		Open("titleScreen");
		titleScreenController t = Scenes.title;
		Engine.PressKey(KeyCode.Escape);
		Engine.Step();
		Assert.True(t.exitingGamePanel.activeSelf);
		Assert.Same(t.cancelBtnFX, t.fx.lastOneShot);

		// Each title action is tried while the prompt is up; none may load a scene, open a page,
		// change the music flag or run the reset.
		Host.Click("TitleGroup/Start");
		Host.Click("TitleGroup/FacebookPage");
		Engine.Click(Scenes.title.musicToggleBtn);
		Host.Click("SettingGroup/Reset");
		Engine.Run(1f);
		Assert.Equal("titleScreen", Application.loadedLevelName);
		Assert.Empty(Engine.OpenedUrls);
		Assert.Equal("True", PlayerPrefs.GetString("Music"));
		Assert.False(PlayerPrefs.HasKey("playIntro"));

		Host.Click("ExitPanel/Cancel");
		Assert.False(t.exitingGamePanel.activeSelf);
		Assert.False(Engine.QuitRequested);

		Engine.PressKey(KeyCode.Escape);
		Engine.Step();
		Host.Click("ExitPanel/Exit");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void ConnectToFacebookLogsInThenInvitesFriends()
	{
		FB.SetUpUser("100", "Pat", "101", "102");
		Players.Record("101", "Ann", 3, 35.2f);
		Open("titleScreen");
		titleScreenController t = Scenes.title;
		Engine.Step();
		Assert.False(t.inviteFdBtn.interactable);
		// Forcing the panel on and the title group off shows that a successful connect restores
		// both.
		t.panel.SetActive(true);
		t.titleGroup.interactable = false;

		Host.Click("SettingGroup/Connect");
		Engine.Step();

		Assert.True(FB.IsLoggedIn);
		Assert.NotNull(KiiUser.CurrentUser);
		Assert.Equal("True", PlayerPrefs.GetString("Connected"));
		Assert.False(t.panel.activeSelf);
		Assert.True(t.titleGroup.interactable);
		Assert.False(t.facebookConnectBtn.interactable);
		// Only friend 101 has a record, so the friends list holds exactly one entry.
		Assert.Equal("Ann", (string)FacebookScript.instance.friendsURI.Single()["name"]);

		Host.Click("SettingGroup/Invite");
		FB.AppRequestRecord request = FB.Requests.Single();
		Assert.Equal("invite", request.data);
		// The invite still goes to both friends, including the one without a record.
		Assert.Equal(new[] { "101", "102" }, request.to);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void CancelledConnectHidesThePanelAndLeavesTheTitleUsable()
	{
		Open("titleScreen");
		titleScreenController t = Scenes.title;

		Host.Click("SettingGroup/Connect");
		Engine.Step();

		// With no user set up the login does not succeed, yet the panel is hidden and the title
		// stays usable.
		Assert.False(t.panel.activeSelf);
		Assert.True(t.titleGroup.interactable);
		Assert.False(FB.IsLoggedIn);
		Assert.False(PlayerPrefs.HasKey("Connected"));
	}

	[Fact]
	public void TitleLogsInByItselfOnlyWhenConnectedBefore()
	{
		FB.SetUpUser("100", "Pat");
		Open("titleScreen");
		Assert.False(FB.IsLoggedIn);

		// Only the saved Connected flag makes the title log in by itself.
		PlayerPrefs.SetString("Connected", "True");
		Open("titleScreen");
		Assert.True(FB.IsLoggedIn);
		Assert.NotNull(KiiUser.CurrentUser);
	}

	[Fact]
	public void FacebookPageButtonOpensThePage()
	{
		Open("titleScreen");
		Host.Click("TitleGroup/FacebookPage");
		Assert.Equal("https://www.facebook.com/examplegamepage", Engine.OpenedUrls.Single());
	}

	[Fact]
	public void EveryplayButtonShowsEveryplay()
	{
		Open("titleScreen");
		Host.Click("TitleGroup/Everyplay");
		Assert.Contains("Everyplay: showing \"\"", Engine.Log);
	}

	[Fact]
	public void AmbienceMovesCharactersCloudsAndLight()
	{
		Engine.SetSeed(3);
		Open("titleScreen");
		titleScreenAnimationController a = Object.FindObjectOfType<titleScreenAnimationController>();
		float left = a.leftTopCloud.position.x, right = a.rightTopCloud.position.x;
		Engine.Run(2f);
		Assert.True(a.monkey.localPosition.y < -100f);
		Assert.True(a.wave1.localPosition.y < -300f);
		Assert.True(a.middleCloud.position.y > 200f);
		Assert.True(a.titleLight.localScale.x > 1f);
		// After 2 s with seed 3, the light has turned about two degrees and grown past scale 1.
		Assert.InRange(a.titleLight.eulerAngles.z, 1.9f, 2.1f);
		Assert.NotEqual(left, a.leftTopCloud.position.x);
		Assert.NotEqual(right, a.rightTopCloud.position.x);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void LeftCloudKeepsItsOwnHeightOnEachPass()
	{
		Engine.SetSeed(1);
		Open("titleScreen");
		Transform cloud = Object.FindObjectOfType<titleScreenAnimationController>().leftTopCloud;
		int passes = 0;
		// Up to 30000 frames are allowed for three passes to happen.
		for(int i = 0; i < 30000 && passes < 3; i++)
		{
			Vector3 before = cloud.position;
			Engine.Step();
			// A jump of over 100 units in one frame marks the cloud wrapping round for a new pass,
			// and at that moment its height may move by at most 20.
			if(Mathf.Abs(cloud.position.x - before.x) > 100f)
			{
				passes++;
				Assert.InRange(cloud.position.y - before.y, -20f, 20f);
			}
		}
		Assert.Equal(3, passes);
	}
}
