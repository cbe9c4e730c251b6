// Stand-in for the Heyzap ad SDK: no ads are fetched or shown, each call writes one log line.
using UnityEngine;

public class HeyzapAds
{
	public const int FLAG_NO_OPTIONS = 0;

	public static void start(string publisherId, int flags)
	{
		Debug.Log("HeyzapAds.start " + publisherId + " " + flags);
	}
}

public class HZInterstitialAd
{
	public static void fetch(string tag)
	{
		Debug.Log("HZInterstitialAd.fetch " + tag);
	}

	public static void show(string tag)
	{
		Debug.Log("HZInterstitialAd.show " + tag);
	}
}
