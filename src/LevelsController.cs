/*
 * Shows a level-selection screen that pages through up to 200 levels, 24 at a time, using two
 * button groups that trade places and slide when the page changes. Each button is labelled and
 * given a completed, next-to-play or locked image, based on the completed-level count stored for
 * the selected pack. Mouse or first-touch input is turned into raycasts against objects tagged
 * "Button". Releasing on an open level stores the choice and loads the gameplay scene after a
 * short delay. Releasing on a locked level sets the pause flag and opens a locked-info screen,
 * which later calls ContinueFromPausedState to clear it.
 */
using UnityEngine;

public class LevelsController : MonoBehaviour {
		
	public	AudioClip					m_buttonAudioClip;
	
	/// <summary>
	/// True between a mouse press and its release, so TouchMovedAt is called every frame while the
	/// left button is held.
	/// </summary>
	private bool						m_bTrackMouse			= false;
	
	public	GameObject[]				m_levelImages;
	public	GameObject					m_loadingScreenPrefab;
	public	Texture2D					m_completedImage;
	public	Texture2D					m_incompleteImage;
	public	Texture2D					m_lockedImage;
	
	public	GameObject					m_lockedScreenPrefab;
	
	public	float						m_distanceBetweenLevelScreens = 1.0f;
	private float						m_movingSpeed			= 0.02f;
	
	private float						m_xStartX				= 0.0f;
	private float						previousX				= -100.0f;
	private float						m_touchStartX			= -100.0f;
	
	private GameObject					m_button;
	
	public	GameObject					m_ratingScreenPrefab;
	
	private bool						m_bPause				= false;
	
	/// <summary>
	/// The group that shows the current page; reload always writes into this one.
	/// </summary>
	private GameObject					m_currentLevelImageGroup;
	/// <summary>
	/// The group that just slid away; it is reused as the incoming group on the next page change.
	/// </summary>
	private GameObject					m_otherLevelImageGroup;
	
	/// <summary>
	/// First level number on the shown page; it is always 1 plus a multiple of 24, so pages start
	/// at 1, 25, 49 and so on up to 193.
	/// </summary>
	private int							m_currentStartNumber	= 1;
	private int							m_maxLevelNumber		= 200;
	private int							m_completedLevelNumber	= 0;
	
	void Start () {
		
		int selectedPack = PreviewLabs.PlayerPrefs.GetInt("LevelsPack", 1);
		
		// The completed count is stored per pack, so the key is "LevelsCompletedInPack" followed
		// by the pack number (default pack 1, default count 0).
		m_completedLevelNumber = PreviewLabs.PlayerPrefs.GetInt("LevelsCompletedInPack" + selectedPack, 0);
		
		Debug.Log("LevelsPack ........... " + selectedPack);
		Debug.Log("Pack selected ........... LevelsCompletedInPack" + selectedPack);
		
		// Opens on the page that holds the level just after the last completed one: 30 completed
		// gives (30/24)*24+1 = 25, and 0 completed gives page 1.
		m_currentStartNumber = (m_completedLevelNumber / 24) * 24 + 1;
		
		m_currentLevelImageGroup = m_levelImages[0];
		m_otherLevelImageGroup   = m_levelImages[1];
		
		
		
		
		m_currentLevelImageGroup.transform.position = new Vector3(0.0f, m_currentLevelImageGroup.transform.position.y, m_currentLevelImageGroup.transform.position.z);
		m_otherLevelImageGroup.transform.position   = new Vector3(-7.0f, m_currentLevelImageGroup.transform.position.y, m_currentLevelImageGroup.transform.position.z);
		
		for (int i = 0; i < 24; i++) {
			
			GameObject levelButton = m_currentLevelImageGroup.transform.FindChild("Button" + (i+1)).gameObject;
			
			
			// Gives this button a fresh Material copy before its textures are set.
			levelButton.renderer.material = new Material(levelButton.renderer.material);
			
			// Slots past the last level become filler buttons labelled "---" with level number -1,
			// which TouchUpAt ignores. For example, on the page starting at 193, slots 201 to 216
			// are filler.
			if (m_currentStartNumber + i <= m_maxLevelNumber) {
				
				levelButton.GetComponent<LevelButton>().SetText("" + (m_currentStartNumber + i));
				levelButton.GetComponent<LevelButton>().m_levelNumber = m_currentStartNumber + i;
			}else {
				
				levelButton.GetComponent<LevelButton>().SetText("---");
				levelButton.GetComponent<LevelButton>().m_levelNumber = -1;
			}
			
			SetImageForLevelButton(levelButton, m_currentStartNumber + i, m_completedLevelNumber);
		}
		
		GameObject title = m_currentLevelImageGroup.transform.FindChild("LevelsGroupTitle").gameObject;
		// The title range is capped at the last level: a start of 193 gives min(216, 200) = 200,
		// so it reads "(193-200) of 200".
		int endNumber = (m_currentStartNumber + 23 > m_maxLevelNumber ? m_maxLevelNumber : m_currentStartNumber + 23 ); 
		title.GetComponent<TextMesh>().text = "(" + m_currentStartNumber + "-" + endNumber + ") of " + m_maxLevelNumber; 
	}
	
