// Stand-in for the Facebook SDK (a sign-in service): the global class FB and the namespace
// Facebook (FBResult, FacebookDelegate). Login signs in the user the host has set up, giving a
// fresh access token; without one set up the login comes back with an error (as if cancelled).
// AppRequest is sent to all the user's friends, recorded in FB.Requests and said on the console.
// Callbacks run at once. Nothing goes over a network.
// Host hooks: FB.SetUpUser(string id, string name, params string[] friendIds) sets up who logs in;
// FB.Requests (List<FB.AppRequestRecord>: message, to, data) can be read.
// Cleared (no user set up, logged out, no requests) on UnityEngine.Engine.Resetting.
using System.Collections.Generic;
using Facebook;
using UnityEngine;

namespace Facebook
{
	public delegate void FacebookDelegate(FBResult result);

	public class FBResult
	{
		public string Error;   // null on success
		public string Text;    // the request id for an app request, the access token for a login

		public FBResult(string text, string error) { Text = text; Error = error; }
	}
}

public static class FB
{
	public class AppRequestRecord
	{
		public string id, message, data;
		public string[] to;
	}

	public static readonly List<AppRequestRecord> Requests = new List<AppRequestRecord>();

	static string setUpId, setUpName;
	static string[] setUpFriends = new string[0];
	static string userId = "", userName = "", accessToken = "";
	static string[] friendIds = new string[0];
	static int tokens;

	static FB()
	{
		Engine.Resetting += () =>
		{
			setUpId = setUpName = null;
			setUpFriends = new string[0];
			Logout();
			Requests.Clear();
			tokens = 0;
		};
	}

	public static void SetUpUser(string id, string name, params string[] friendIds)
	{
		setUpId = id;
		setUpName = name;
		setUpFriends = (string[])(friendIds ?? new string[0]).Clone();
	}

	public static bool IsLoggedIn { get { return accessToken != ""; } }
	public static string UserId { get { return userId; } }
	public static string UserName { get { return userName; } }
	public static string AccessToken { get { return accessToken; } }
	public static string[] FriendIds { get { return (string[])friendIds.Clone(); } }

	public static void Login(string scope, FacebookDelegate callback)
	{
		FBResult result;
		if (setUpId == null)
		{
			result = new FBResult("", "login cancelled: no Facebook user");
		}
		else
		{
			userId = setUpId;
			userName = setUpName;
			friendIds = setUpFriends;
			tokens++;
			accessToken = "fb-" + userId + "-" + tokens;
			result = new FBResult(accessToken, null);
		}
		if (callback != null)
		{
			callback(result);
		}
	}

	public static void Logout()
	{
		userId = userName = accessToken = "";
		friendIds = new string[0];
	}

	// The Facebook user an access token currently stands for, or null (used by the Kii stand-in).
	internal static string UserOfToken(string token)
	{
		return IsLoggedIn && token == accessToken ? userId : null;
	}

	public static void AppRequest(string message, string data, FacebookDelegate callback)
	{
		FBResult result;
		if (!IsLoggedIn)
		{
			result = new FBResult("", "not logged in");
		}
		else
		{
			AppRequestRecord r = new AppRequestRecord { id = "request-" + (Requests.Count + 1), message = message, data = data, to = FriendIds };
			Requests.Add(r);
			Debug.Log("FB: app request " + r.id + " \"" + message + "\" (" + data + ") to " + string.Join(",", r.to));
			result = new FBResult(r.id, null);
		}
		if (callback != null)
		{
			callback(result);
		}
	}
}
