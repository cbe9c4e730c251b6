/*
 * Runs the main menu: background music follows the sound setting, taps are mapped to menu actions
 * by button name, and Escape opens a rating screen. An optional custom-ads object, found by tag,
 * gets this object as its delegate in Start and loses it in OnDisable. It calls back to show one
 * interstitial and to pause or resume menu input while the ad is shown. Help, rating and
 * full-screen ads set m_bPause, which blocks all input until ContinueFromPausedState or the
 * ad-closed callback clears it.
 */
using UnityEngine;

public class MenuController : MonoBehaviour {
	
	public	AudioClip					m_buttonAudioClip;
	
	public GameObject 					m_soundButton;
	
	public	GameObject					m_helpScreenPrefab;
	public	GameObject					m_loadingScreenPrefab;
	public	GameObject					m_ratingScreenPrefab;
	public	GameObject					m_ratingScreenWithoutAdsPrefab;
	
	public	GameObject					m_adsBar;
	public	TGAdsBarController			m_adsBarController;
	public	FullScreenAdController		m_fullScreenAdsController;
	
	
	private bool						m_bPause					= false;
	
	private TGCustomAds 				m_customAds;
	
	/// <summary>
	/// Holds the position recorded by ActivateAdsBar; it stays Vector3.zero until that has been
	/// called.
	/// </summary>
	private Vector3						m_adsBarPosition    		= Vector3.zero;
	
