// Stand-in for Kii Cloud (the game's server), namespace KiiCorp.Cloud.Storage: buckets kept in
// memory for the process; a query's result is computed from the stored objects (copies, in the
// order they were first saved); KiiObject keeps each value with its type, a missing key reads as
// null; Save(overwrite) writes all the object's fields (a new object is added to its bucket);
// Save(false) fails when the stored object changed since this copy was read. A Facebook login
// makes one Kii user per Facebook user (ID "kiiuser<n>", n counting from 1). Callbacks run at once.
// Host hooks: put other players' records with
//   KiiObject o = Kii.Bucket("Data").NewKiiObject(); o["ID"] = "<facebook id>"; o["name"] = "...";
//   o["1-1.StarNum"] = 3; o["1-1.Time"] = 42.5f; o.Save(true);
// read them back with Kii.Bucket(name).Query(new KiiQuery(...)); set Kii.Offline = true to make
// every call fail with an exception (a network error). Cleared on UnityEngine.Engine.Resetting.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace KiiCorp.Cloud.Storage
{
	public static class Kii
	{
		public static bool Offline;
		static readonly Dictionary<string, KiiBucket> buckets = new Dictionary<string, KiiBucket>();
		internal static readonly Dictionary<string, KiiUser> usersByFacebookId = new Dictionary<string, KiiUser>();
		internal static KiiUser currentUser;

		static Kii()
		{
			Engine.Resetting += () =>
			{
				Offline = false;
				buckets.Clear();
				usersByFacebookId.Clear();
				currentUser = null;
			};
		}

		public static KiiBucket Bucket(string name)
		{
			KiiBucket b;
			if (!buckets.TryGetValue(name, out b))
			{
				b = new KiiBucket(name);
				buckets[name] = b;
			}
			return b;
		}

		internal static void CheckOnline()
		{
			if (Offline)
			{
				throw new Exception("Kii: network unreachable");
			}
		}
	}

	public class KiiBucket
	{
		internal class Stored
		{
			public Dictionary<string, object> fields;
			public int version;
		}

		public readonly string Name;
		internal readonly List<Stored> objects = new List<Stored>();

		internal KiiBucket(string name) { Name = name; }

		public KiiObject NewKiiObject() { return new KiiObject(this, null); }

		public KiiQueryResult<KiiObject> Query(KiiQuery query)
		{
			Kii.CheckOnline();
			KiiQueryResult<KiiObject> result = new KiiQueryResult<KiiObject>();
			foreach (Stored s in objects)
			{
				if (query.clause == null || query.clause.test(s.fields))
				{
					result.Add(new KiiObject(this, s));
				}
			}
			return result;
		}

		public void Query(KiiQuery query, Action<KiiQueryResult<KiiObject>, Exception> callback)
		{
			KiiQueryResult<KiiObject> result;
			try
			{
				result = Query(query);
			}
			catch (Exception e)
			{
				callback(null, e);
				return;
			}
			callback(result, null);
		}
	}

	public class KiiClause
	{
		internal readonly Func<Dictionary<string, object>, bool> test;

		KiiClause(Func<Dictionary<string, object>, bool> test) { this.test = test; }

		public static KiiClause InWithStringValue(string key, params string[] values)
		{
			return new KiiClause(f => f.ContainsKey(key) && f[key] is string && values != null && values.Contains((string)f[key]));
		}

		public static KiiClause HasField(string key) { return new KiiClause(f => f.ContainsKey(key)); }

		public static KiiClause And(params KiiClause[] clauses) { return new KiiClause(f => clauses.All(c => c.test(f))); }
	}

	public class KiiQuery
	{
		internal readonly KiiClause clause;

		public KiiQuery(KiiClause clause) { this.clause = clause; }
	}

	public class KiiQueryResult<T> : List<T>
	{
	}

	public class KiiObject
	{
		readonly KiiBucket bucket;
		KiiBucket.Stored stored;
		int version;
		readonly Dictionary<string, object> fields;

		internal KiiObject(KiiBucket bucket, KiiBucket.Stored stored)
		{
			this.bucket = bucket;
			this.stored = stored;
			fields = stored == null ? new Dictionary<string, object>() : new Dictionary<string, object>(stored.fields);
			version = stored == null ? 0 : stored.version;
		}

		public object this[string key]
		{
			get
			{
				object v;
				return fields.TryGetValue(key, out v) ? v : null;
			}
			set { fields[key] = value; }
		}

		public bool Has(string key) { return fields.ContainsKey(key); }

		public void Save(bool overwrite)
		{
			Kii.CheckOnline();
			if (stored == null)
			{
				stored = new KiiBucket.Stored { version = 0 };
				bucket.objects.Add(stored);
			}
			else if (!overwrite && stored.version != version)
			{
				throw new Exception("Kii: the object was changed since it was read");
			}
			stored.fields = new Dictionary<string, object>(fields);
			version = ++stored.version;
		}

		public void Save(bool overwrite, Action<KiiObject, Exception> callback)
		{
			try
			{
				Save(overwrite);
			}
			catch (Exception e)
			{
				callback(this, e);
				return;
			}
			callback(this, null);
		}
	}

	public class KiiUser
	{
		public readonly string ID;

		KiiUser(string id) { ID = id; }

		public static KiiUser CurrentUser { get { return Kii.currentUser; } }

		public static void LogOut() { Kii.currentUser = null; }

		// Logs in the Kii user linked to the Facebook user whose access token this is (made on first login).
		public static void LoginWithFacebookToken(string accessToken, Action<KiiUser, Exception> callback)
		{
			KiiUser user;
			try
			{
				Kii.CheckOnline();
				string facebookId = FB.UserOfToken(accessToken);
				if (facebookId == null)
				{
					throw new Exception("Kii: the Facebook access token is not valid");
				}
				if (!Kii.usersByFacebookId.TryGetValue(facebookId, out user))
				{
					user = new KiiUser("kiiuser" + (Kii.usersByFacebookId.Count + 1));
					Kii.usersByFacebookId[facebookId] = user;
				}
			}
			catch (Exception e)
			{
				callback(null, e);
				return;
			}
			Kii.currentUser = user;
			callback(user, null);
		}
	}
}
