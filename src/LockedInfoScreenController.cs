/*
 * Runs the locked-level overlay that LevelsController creates while its own input is paused.
 * Escape, or any release of a touch or the mouse anywhere on screen, finds the object tagged
 * "LevelsController", calls its ContinueFromPausedState and destroys this overlay. Presses and
 * cancelled touches do nothing.
 */
using UnityEngine;

public class LockedInfoScreenController : MonoBehaviour {
	
	void Start () {
	}
	
	void Update () {

		if (Input.GetKeyDown(KeyCode.Escape)) {
			// The lookup by tag assumes the levels controller object is still present.
			GameObject.FindGameObjectWithTag("LevelsController").GetComponent<LevelsController>().ContinueFromPausedState();
			Object.DestroyObject(this.gameObject);
			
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
		
		
		
	}
	
	
	
	
	
	
	/// <summary>
	/// No raycast is made, so a release anywhere closes the overlay.
	/// </summary>
	private void TouchUpAt(Vector3 position) {
		
		
		GameObject levelsController = GameObject.FindGameObjectWithTag("LevelsController");
		
		levelsController.GetComponent<LevelsController>().ContinueFromPausedState();
		
		Object.DestroyObject(this.gameObject);
		
	}
	
	
	
	private void TouchCanceled(Vector3 position) {
		
	}
}
