/*
 * Shows a ten-row high-score table with a name entry for a new score. Start fills placeholder rows
 * and overwrites them from stored prefs. If the stored "CurrentScore" beats a row, Start inserts
 * it there, resets that value, saves, and opens the on-screen keyboard. Update then reveals the
 * rows one by one, polls the keyboard until it reports done, saves the entered name, and pulses
 * the new row's alpha. Button releases load scenes or call Utilities helpers.
 */
using UnityEngine;
using System.Collections;

public class LeaderboardController : MonoBehaviour {

	/// <summary>
	/// Both arrays need ten assigned entries. The display loops run to m_names.Length, while
	/// loading and saving use a fixed count of 10.
	/// </summary>
	public TextMesh[] m_names = new TextMesh[10];
	public TextMesh[] m_scores = new TextMesh[10];
    public TextMesh m_title;
	
	/// <summary>
	/// These lists hold boxed ints and strings. After an insert they hold eleven items, and only
	/// the first ten are shown or saved, so the lowest score drops off.
	/// </summary>
	private ArrayList m_listScores = new ArrayList();
	private ArrayList m_listNames = new ArrayList();
	
	/// <summary>
	/// A value of -1 means no new score was placed. Otherwise it is the row whose name is edited
	/// and whose colour pulses.
	/// </summary>
	private int m_currentlyInsertedIndex = -1;
	/// <summary>
	/// This text seeds the keyboard and afterwards mirrors what the player has typed.
	/// </summary>
	private string inputText="Your Name";  
    public AudioClip m_buttonAudioClip;
    public AudioClip m_gameOverSoundAudioClip;
    public GameObject m_ratingScreenPrefab;
    public GameObject m_ratingScreenWithoutAdsPrefab;
    public GameObject m_globalScoreButton;

    /// <summary>
    /// The reveal index and the wait both start at 0, so the first row appears on the first
    /// unpaused Update.
    /// </summary>
    private int m_enablingIndex;
    private float m_enablingWaitTime;
	private TouchScreenKeyboard keyboard;
    private Color m_currentRowColor;
    /// <summary>
    /// When set, Update does nothing at all. ContinueFromPausedState clears it.
    /// </summary>
    private bool m_bPause;

