/*
 * Updates per-island help records in the Kii cloud bucket "Data" and collects friend records for
 * FacebookScript. giveLifeSaver queries the objects whose ID is in the given list. For each one it
 * records the current FB.UserId as a helper under island + ".LifeSaver" (a count) and island +
 * ".LifeSaverID" (the list of helpers). addFriendsToList queries the same bucket and appends to
 * FacebookScript.instance.friendsURI each result whose UserURI matches no current group member.
 */
using System;
using KiiCorp.Cloud.Storage;

public class DataClass
{
	public DataClass()
	{
	}

	public void giveLifeSaver(string[] fromID, string island)
	{
		KiiBucket b = Kii.Bucket("Data");
		KiiQuery query = new KiiQuery(KiiClause.InWithStringValue("ID",fromID));
		b.Query(query, (KiiQueryResult<KiiObject> result , Exception e) => 
		{
			
			if(e != null)
			{
				return;
			}
			
			for(int a=0;a<result.Count;a++)
			{
				if(result[a].Has(island+".LifeSaver")){
					// LifeSaverID holds helper IDs joined by commas; splitting it and searching
					// for FB.UserId stops one player being counted twice.
					string lifeSaverIDNew = (string)result[a][island+".LifeSaverID"];

					// Already helped: skip this player only.
					if(Array.IndexOf(lifeSaverIDNew.Split(','), FB.UserId) >= 0)
					{
						continue;
					}

					// If not, proceed to help.
					else
					{
						// Example: a count of 4 becomes 5 and the user's ID is appended after a
						// comma; a count of 5 or more is left unchanged.
						if((int)result[a][island+".LifeSaver"] < 5){
							int lifeSaverHolder = (int)result[a][island+".LifeSaver"];
							lifeSaverHolder++;
							result[a][island+".LifeSaver"] = lifeSaverHolder;
							lifeSaverIDNew = lifeSaverIDNew + "," + FB.UserId;
							result[a][island+".LifeSaverID"] = lifeSaverIDNew;
							result[a].Save(true);
						}
					}
				}else{
					// First helper for this island: the count starts at 1 and the ID list holds
					// just this user; a failed save hands the object to repeatUpdate.
					result[a][island+".LifeSaver"] = 1;
					result[a][island+".LifeSaverID"] = FB.UserId;

					KiiObject savedObj = result[a];
					savedObj.Save(true, (KiiObject returnObj , Exception e2) =>
                    {
                        if(e2 != null)
                        {
							repeatUpdate(savedObj);
                            return;
                        }
					});
				}
			}
		});
	}

	void repeatUpdate(KiiObject obj)
	{
		// Calls itself from the save callback after each error, with no limit on attempts, and
		// stops at the first save that reports no error.
		obj.Save(true,(KiiObject returnObj , Exception e) =>
        {
            if(e != null)
            {
				repeatUpdate(obj);
                return;
            }
        });
	}

	public void addFriendsToList(string[] IDArray)
	{
		KiiBucket b = Kii.Bucket("Data");
		KiiQuery query = new KiiQuery(KiiClause.InWithStringValue("ID",IDArray));
		b.Query(query, (KiiQueryResult<KiiObject> result , Exception e) => 
		{
			
			if(e != null)
			{
				FacebookScript.instance.counter += 1;
				return;
			}
			
			for(int a=0;a<result.Count;a++)
			{
				bool addBool = true;
				for(int x=0;x<FacebookScript.instance.myGroupMember.Count;x++)
				{
					if((string)result[a]["UserURI"] == FacebookScript.instance.myGroupMember[x].ID)
					{
						addBool = false;
					}
				}
				if(addBool)
				{
					FacebookScript.instance.friendsURI.Add(result[a]);
				}
			}
			// Reached on success, while the error path adds its own 1, so every call raises
			// counter by exactly one.
			FacebookScript.instance.counter += 1;
			
		});
	}
}
