using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Facebook;
using KiiCorp.Cloud.Storage;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The game's link to Facebook and to its records in the Kii bucket "Data". Each player has one
/// record: ID (Facebook user id), name, UserURI (the Kii user's ID) and, per finished level,
/// "level.StarNum" and "level.Time". Kept across scene loads; reached through instance.
/// </summary>
public class FacebookScript : MonoBehaviour {

	public static FacebookScript instance;

	/// <summary>
	/// Friend batches whose query has finished (DataClass.addFriendsToList counts them).
	/// </summary>
	public int counter;
	public List<KiiUser> myGroupMember = new List<KiiUser>();
	public List<KiiObject> friendsURI = new List<KiiObject>();

	public List<lvResult> leaderboard = new List<lvResult>();
	public leaderboardController leaderBoardObj;

	// Friends' ids are looked up this many at a time.
	const int friendBatchSize = 10;
	int friendBatches;
	titleScreenController loginCaller;

	void Awake()
	{
		if(instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}

		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		checkFriendsDone();
	}

	/// <summary>
	/// Logs in with Facebook, then Kii, makes sure the player's record exists, gathers the friends'
	/// records and then tells the caller through facebookDone, as it does when a step fails.
	/// </summary>
	public void FBLogin(titleScreenController caller)
	{
		FB.Login("public_profile,user_friends", (FBResult result) =>
		{
			if(result.Error != null)
			{
				Debug.Log("Facebook login failed: " + result.Error);
				caller.facebookDone();
				return;
			}

			PlayerPrefs.SetString(playerPrefsString.connectedToFB, true.ToString());

			KiiUser.LoginWithFacebookToken(FB.AccessToken, (KiiUser user, Exception e) =>
			{
				if(e != null)
				{
					Debug.Log("Kii login failed: " + e.Message);
					caller.facebookDone();
					return;
				}

				saveMyRecord(user, caller);
			});
		});
	}

	void saveMyRecord(KiiUser user, titleScreenController caller)
	{
		KiiBucket b = Kii.Bucket("Data");
		b.Query(new KiiQuery(KiiClause.InWithStringValue("ID", FB.UserId)), (KiiQueryResult<KiiObject> result, Exception e) =>
		{
			if(e != null)
			{
				Debug.Log("Could not read the player's record: " + e.Message);
				caller.facebookDone();
				return;
			}

			KiiObject myRecord = result.Count > 0 ? result[0] : b.NewKiiObject();
			myRecord["ID"] = FB.UserId;
			myRecord["name"] = FB.UserName;
			myRecord["UserURI"] = user.ID;
			myRecord.Save(true, (KiiObject savedObj, Exception e2) =>
			{
				if(e2 != null)
				{
					Debug.Log("Could not save the player's record: " + e2.Message);
					caller.facebookDone();
					return;
				}

				getFriends(user, caller);
			});
		});
	}

	void getFriends(KiiUser user, titleScreenController caller)
	{
		// The player is in their own group, so their record is never listed as a friend's.
		myGroupMember.Clear();
		myGroupMember.Add(user);
		friendsURI.Clear();
		counter = 0;

		string[] friendIds = FB.FriendIds;
		friendBatches = (friendIds.Length + friendBatchSize - 1) / friendBatchSize;
		loginCaller = caller;

		DataClass data = new DataClass();
		for(int i = 0; i < friendIds.Length; i += friendBatchSize)
		{
			data.addFriendsToList(friendIds.Skip(i).Take(friendBatchSize).ToArray());
		}

		checkFriendsDone();
	}

	void checkFriendsDone()
	{
		if(loginCaller != null && counter >= friendBatches)
		{
			titleScreenController caller = loginCaller;
			loginCaller = null;
			caller.facebookDone();
		}
	}

	public void sendRequest(string type)
	{
		FB.AppRequest("Come and help the creatures escape the island with me!", type, (FBResult result) =>
		{
			if(result.Error != null)
			{
				Debug.Log("Facebook request failed: " + result.Error);
			}
		});
	}

	/// <summary>
	/// Fills leaderboard with the players who finished levelName, best first (more stars, then less
	/// time), no more than leaderBoardObj's grid has rows for, and hands it to leaderBoardObj.
	/// Friends lists the player and friendsURI only.
	/// </summary>
	public void getLeaderboard(string levelName, leaderboardController.ListType type)
	{
		leaderboardController board = leaderBoardObj;
		string starKey = levelName + playerPrefsString.stars;
		string timeKey = levelName + playerPrefsString.timeRecord;
		KiiClause clause = KiiClause.And(KiiClause.HasField(starKey), KiiClause.HasField(timeKey));

		if(type == leaderboardController.ListType.Friends)
		{
			if(!FB.IsLoggedIn || KiiUser.CurrentUser == null)
			{
				leaderboardError(board, "PLEASE CONNECT TO FACEBOOK");
				return;
			}

			List<string> ids = new List<string>();
			ids.Add(FB.UserId);
			for(int i = 0; i < friendsURI.Count; i++)
			{
				ids.Add((string)friendsURI[i]["ID"]);
			}
			clause = KiiClause.And(clause, KiiClause.InWithStringValue("ID", ids.ToArray()));
		}

		Kii.Bucket("Data").Query(new KiiQuery(clause), (KiiQueryResult<KiiObject> result, Exception e) =>
		{
			if(board == null)
			{
				return;
			}

			if(e != null)
			{
				leaderboardError(board, "COULD NOT LOAD THE LEADERBOARD");
				return;
			}

			List<lvResult> rows = new List<lvResult>();
			for(int i = 0; i < result.Count; i++)
			{
				lvResult row = new lvResult();
				row.name = (string)result[i]["name"];
				row.id = (string)result[i]["ID"];
				row.stars = Convert.ToInt32(result[i][starKey]);
				row.levelRecord = Convert.ToSingle(result[i][timeKey]);
				rows.Add(row);
			}

			leaderboard.Clear();
			leaderboard.AddRange(rows.OrderByDescending(r => r.stars).ThenBy(r => r.levelRecord).Take(board.gridTranform.childCount));
			board.generateLeaderboard(leaderboard);
		});
	}

	void leaderboardError(leaderboardController board, string reason)
	{
		board.warningText.text = reason;
		board.warningPanel.SetActive(true);
		board.retryBtn.SetActive(true);
		board.myGroup.interactable = true;
	}

	/// <summary>
	/// Writes the level's saved stars and time into the player's record; does nothing when not
	/// logged in.
	/// </summary>
	public void uploadCurrentStage(string levelName)
	{
		if(!FB.IsLoggedIn || KiiUser.CurrentUser == null)
		{
			return;
		}

		Kii.Bucket("Data").Query(new KiiQuery(KiiClause.InWithStringValue("ID", FB.UserId)), (KiiQueryResult<KiiObject> result, Exception e) =>
		{
			if(e != null || result.Count == 0)
			{
				Debug.Log("Could not find the player's record for " + levelName);
				return;
			}

			KiiObject myRecord = result[0];
			myRecord[levelName + playerPrefsString.stars] = ObscuredPrefs.GetInt(levelName + playerPrefsString.stars);
			myRecord[levelName + playerPrefsString.timeRecord] = ObscuredPrefs.GetFloat(levelName + playerPrefsString.timeRecord);
			myRecord.Save(true, (KiiObject savedObj, Exception e2) =>
			{
				if(e2 != null)
				{
					Debug.Log("Could not upload " + levelName + ": " + e2.Message);
				}
			});
		});
	}
}