	/// <summary>
	/// Makes sure only one custom interstitial is shown for each instance of this menu.
	/// </summary>
	private bool 						m_bFullScreenAdsShown 		= false;
	
		
	void Start() {
		
		Utilities.EnablePlusOneButton(true, 0, 0, 0, 2);
		
		
		
		GameObject customAdsObject = GameObject.FindGameObjectWithTag("TGCustomAds");
		
		// The custom-ads object is optional; when it is missing, every ads hook below is skipped.
		m_customAds = (customAdsObject == null ? null : customAdsObject.GetComponent<TGCustomAds>());	
		
		
		if (m_customAds != null) {
			
			m_customAds.SetDelegate(this.gameObject);
			
		}
		
		
		HeyzapAds.start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
		HZInterstitialAd.fetch("default");
		
		
		if(SoundManager.IsSoundEnabled())
		{
			// The menu's AudioSource plays only when sound is enabled.
			audio.Play();
		}else {
			audio.Stop();
		}
		
	}
	
	
	void OnDisable() {
		if (m_customAds != null) {
			m_customAds.SetDelegate(null);
		}
	}
	
	
	void Update () {
		
		// don't do anything if the game is paused
		if (m_bPause) {
			return;
		}
		
		
		// The ads object is optional, as in Start.
		if (m_customAds != null && m_customAds.m_fullScreenAdsController.m_bAdsDisplaying) {
			return;
		}
		
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu)) {
						
			// The pause flag is set before the rating screen is created, so this Update stops
			// handling input from the next frame on.
			m_bPause = true;
		
			
			Instantiate(m_ratingScreenPrefab, m_ratingScreenPrefab.transform.position, m_ratingScreenPrefab.transform.rotation);
			
			return;
		}
		
		
		
		HandleTouchActions();
	}
	
	
	private void HandleTouchActions() {
		
		
		// Handle touches
		
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WP8Player || Application.platform == RuntimePlatform.IPhonePlayer) {
			
			if (Input.touchCount > 0) {
				if (Input.GetTouch(0).phase == TouchPhase.Began) {
					TouchDownAt(Input.GetTouch(0).position);
				}
			}
			
			
			if (Input.touchCount > 0) {
				if (Input.GetTouch(0).phase == TouchPhase.Ended) {
					TouchUpAt(Input.GetTouch(0).position);
				}
			}
			
			if (Input.touchCount > 0) {
				if (Input.GetTouch(0).phase == TouchPhase.Canceled) {
					TouchCanceled(Input.GetTouch(0).position);
				}
			}
			
			
			
		}else {
			
			if (Input.GetMouseButtonDown(0)) { 
				TouchDownAt(Input.mousePosition);
			}
			
			if (Input.GetMouseButtonUp(0)) { 
				TouchUpAt(Input.mousePosition);
			}
		}
	}
	
	
	
	private void TouchDownAt(Vector3 position) {
		
		Ray ray = Camera.main.ScreenPointToRay(position);
        RaycastHit hit = new RaycastHit();
		
		if (Physics.Raycast(ray, out hit, 1000)) {
			
			if (hit.transform.tag == "Button") {
				
				ButtonState button = hit.transform.GetComponent<ButtonState>();
				
				
				button.TouchDown();
				
				// play the ACK sound
				if (SoundManager.IsSoundEnabled()) {
					
					AudioSource.PlayClipAtPoint(m_buttonAudioClip, new Vector3(0 ,0, Camera.main.transform.position.z));
				}
			}
		}
		
		
	}
	
	
	private void TouchUpAt(Vector3 position) {
		
		Ray ray = Camera.main.ScreenPointToRay(position);
        RaycastHit hit = new RaycastHit();
		
		if (Physics.Raycast(ray, out hit, 1000)) {
		
			if (hit.transform.tag == "Button") {
				
				ButtonState button = hit.transform.GetComponent<ButtonState>();
					
				// A release triggers an action only on a button that reports itself pressed.
				if (button.m_bPressed) {
					
					if (hit.transform.name == "HelpButton") {
						
						m_bPause = true;
		
			
						Instantiate(m_helpScreenPrefab, m_helpScreenPrefab.transform.position, m_helpScreenPrefab.transform.rotation);
						
						
					}
					
					if (hit.transform.name == "ShareButton") {
						
						
						Utilities.Share("Im enjoying Bird Shooting game: ");
						
						
					}
					
					if (hit.transform.name == "RateButton") {
						
						Utilities.GotoRating();
					
					}else if (hit.transform.name == "LeaderboardButton") {
						
						PreviewLabs.PlayerPrefs.SetInt("ShowReplay", 0);
						PreviewLabs.PlayerPrefs.Flush();
						Application.LoadLevel("Leaderboard");
						
						
					}else if (hit.transform.name == "PlayButton") {
						
						// The loading screen is shown first; LaunchGamePlay then runs 0.2 s later.
						Instantiate(m_loadingScreenPrefab, m_loadingScreenPrefab.transform.position, m_loadingScreenPrefab.transform.rotation);
						
						Invoke("LaunchGamePlay", 0.2f);
						
					}else if (hit.transform.name == "SoundButton") {
						
						// Toggles the stored sound setting; button state 2 is used for sound on
						// and 1 for sound off, and the music is started or stopped to match.
						SoundManager.SetSoundEnabled(SoundManager.IsSoundEnabled() ? false : true);
						if (SoundManager.IsSoundEnabled())
							m_soundButton.GetComponent<ButtonState>().SetState(2);
						else
							m_soundButton.GetComponent<ButtonState>().SetState(1);
						
						
						
						if(SoundManager.IsSoundEnabled())
						{
							audio.Play();
						}else {
							audio.Stop();
						}
						
					} else if (hit.transform.name == "MoreFreeAppsButton") {
						
						Utilities.ShowMoreApps();
					
					} else if (m_adsBarController != null ) {
						
						m_adsBarController.TappedOnButton(hit.transform.name);
							
					}
				
					
				}
			}
		}
		
		
		// Every Button-tagged object is released after each touch-up, whether or not the ray hit
		// anything.
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
				
		for (int i = 0; i < buttons.Length; i++) {
			
			ButtonState button = buttons[i].GetComponent<ButtonState>();
			
			if (button != null) {
				button.TouchUp();	
			}
			
		}
		
	}
	
	
	private void TouchCanceled(Vector3 position) {
				
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
				
		for (int i = 0; i < buttons.Length; i++) {
			
			ButtonState button = buttons[i].GetComponent<ButtonState>();
			
			if (button != null) {
				button.TouchUp();	
			}
			
		}
	}
	
	
	private void LaunchGamePlay() {
		
		PreviewLabs.PlayerPrefs.SetInt("ShowHelp", 1);
		PreviewLabs.PlayerPrefs.Flush();
		// The play path goes to the level-selection scene and not straight into gameplay, with
		// "ShowHelp" set to 1 beforehand.
		Application.LoadLevel("LevelSelection");
	
	}
	
	
	public void ActivateAdsBar() {
		
		
		m_adsBar.SetActive(true);
		
		m_adsBarPosition = m_adsBar.transform.position;
		
	}
	
	public void ContinueFromPausedState() { 
		
		m_bPause = false;
	}
	
	
	public void OnApplicationQuit() {
		Utilities.EndSessionLog();
	}
	
	
	/// <summary>
	/// The bar is hidden by moving it to x = -100 and shown again at the position recorded by
	/// ActivateAdsBar, keeping y and z.
	/// </summary>
	public void ShowAdsBar(bool bShow) {
		
		if (bShow)
			m_adsBar.transform.position = m_adsBarPosition;
		else
			m_adsBar.transform.position = new Vector3(-100.0f, m_adsBarPosition.y, m_adsBarPosition.z);
	}
	
	
	
	//#############################################################################
	#region 			TGCustomAds Functions
	
	
	// Called from TGCustomAds
	public void OnCustomFullScreenAdsAvailableFromTGCustomAds() {
		
		// Later calls are ignored once one interstitial has been requested.
		if (m_bFullScreenAdsShown) {
			return;
		}
		
		if (m_customAds != null) {
			
			m_bFullScreenAdsShown = true;
			
			m_customAds.ShowInterstitial();
		}
	}

	
	// Called from TGCustomAds
	public void OnCustomCustomFullScreenAdsStartedFromTGCustomAds() {
		
		m_bPause = true;
		
	}

	// Called from TGCustomAds
	public void OnCustomCustomFullScreenAdsClosedFromTGCustomAds() {
		m_bPause = false;

		Debug.Log("OnCustomCustomFullScreenAdsClosedFromTGCustomAds");
	}
	
	#endregion
}
