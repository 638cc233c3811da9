/*
 * Checks what finishing a level stores and shows. This covers the saved time, star count and
 * treasure and record flags, and the upload of the same values to the cloud data bucket. It also
 * covers the recording with its metadata and the result screen. Finish from LevelTest plays each
 * run and returns the stars on the result screen.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using KiiCorp.Cloud.Storage;
using UnityEngine;
using Xunit;

public class EndLevelTests : LevelTest
{
	[Fact]
	public void ExitEndsLevelWithRecordsUploadAndResultScreen()
	{
		// Connecting from the title screen first gives the run a player whose uploaded record can
		// be queried afterwards.
		Players.Setup();
		Open("titleScreen");
		Host.Click("SettingGroup/Connect");
		Engine.Step(2);
		Assert.Equal(1, Finish("1-4"));
		resultController result = Game.result.GetComponentInChildren<resultController>();
		Assert.False(Game.topBarMenu.gameObject.activeSelf);
		Assert.False(Scenes.characters.enabled);
		Assert.Equal("inHole", Game.myFX.lastOneShot.name);
		float time = ObscuredPrefs.GetFloat("1-4.Time");
		Assert.InRange(time, 1.2f, 2f);
		Assert.Equal(Game.timer.text, result.thisTime.text);
		Assert.Equal(Game.timer.text, result.bestTime.text);
		Assert.Matches(@"^00:01:\d\d$", Game.timer.text);
		Assert.Equal(1, ObscuredPrefs.GetInt("1-4.StarNum"));
		Assert.False(ObscuredPrefs.HasKey("1-4.GotTreasure") || ObscuredPrefs.HasKey("1-4.BeatRecord"));
		KiiObject mine = null;
		// The uploaded record for that player must hold the same stars and time as the local
		// prefs.
		Kii.Bucket("Data").Query(new KiiQuery(KiiClause.InWithStringValue("ID", "100")), (r, e) => mine = r[0]);
		Assert.Equal(1, mine["1-4.StarNum"]);
		Assert.Equal(time, mine["1-4.Time"]);

		Assert.False(Everyplay.IsRecording());
		Assert.Equal(1, Everyplay.Recordings);
		Assert.Equal("1-4", Everyplay.Metadata["gameLevel"]);
		Assert.Equal(1, Everyplay.Metadata["gameStar"]);
		Assert.True(result.particle.activeSelf);
		Host.Click("Result/Content/Replay");
		Assert.Contains("Everyplay: playing the last recording", Engine.Log);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void StarsAndRecordsFollowEscapeThenTreasureThenBestTime()
	{
		// With two monkeys one is left behind, so the run gives 0 stars, stores 5999 as the time,
		// and saves no star count.
		Assert.Equal(0, Finish("1-4", monkeys: 2));
		Assert.Equal(5999, ObscuredPrefs.GetFloat("1-4.Time"));
		Assert.False(ObscuredPrefs.HasKey("1-4.StarNum"));
		// (treasure, wait) -> stars shown, whether the time is replaced, saved stars
		var runs = new (bool, float, int, bool, int)[] {
			(false, 3, 1, true, 1), (false, 0, 1, true, 1), (true, 3, 2, true, 2), (false, 0, 1, false, 2),
			(true, 0, 3, true, 3), (true, 3, 2, false, 3), (false, 0, 1, false, 3) };
		// Stars are 1 for escaping, 2 with treasure, and 3 with treasure and no wait. The time is
		// replaced only when the stars beat the saved count, or match it with a faster run. For
		// example, the fourth run's one star, against a saved two, keeps the older time.
		foreach(var (treasure, wait, stars, replaced, saved) in runs)
		{
			float before = ObscuredPrefs.GetFloat("1-4.Time");
			Assert.Equal(stars, Finish("1-4", 1, treasure, wait));
			Assert.Equal(replaced, ObscuredPrefs.GetFloat("1-4.Time") != before);
			Assert.Equal(saved, ObscuredPrefs.GetInt("1-4.StarNum"));
		}
		Assert.True(ObscuredPrefs.GetBool("1-4.GotTreasure") && ObscuredPrefs.GetBool("1-4.BeatRecord"));
		Assert.InRange(ObscuredPrefs.GetFloat("1-4.Time"), 1.2f, 2f);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void FinishingLevelSixteenMarksItsIslandFinished()
	{
		// A run with a monkey left behind does not mark the island, while escaping "2-16" sets
		// finishIsland to 2.
		Finish("2-16", monkeys: 2);
		Assert.False(PlayerPrefs.HasKey("finishIsland"));
		Finish("2-16");
		Assert.Equal(2, PlayerPrefs.GetInt("finishIsland"));
		Assert.Empty(Engine.Errors);
	}
}
