/*
 * Tests cloud-backed social features against the "Data" bucket and a fake Facebook user: granting
 * life savers, adding friends, batching friend lookups at login, ordering the leaderboard and
 * gating score uploads on login. Player reads one record by ID and LifeSavers seeds one.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using KiiCorp.Cloud.Storage;
using UnityEngine;
using Xunit;

public class CloudTests : GameTest
{
	static KiiObject Player(string id)
	{
		// Single throws when the ID has no record or more than one, so each test must seed exactly
		// one record per ID.
		return Kii.Bucket("Data").Query(new KiiQuery(KiiClause.InWithStringValue("ID", id))).Single();
	}

	/// <summary>
	/// With null helpers only the ID is saved, which leaves a player with no life-saver fields at
	/// all.
	/// </summary>
	static void LifeSavers(string id, int count, string helpers)
	{
		KiiObject o = Kii.Bucket("Data").NewKiiObject();
		o["ID"] = id;
		if(helpers != null)
		{
			o["1.LifeSaver"] = count;
			o["1.LifeSaverID"] = helpers;
		}
		o.Save(true);
	}

	[Fact]
	public void GiveLifeSaverSkipsHelpedPlayersAndStopsAtFive()
	{
		FB.SetUpUser("100", "Pat");
		FB.Login("public_profile", null);
		LifeSavers("201", 2, "300,100");
		LifeSavers("202", 0, null);
		LifeSavers("203", 4, "300");
		LifeSavers("204", 5, "300");
		LifeSavers("205", 1, "300");
		// 205 is left out of helped, so it checks that only listed players change.
		string[] helped = { "201", "202", "203", "204" };

		new DataClass().giveLifeSaver(helped, "1");
		// The second call checks that giving again after "100" has been recorded adds nothing.
		new DataClass().giveLifeSaver(helped, "1");

		// 201 already lists 100 and stays at 2; 202 goes from nothing to 1 with "100"; 203 goes
		// from 4 to 5 with 100 appended; 204 is already at 5 and stays unchanged; 205 keeps 1.
		Assert.Equal(2, Player("201")["1.LifeSaver"]);
		Assert.Equal("300,100", Player("201")["1.LifeSaverID"]);
		Assert.Equal(1, Player("202")["1.LifeSaver"]);
		Assert.Equal("100", Player("202")["1.LifeSaverID"]);
		Assert.Equal(5, Player("203")["1.LifeSaver"]);
		Assert.Equal("300,100", Player("203")["1.LifeSaverID"]);
		Assert.Equal(5, Player("204")["1.LifeSaver"]);
		Assert.Equal("300", Player("204")["1.LifeSaverID"]);
		Assert.Equal(1, Player("205")["1.LifeSaver"]);
	}

	[Fact]
	public void AddFriendsToListSkipsGroupMembersAndCountsEveryQuery()
	{
		FB.SetUpUser("100", "Pat");
		Open("titleScreen");
		Host.Click("SettingGroup/Connect");
		FacebookScript fb = FacebookScript.instance;
		Assert.Equal(0, fb.counter);
		Players.Record("101", "Ann", 3, 35.2f);
		Players.Record("102", "Bob", 1, 12.75f);
		KiiObject ann = Player("101"), bob = Player("102");
		ann["UserURI"] = "kiiuser7";
		ann.Save(true);
		// Bob's record points at the current Kii user, so he must be skipped; 109 has no record,
		// which leaves only Ann.
		bob["UserURI"] = KiiUser.CurrentUser.ID;
		bob.Save(true);

		new DataClass().addFriendsToList(new[] { "101", "102", "109" });
		Assert.Equal("Ann", (string)fb.friendsURI.Single()["name"]);
		Assert.Equal(1, fb.counter);

		// Offline, no friend is added, yet the counter still rises to 2: every query counts, even
		// one that fails.
		Kii.Offline = true;
		new DataClass().addFriendsToList(new[] { "101" });
		Assert.Single(fb.friendsURI);
		Assert.Equal(2, fb.counter);
	}

	[Fact]
	public void LoginGathersFriendsInBatchesOfTenBeforeItIsDone()
	{
		// IDs 201 to 212 make 12 friends, so batches of ten give two queries: 10, then 2.
		string[] friends = Enumerable.Range(1, 12).Select(i => (200 + i).ToString()).ToArray();
		FB.SetUpUser("100", "Pat", friends);
		foreach(string id in friends) Players.Record(id, "P" + id, 1, 10f);
		Open("titleScreen");
		Scenes.title.panel.SetActive(true);
		Host.Click("SettingGroup/Connect");
		Assert.Equal(2, FacebookScript.instance.counter);
		Assert.Equal(12, FacebookScript.instance.friendsURI.Count);
		Assert.False(Scenes.title.panel.activeSelf);
	}

	[Fact]
	public void LeaderboardOrdersByStarsThenTimeAndFillsOnlyTheGridRows()
	{
		// Expected order is stars descending, then time ascending: D (3, 20) before B (3, 50), E
		// (2, 25) before C (2, 30), then F (1, 5). G has no time and A would be sixth, so neither
		// appears.
		leaderboardController board = SelectionTests.OpenSelection().myLeaderboard;
		Players.Record("1", "A", 1, 10f);
		Players.Record("2", "B", 3, 50f);
		Players.Record("3", "C", 2, 30f);
		Players.Record("4", "D", 3, 20f);
		Players.Record("5", "E", 2, 25f);
		Players.Record("6", "F", 1, 5f);
		KiiObject noTime = Kii.Bucket("Data").NewKiiObject();
		noTime["ID"] = "7";
		noTime["name"] = "G";
		noTime["1-1.StarNum"] = 3;
		noTime.Save(true);

		FacebookScript.instance.leaderBoardObj = board;
		FacebookScript.instance.getLeaderboard("1-1", leaderboardController.ListType.Global);

		Assert.Equal(new[] { "D", "B", "E", "C", "F" }, FacebookScript.instance.leaderboard.Select(r => r.name));
	}

	[Fact]
	public void UploadOnlyWhenLoggedIn()
	{
		FB.SetUpUser("100", "Pat");
		Players.Record("100", "Pat", 1, 50f);
		Open("titleScreen");
		ObscuredPrefs.SetInt("1-1.StarNum", 2);
		ObscuredPrefs.SetFloat("1-1.Time", 30f);

		// Nobody is logged in yet, so the server keeps its 1 star.
		FacebookScript.instance.uploadCurrentStage("1-1");
		Assert.Equal(1, Player("100")["1-1.StarNum"]);

		// Signed in to Facebook while the game's server was out of reach: still not logged in.
		Kii.Offline = true;
		Host.Click("SettingGroup/Connect");
		Kii.Offline = false;
		Assert.True(FB.IsLoggedIn);
		FacebookScript.instance.uploadCurrentStage("1-1");
		Assert.Equal(1, Player("100")["1-1.StarNum"]);

		// Connecting while the server is reachable completes the login, so the local 2 stars and
		// 30 s are uploaded.
		Host.Click("SettingGroup/Connect");
		FacebookScript.instance.uploadCurrentStage("1-1");
		Assert.Equal(2, Player("100")["1-1.StarNum"]);
		Assert.Equal(30f, Player("100")["1-1.Time"]);
	}
}
