// Stand-in for the TGCustomAds ad service: one blank placeholder interstitial, available as soon as
// a delegate is set, that closes itself one second after it is shown.
using UnityEngine;

public class FullScreenAdController
{
	public bool m_bAdsDisplaying;
}

public class TGCustomAds : MonoBehaviour
{
	public FullScreenAdController m_fullScreenAdsController = new FullScreenAdController();
	public int m_fullScreenIntervalCount;

	private GameObject m_delegate;

	public int GetFullScreenIntervalCount()
	{
		return m_fullScreenIntervalCount;
	}

	public void SetDelegate(GameObject go)
	{
		m_delegate = go;
		if (go != null)
			go.SendMessage("OnCustomFullScreenAdsAvailableFromTGCustomAds");
	}

	public void ShowInterstitial()
	{
		Debug.Log("TGCustomAds.ShowInterstitial");
		m_fullScreenAdsController.m_bAdsDisplaying = true;
		if (m_delegate != null)
			m_delegate.SendMessage("OnCustomCustomFullScreenAdsStartedFromTGCustomAds");
		Invoke("CloseInterstitial", 1.0f);
	}

	private void CloseInterstitial()
	{
		m_fullScreenAdsController.m_bAdsDisplaying = false;
		if (m_delegate != null)
			m_delegate.SendMessage("OnCustomCustomFullScreenAdsClosedFromTGCustomAds");
	}
}
