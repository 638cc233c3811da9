// Stand-in for AdMob (interstitial ads, an ad service): requestInterstital makes one interstitial
// ready, displayInterstital shows it (said on the console) and uses it up. No ads are fetched.
// Host hooks: AdMob.shown (interstitials shown) can be read. Cleared on UnityEngine.Engine.Resetting.
using UnityEngine;

public static class AdMob
{
	public static int shown;
	static bool ready;

	static AdMob()
	{
		Engine.Resetting += () => { shown = 0; ready = false; };
	}

	public static void requestInterstital(string androidId, string iosId) { ready = true; }

	public static bool isInterstitalReady() { return ready; }

	public static void displayInterstital()
	{
		if (!ready)
		{
			return;
		}
		ready = false;
		shown++;
		Debug.Log("AdMob: interstitial shown (" + shown + ")");
	}
}
