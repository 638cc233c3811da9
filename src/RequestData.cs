using System;

/// <summary>
/// Request data. This class is used to temporarily convert a given JSON string into a class - after complete conversion this class instance is destroyed as we got the required data
/// </summary>

[Serializable]
public class RequestData
{
	/// <summary>
	/// Filled from JSON; the field names have to match the JSON keys.
	/// </summary>
	public string id;
	public string fromID;
	public string requestData;
}