	// Use this for initialization
	void Start () 
	{
        if (m_globalScoreButton != null)
        {
            m_globalScoreButton.SetActive(false);
        }

        m_currentRowColor = new Color(1, 1f, 1f, 1f);
		
		// All rows start hidden, and Update reveals them one at a time.
		for(int i = 0 ; i < m_names.Length ; i ++)
		{
			m_names[i].renderer.enabled = false;
			m_scores[i].renderer.enabled = false;
		}
		
		// Ten placeholders exist first so the loader can assign rows by index, even when nothing
		// is stored yet.
		for(int i = 0 ; i < 10 ; i++)
		{
			m_listNames.Add("Your Name");
			m_listScores.Add(0);
		}
		LoadScoresFromPrefs();
		
			
		int currentScore = 0;
		// The game-over sound plays whenever the stored value is non-null, even "0".
		// Convert.ToInt32 throws if the text is not numeric.
		if( PreviewLabs.PlayerPrefs.GetString("CurrentScore")!= null )
		{
            if (SoundManager.IsSoundEnabled())
            {
                AudioSource.PlayClipAtPoint(m_gameOverSoundAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
            }
			
			currentScore = System.Convert.ToInt32(PreviewLabs.PlayerPrefs.GetString("CurrentScore"));
			
			if(currentScore>0)
			{
				for(int  i = 0 ; i < m_listScores.Count ; i++)
				{
					// The comparison is strict, so a score that ties a row goes below it. With
					// scores 50, 40, 30 and a current score of 40, rows 0 and 1 fail and the score
					// is inserted at index 2.
					if(currentScore> (int)m_listScores[i])
					{
                        m_listNames.Insert(i,"Your Name");
						m_listScores.Insert(i ,currentScore);
						m_currentlyInsertedIndex = i;
						
						keyboard = TouchScreenKeyboard.Open(inputText, TouchScreenKeyboardType.Default);
						break;
					}
				}
                
                // CurrentScore is reset to "0" so reopening the table cannot insert the same score
                // twice. The save stores "Your Name" until the keyboard reports done.
                PreviewLabs.PlayerPrefs.SetString("CurrentScore", "" + 0);
                SaveScoresIntoPrefs();
			}
		}
		
		
		// Only the first ten list entries are shown.
		for(int i = 0 ; i < m_names.Length ; i ++)
		{
			m_names[i].text = (string)m_listNames[i];
			m_scores[i].text = ""+m_listScores[i];
		}
        ShowHideButtons();
	}

    /// <summary>
    /// When "ShowReplay" is 0 or missing, the method moves MenuButton to x 2.5 and ReplayButton to
    /// x 10, keeping their y and z.
    /// </summary>
    public void ShowHideButtons()
    {
        if (PreviewLabs.PlayerPrefs.GetInt("ShowReplay", 0) == 0)
        {
            GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].name == "MenuButton")
                {
                    buttons[i].transform.position = new Vector3(2.5f, buttons[i].transform.position.y, buttons[i].transform.position.z);
                    continue;
                }
                else if (buttons[i].name == "ReplayButton")
                {
                    buttons[i].transform.position = new Vector3(10f, buttons[i].transform.position.y, buttons[i].transform.position.z);
                }
            }
        }
    }
	
	// Update is called once per frame
	void Update () 
	{
        if (m_bPause)
        {
            return;
        }
		// Escape or Home only skips this frame's input, reveal and keyboard work.
		if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Home))
		{
            return;
		}
		
		HandleTouchActions ();

        // Rows appear 0.1 s apart, so all ten are visible about 0.9 s after the first.
        if (m_enablingIndex < m_names.Length)
        {
            m_enablingWaitTime -= Time.deltaTime;
            if (m_enablingWaitTime < 0)
            {
                m_names[m_enablingIndex].renderer.enabled = true;
                m_scores[m_enablingIndex].renderer.enabled = true;
                m_enablingIndex++;
                m_enablingWaitTime = 0.1f;
            }
        }

		if(m_currentlyInsertedIndex>=0)
		{
			// The keyboard is null when no score was inserted and again once the name has been
			// committed, so the name is saved once.
			if(keyboard != null)
			{
				inputText = keyboard.text;
				if(keyboard.done)
				{
					m_listNames[m_currentlyInsertedIndex] = inputText;
					
					SaveScoresIntoPrefs();

					for(int i = 0 ; i < m_names.Length ; i ++)
					{
						m_names[i].text = (string)m_listNames[i];
						m_scores[i].text = ""+m_listScores[i];
					}
					keyboard = null;
				}
			}

            // Alpha rises by 0.01 per frame and wraps to 0 above 1, giving a 100-frame pulse that
            // depends on frame rate. Because the colour starts at 1, the first frame wraps it
            // straight to 0.
            m_currentRowColor.a += 0.01f;
            if (m_currentRowColor.a > 1f)
            {
                m_currentRowColor.a = 0;
            }
            m_names[m_currentlyInsertedIndex].renderer.material.color = m_currentRowColor;
            m_scores[m_currentlyInsertedIndex].renderer.material.color = m_currentRowColor;
		}
	}
	
	/// <summary>
	/// Reads the visible text back into the lists and saves it. A score label that is not numeric
	/// makes Convert.ToInt32 throw.
	/// </summary>
	void SaveScoresChangesFromUI()
	{
		for(int i = 0 ; i < 10; i++)
		{
			m_listNames[i] = m_names[i].text;
			m_listScores[i] = System.Convert.ToInt32(m_scores[i].text);
		}
		SaveScoresIntoPrefs();
	}
	
	void LoadScoresFromPrefs()
	{
		for(int i = 0 ; i < 10 ; i++)
		{
			// A row is overwritten only when its name key returns non-null. Otherwise it keeps its
			// placeholder.
			if( PreviewLabs.PlayerPrefs.GetString("TGHighScore"+i+"Name")!= null )
			{
				m_listNames[i] = PreviewLabs.PlayerPrefs.GetString("TGHighScore"+i+"Name");
				m_listScores[i] = PreviewLabs.PlayerPrefs.GetInt("TGHighScore"+i+"Score");
			}	
		}
	}

	void SaveScoresIntoPrefs()
	{
		for(int i = 0 ; i < 10 ; i++)
		{
			PreviewLabs.PlayerPrefs.SetString("TGHighScore"+i+"Name", (string)m_listNames[i]);
			PreviewLabs.PlayerPrefs.SetInt("TGHighScore"+i+"Score", (int)m_listScores[i]);
		}
		// Flush persists all twenty keys written above together.
		PreviewLabs.PlayerPrefs.Flush();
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

    void ShowInterstitialAds()
    {
    }
	
	void TouchDownAt(Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay( position );
		RaycastHit hit;
		if( Physics.Raycast(ray, out hit, 1000.0f) )
		{
			if( hit.transform.tag == "Button" )
			{
                if (SoundManager.IsSoundEnabled())
                {
                    AudioSource.PlayClipAtPoint(m_buttonAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
                }	
				
				ButtonState state = hit.transform.GetComponent<ButtonState>();
				state.TouchDown();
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
                // Only a button whose state still reports m_bPressed acts on release. Share posts
                // the stored top score from row 0, not the score just earned.
                if (state.m_bPressed)
                {
                    if (hit.transform.name == "ReplayButton")
                    {
                        ShowInterstitialAds();
                        Application.LoadLevel("GamePlay");
                    }
                    else if (hit.transform.name == "MenuButton")
                    {
                        ShowInterstitialAds();
                        Application.LoadLevel("Menu");
                    }
                    else if (hit.transform.name == "ShareButton")
                    {
                        Utilities.Share("I Scored :" + PreviewLabs.PlayerPrefs.GetInt("TGHighScore" + 0 + "Score") + " points in Fly Floppy Bird");
                    }
                    else if (hit.transform.name == "RateButton")
                    {
                        Utilities.GotoRating();
                    }
                    else if (hit.transform.name == "GlobalScoresButton")
                    {
                        Utilities.ShowLeaderBoard(0);
                    }
                }
			}
		}
		
		// Every tagged button is released, whether or not an action fired.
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

    /// <summary>
    /// Resuming clears the pause and shows the title and all rows at once.
    /// </summary>
    public void ContinueFromPausedState()
    {
        m_bPause = false;
        EnableScoreLines(true);
    }

    private void EnableScoreLines(bool bEnable)
    {
        m_title.renderer.enabled = bEnable;
        for (int i = 0; i < m_names.Length; i++)
        {
            m_names[i].renderer.enabled = bEnable;
            m_scores[i].renderer.enabled = bEnable;
        }
    }

    public void OnApplicationQuit()
    {
        // Calls Utilities.EndSessionLog when the application quits.
        Utilities.EndSessionLog();
    }
}
