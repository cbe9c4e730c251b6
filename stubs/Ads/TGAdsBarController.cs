// Stand-in for the ads bar of the TGCustomAds service: a tap on one of its buttons writes a log line.
using UnityEngine;

public class TGAdsBarController : MonoBehaviour
{
	public void TappedOnButton(string name)
	{
		Debug.Log("TGAdsBarController.TappedOnButton " + name);
	}
}
