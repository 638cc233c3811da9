// Stand-in for GoogleAnalyticsV3 (the analytics service): a component that keeps every hit logged
// in `hits` ("screen <name>", "event <category>/<action>/<label>/<value>", "stop session") and on
// DispatchHits says on the console the hits not yet dispatched. Nothing is sent.
// Host hooks: read `hits` and `dispatched` (how many of them were dispatched) on the component.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public List<string> hits = new List<string>();
	public int dispatched;

	public void LogScreen(string title) { hits.Add("screen " + title); }

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		hits.Add("event " + eventCategory + "/" + eventAction + "/" + eventLabel + "/" + value);
	}

	public void StopSession() { hits.Add("stop session"); }

	public void DispatchHits()
	{
		for (; dispatched < hits.Count; dispatched++)
		{
			Debug.Log("GoogleAnalyticsV3: dispatch " + hits[dispatched]);
		}
	}
}