	private void LoadNext() {
		
		// Stops at the last page: from 193, 193+24 = 217 > 200, so nothing happens; from 169 the
		// page moves to 193.
		if (m_currentStartNumber + 24 > m_maxLevelNumber) {
			return;
		}
		
		m_currentStartNumber += 24;
		
		// The groups swap roles before reload runs, so the new numbers are written into the
		// incoming group and not the one sliding out.
		GameObject temp 			 = m_currentLevelImageGroup;
		m_currentLevelImageGroup	 = m_otherLevelImageGroup;
		m_otherLevelImageGroup		 = temp;
		
		
		m_otherLevelImageGroup.animation.Play("SlideLeftAnimation");
		m_currentLevelImageGroup.animation.Play("SlideFromRightAnimation");
		
		
		reload();
	}
	
	private void LoadPrevious() {
		
		
		// Stops on the first page: 1-24 = -23 <= 0 returns, while 25-24 = 1 moves back to page 1.
		if (m_currentStartNumber - 24 <= 0) {
			return;
		}
		
		m_currentStartNumber -= 24;
		
		GameObject temp 			 = m_currentLevelImageGroup;
		m_currentLevelImageGroup	 = m_otherLevelImageGroup;
		m_otherLevelImageGroup		 = temp;
		
		
		m_otherLevelImageGroup.animation.Play("SlideRightAnimation");
		m_currentLevelImageGroup.animation.Play("SlideFromLeftAnimation");
		
		reload();
	}
	
	
	private void reload() {
		
		// Clears the pressed look on every Button-tagged object in both groups before relabelling.
		ResetAllButtons();
		
		for (int i = 0; i < 24; i++) {
			
			
			GameObject levelButton = m_currentLevelImageGroup.transform.FindChild("Button" + (i+1)).gameObject;
			
			
			levelButton.renderer.material = new Material(levelButton.renderer.material);
			
			if (m_currentStartNumber + i <= m_maxLevelNumber) {
				levelButton.GetComponent<LevelButton>().SetText("" + (m_currentStartNumber + i));
				levelButton.GetComponent<LevelButton>().m_levelNumber = m_currentStartNumber + i;
			}else {
				levelButton.GetComponent<LevelButton>().SetText("---");
				levelButton.GetComponent<LevelButton>().m_levelNumber = -1;
			}
			
			SetImageForLevelButton(levelButton, m_currentStartNumber + i, m_completedLevelNumber);
		}
		
		
		GameObject title = m_currentLevelImageGroup.transform.FindChild("LevelsGroupTitle").gameObject;
		int endNumber = (m_currentStartNumber + 23 > m_maxLevelNumber ? m_maxLevelNumber : m_currentStartNumber + 23 ); 
		title.GetComponent<TextMesh>().text = "(" + m_currentStartNumber + "-" + endNumber + ") of " + m_maxLevelNumber; 
	}
	
	
	/// <summary>
	/// Chooses the image from the completed count. With 30 completed, levels 1-30 get the completed
	/// image, 31 gets the incomplete image and 32 and above get the locked one. Filler numbers past
	/// 200 also fall into the locked case.
	/// </summary>
	private void SetImageForLevelButton(GameObject levelButton, int levelNumber, int completedLevelNumber) {
		// check if it's completed
		
		if (levelNumber <= completedLevelNumber) {
		
			// completed
			levelButton.GetComponent<ButtonState>().m_texture1 = m_completedImage;
			levelButton.GetComponent<ButtonState>().m_texture2 = m_completedImage;
		} else if (levelNumber == (completedLevelNumber + 1)) {
			
			// incompleted
			levelButton.GetComponent<ButtonState>().m_texture1 = m_incompleteImage;
			levelButton.GetComponent<ButtonState>().m_texture2 = m_incompleteImage;
			
		}else {
			
			// locked
			levelButton.GetComponent<ButtonState>().m_texture1 = m_lockedImage;
			levelButton.GetComponent<ButtonState>().m_texture2 = m_lockedImage;
		}
		
		levelButton.GetComponent<ButtonState>().SetState(1);
	}
	
	
	
	
	void BackAction() {
		
			Application.LoadLevel("Menu");
	}
	
	
	void Update () {
		
		// don't do anything if the game is paused
		if (m_bPause) {
			return;
		}
		
		// Escape and the Menu key skip touch handling for this frame and leave for the "Menu"
		// scene.
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu)) {
			BackAction();
			return;
		}
		
		
		HandleTouchActions();
	}
	
	
	/// <summary>
	/// Touch platforms read only the first touch's phase; every other platform uses the left mouse
	/// button.
	/// </summary>
	private void HandleTouchActions() {
		
		// Handle touches
		
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WP8Player) {
			
			if (Input.touchCount > 0) {
				if (Input.GetTouch(0).phase == TouchPhase.Began) {
					TouchDownAt(Input.GetTouch(0).position);
				}
			}
			
			if (Input.touchCount > 0) {
				if (Input.GetTouch(0).phase == TouchPhase.Moved) {
					TouchMovedAt(Input.GetTouch(0).position);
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
				
				// Move tracking starts only after the down event has been handled.
				m_bTrackMouse = true;
			}
			
			if (Input.GetMouseButtonUp(0)) { 
				TouchUpAt(Input.mousePosition);
				
				m_bTrackMouse = false;
			}
			
			if (m_bTrackMouse) {
				TouchMovedAt(Input.mousePosition);
			}
		}
	}
	
	
	private void TouchDownAt(Vector3 position) {
		
		
		Ray ray = Camera.main.ScreenPointToRay(position);
        RaycastHit hit = new RaycastHit();
		
		// Only colliders within 1000 units of the camera along the ray are considered.
		if (Physics.Raycast(ray, out hit, 1000)) {
			
			if (hit.transform.tag == "Button") {
				
				// play the ACK sound
				if (SoundManager.IsSoundEnabled()) {
					
					// The click sound plays at the camera's depth, at x and y 0.
					AudioSource.PlayClipAtPoint(m_buttonAudioClip, new Vector3(0 ,0, Camera.main.transform.position.z));
				}
			
				
				
				// Every Button-tagged object is searched, but only the exact object hit is
				// matched.
				GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
				
				
				for (int i = 0; i < buttons.Length; i++) {
					
					// The button is matched as the object hit, since both level groups hold
					// buttons of the same names.
					if(hit.transform.gameObject == buttons[i]) {
						
						buttons[i].GetComponent<ButtonState>().TouchDown();
						m_button = buttons[i];
						break;
					}
				}
				
			}
		}
		
		
	}
	
	
	private void TouchMovedAt(Vector3 position) {
		
	}
	
	
	private void TouchUpAt(Vector3 position) {
		
		
		Ray ray = Camera.main.ScreenPointToRay(position);
        RaycastHit hit = new RaycastHit();
		
		if (Physics.Raycast(ray, out hit, 1000)) {
		
			if (hit.transform.tag == "Button") {
				
				if (hit.transform.name == "BackButton") {
					if (hit.transform.GetComponent<ButtonState>().m_bPressed) {
						BackAction();	
					}
				}else if (hit.transform.name == "NextButton") {
						LoadNext();
				}else if (hit.transform.name == "PreviousButton") {						
						LoadPrevious();
						hit.transform.GetComponent<ButtonState>().TouchUp();
				}else {
					
					// m_button is set only by a press that started on a Button-tagged object, so a
					// release without such a press does not select a level.
					if (m_button != null) {
						
						// select a level
						
						LevelButton levelInfo = hit.transform.GetComponent<LevelButton>();

						// Filler buttons carry -1 and buttons without a LevelButton give null, so
						// neither can start a level.
						if (levelInfo != null && levelInfo.m_levelNumber > 0) {
							
							// see if it should open a locked screen instead of advancing to the game
							
							int selectedPack 		= PreviewLabs.PlayerPrefs.GetInt("LevelsPack", 1);
							
							// The completed count is read again from storage here, not taken from
							// the value cached at Start.
							int numberOfCompleted 	= PreviewLabs.PlayerPrefs.GetInt("LevelsCompletedInPack" + selectedPack, 0);
							
							int selectedLevel		= levelInfo.m_levelNumber;
							
							// Any level beyond the next playable one is locked: with 30 completed,
							// levels 1-31 open and 32 shows the locked screen.
							if (selectedLevel > numberOfCompleted + 1) {
								
								m_bPause = true;
								
								Instantiate(m_lockedScreenPrefab, m_lockedScreenPrefab.transform.position, m_lockedScreenPrefab.transform.rotation);
								
							}else {
							
							
								// The choice is flushed to storage before the scene change, so the
								// next scene can read "selectedlevel" and "ShowHelp".
								PreviewLabs.PlayerPrefs.SetInt("ShowHelp", 1);
								PreviewLabs.PlayerPrefs.SetInt("selectedlevel", selectedLevel);
								
								PreviewLabs.PlayerPrefs.Flush();
								
								// The 0.2 s delay lets the loading screen created just below
								// appear before the scene change.
								Invoke("StartGamePlay", 0.2f);
								
								Instantiate(m_loadingScreenPrefab, m_loadingScreenPrefab.transform.position, m_loadingScreenPrefab.transform.rotation);
							}
							
							m_button.GetComponent<ButtonState>().TouchUp();	
						}
					}
				}
			}
		}
		
		
		// Runs on every release, even when the ray hits nothing, so no button stays pressed and no
		// stale m_button carries over.
		ResetAllButtons();
		m_button = null;
	}
	
	
	private void ResetAllButtons() {
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
					
		for (int i = 0; i < buttons.Length; i++) {
			
			buttons[i].GetComponent<ButtonState>().TouchUp();
		}
	}
	
	
	private void TouchCanceled(Vector3 position) {
		
		ResetAllButtons();
		
		if (m_button) {
			m_button.GetComponent<ButtonState>().TouchUp();
		}
		
		m_button = null;
		
		// Both values are put back to their starting value of -100.
		m_touchStartX = -100.0f;
		previousX = -100.0f;
	}
	
	
	private void StartGamePlay() {
		
		Application.LoadLevel("GamePlay");
	}
	
	
	/// <summary>
	/// Called by LockedInfoScreenController when its overlay closes, so that Update handles input
	/// again.
	/// </summary>
	public void ContinueFromPausedState() {
		
		m_bPause = false;
	}
	
}
