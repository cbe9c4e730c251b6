/*
 * Shows the current level after play and handles its navigation buttons. The level comes from the
 * stored "selectedlevel", which defaults to 1. Start registers the screen as the delegate of a
 * TGCustomAds object found by tag, and OnDisable unregisters it. One second after Start, ShowAds
 * may show an interstitial. The ad callbacks pause and resume Update while an ad is on screen.
 * Button releases go to the menu, rating, sharing, the next level up to 200, or a replay.
 */
using UnityEngine;

public class LevelStatusScreenController : MonoBehaviour {

    public AudioClip m_buttonAudioClip;
	public TextMesh m_levelTM;
	private int m_currentLevel;
    private bool m_bPause;
    TGCustomAds m_customAds;
    private int m_nextscreen = 0;
	
    /// <summary>
    /// This counter is static, so it carries across scene loads. Starting at 100 makes the first
    /// check reach 101. With an interval of 3, the first visit shows an ad and resets the count to
    /// 0, and the third visit after that shows the next one.
    /// </summary>
    private static int m_adsShowCount = 100;
	void Start () 
	{
        GameObject customAdsObject = GameObject.FindGameObjectWithTag("TGCustomAds");
        // When no tagged object exists, there is no delegate and ShowAds never shows an ad.
        m_customAds = ((customAdsObject == null) ? null : customAdsObject.GetComponent<TGCustomAds>());
        if (m_customAds != null)
        {
            m_customAds.SetDelegate(this.gameObject);
        }

        // Invoke calls ShowAds by name after a 1 s delay.
        Invoke("ShowAds", 1.0f);

		m_currentLevel = PreviewLabs.PlayerPrefs.GetInt("selectedlevel",1);
		m_levelTM.text = "Level: "+m_currentLevel;
	}

    void OnDisable()
    {
        if (m_customAds != null)
        {
            m_customAds.SetDelegate(null);
        }
    }
    void ShowAds()
    {
        ++m_adsShowCount;
        if (m_customAds != null && m_adsShowCount >= m_customAds.GetFullScreenIntervalCount())
        {
            m_adsShowCount = 0;
            HZInterstitialAd.show("default");   
        }
    }
	
	// Update is called once per frame
	void Update () 
	{
        if (m_bPause)
        {
            return;
        }
        // Escape or Home reloads GamePlay, which replays the stored level.
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Home))
		{
			Application.LoadLevel("GamePlay");
			return;
		}
		
		HandleTouchActions ();
	}

    void ShowInterstitialAds()
    {

    }
	
	void HandleTouchActions()
	{
		if( Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WP8Player)
		{
			if( Input.touchCount > 0 )
			{
				if( Input.GetTouch(0).phase == TouchPhase.Began )
				{
					TouchDownAt( Input.GetTouch(0).position);
				}
			}
			
			if( Input.touchCount > 0 )
			{
				if( Input.GetTouch(0).phase == TouchPhase.Ended )
				{
					TouchUpAt( Input.GetTouch(0).position);
				}
			}

			if( Input.touchCount > 0 )
			{
				if( Input.GetTouch(0).phase == TouchPhase.Canceled )
				{
					TouchCanceled( Input.GetTouch(0).position);
				}
			}			
		}
		else
		{
			if (Input.GetMouseButtonDown(0)){
				TouchDownAt( Input.mousePosition);
			}
			if (Input.GetMouseButtonUp(0)){
				TouchUpAt( Input.mousePosition);
			}
		}		
	}
	
	void TouchDownAt(Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay( position );
		RaycastHit hit;
		if( Physics.Raycast(ray, out hit, 1000.0f) )
		{
			if( hit.transform.tag == "Button" )
			{
                ButtonState state = hit.transform.GetComponent<ButtonState>();
                state.TouchDown();

                if (SoundManager.IsSoundEnabled())
                {
                    AudioSource.PlayClipAtPoint(m_buttonAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
                }
			}
		}
	}
	
	void TouchUpAt(Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay( position );
		RaycastHit hit;
		if( Physics.Raycast(ray, out hit, 1000.0f) )
		{
			if( hit.transform.tag == "Button" )
			{
                ButtonState state = hit.transform.GetComponent<ButtonState>();
                // Each transform has a single name, so at most one of these branches runs even
                // though the first two are separate if statements.
                if (state.m_bPressed)
                {
                    if (hit.transform.name == "MenuButton")
                    {
                        m_nextscreen = 1;
                        Application.LoadLevel("Menu");
                    }
                    if (hit.transform.name == "RateButton")
                    {
                        Utilities.GotoRating();
                    }
                    if (hit.transform.name == "ShareButton")
                    {
                        Utilities.Share("Im enjoying Bird Shooting game: ");
                    }
                    else if (hit.transform.name == "NextButton")
                    {
                        ShowInterstitialAds();
                        // The level is incremented and checked against 200. From 200 it becomes
                        // 201 and goes to Menu without saving, so the stored level stays at 200.
                        // Otherwise the new level is stored and flushed before GamePlay loads.
                        int selectedlevel = PreviewLabs.PlayerPrefs.GetInt("selectedlevel", 1);
						selectedlevel++;
						if(selectedlevel > 200)
						{
                            Application.LoadLevel("Menu");
						}
						else
						{
                            PreviewLabs.PlayerPrefs.SetInt("selectedlevel", selectedlevel);
                            PreviewLabs.PlayerPrefs.Flush();
                            m_nextscreen = 2; 
                            Application.LoadLevel("GamePlay");
						}
                    }
                    else if (hit.transform.name == "ReplayButton")
                    { 
                        m_nextscreen = 2;
                        Application.LoadLevel("GamePlay");
                    }
                }
				
			}
		}
		
		// Every tagged button is released after any release so that no button stays marked
		// pressed.
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
		for(int i = 0 ; i < buttons.Length ; ++ i )
		{
			ButtonState state = buttons[i].GetComponent<ButtonState>();
			if( state != null )
			{
				state.TouchUp();
			}
		}	
	}

	void TouchCanceled(Vector3 position)
	{
		// A cancel resets the buttons without triggering any action.
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
		for(int i = 0 ; i < buttons.Length ; ++ i )
		{
			ButtonState state = buttons[i].GetComponent<ButtonState>();
			if( state != null )
			{
				state.TouchUp();
			}
		}	
	}

    public void OnCustomFullScreenAdsAvailableFromTGCustomAds()
    {
    }

    public void OnCustomCustomFullScreenAdsStartedFromTGCustomAds()
    {
        // Pausing while a full-screen ad runs stops Update from handling keys and touches behind
        // it.
        m_bPause = true;
    }

    public void OnCustomCustomFullScreenAdsClosedFromTGCustomAds()
    {
        // Closing the ad resumes normal input handling.
        m_bPause = false;
    }
}
