/*
 * Runs the pause overlay shown during gameplay. On start the sound button shows state 2 if sound
 * is on and 1 if it is off. Escape or the Continue button resumes the object tagged
 * "GameController", if there is one, and destroys this overlay. Menu loads the menu scene, and
 * Sound toggles the stored setting and asks the game controller to update its background sounds.
 * Like the other menus, actions fire on release of a button that reports itself pressed, and every
 * Button-tagged object is then released.
 */
using UnityEngine;

public class PauseScreenController : MonoBehaviour {
	
	public	AudioClip					m_buttonAudioClip;
	
	public GameObject 					m_soundButton;
	
	
	void Start () {
		
		
		
		
		
		if(SoundManager.IsSoundEnabled()) {
			
			m_soundButton.GetComponent<ButtonState>().SetState(2);
		}else {
			m_soundButton.GetComponent<ButtonState>().SetState(1);
		}
		
	}
	
	void Update () {

		if (Input.GetKeyDown(KeyCode.Escape)) {
			
			GameObject gameController = GameObject.FindGameObjectWithTag("GameController");
			
			// The game controller is optional here; if it is missing, the overlay still closes.
			if (gameController) {
				gameController.GetComponent<GameController>().ContinueFromPausedState();
			}
			
			Object.DestroyObject(this.gameObject);
			return;
		}
		
		
		
		HandleTouchActions();
	}
	
	
	private void HandleTouchActions() {
		
		
		// Handle touches
		
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WP8Player) {
			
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
					
				if (button.m_bPressed) {
					
					if (hit.transform.name == "ContinueButton") {
					
						GameObject gameController = GameObject.FindGameObjectWithTag("GameController");
			
						if (gameController) {
							gameController.GetComponent<GameController>().ContinueFromPausedState();
						}
			
						// Destruction waits 0.1 s, and the early return skips the reset loop at
						// the end of this method.
						Object.DestroyObject(this.gameObject, 0.1f);
						return;
					
					}
					
					
					if (hit.transform.name == "MenuButton") {
						
										
						Application.LoadLevel("Menu");
					
					}else if (hit.transform.name == "SoundButton") {
						
						// Toggles the stored sound setting and shows state 2 for on or 1 for off,
						// then the game controller applies the change to its background sounds.
						SoundManager.SetSoundEnabled(SoundManager.IsSoundEnabled() ? false : true);
						if (SoundManager.IsSoundEnabled())
							m_soundButton.GetComponent<ButtonState>().SetState(2);
						else
							m_soundButton.GetComponent<ButtonState>().SetState(1);
						
						GameObject gameController = GameObject.FindGameObjectWithTag("GameController");
			
						if (gameController) {
							gameController.GetComponent<GameController>().WorkOnBackgroundSounds();
						}
					}
				
					
				}
			}
		}
		
		
		// Runs after every release that does not hit Continue, clearing the pressed state of every
		// Button-tagged object that has a ButtonState.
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
}
