/*
 * Runs a help overlay that closes on Escape or when its close button is released, resuming
 * whichever GameController or MenuController is found by tag and then destroying itself. Each
 * frame, touch or mouse input goes through HandleTouchActions to raycast handlers. A press on a
 * tagged button marks its ButtonState and plays a click, and a release acts only on a button whose
 * state reports m_bPressed. Every other release or cancel resets all tagged buttons.
 */
using UnityEngine;

public class HelpScreenController : MonoBehaviour {

    public AudioClip m_buttonAudioClip;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

        // Escape destroys the overlay at once, with no delay. The return means no touch handling
        // runs on that frame.
        if (Input.GetKeyDown(KeyCode.Escape))
		{
            // Both controllers are looked up, and only the ones present in the current scene are
            // resumed, so the overlay works over either scene.
            GameObject gameObj = GameObject.FindGameObjectWithTag("GameController");
            if (gameObj)
            {
                gameObj.GetComponent<GameController>().ContinueFromPausedState();
            }
            GameObject menuGameObj = GameObject.FindGameObjectWithTag("MenuController");
            if (menuGameObj)
            {
                menuGameObj.GetComponent<MenuController>().ContinueFromPausedState();
            }
            DestroyObject(this.gameObject);
            return;
		}
		
		HandleTouchActions ();
	}
	
	void HandleTouchActions()
	{
		// On these platforms only the first touch is read. On other platforms the mouse stands in
		// for it, and there is no cancel path.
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
		// Only hits within 1000 units on objects tagged "Button" count. Each such object is
		// expected to carry a ButtonState.
		if( Physics.Raycast(ray, out hit, 1000.0f) )
		{
			if( hit.transform.tag == "Button" )
			{
                ButtonState state = hit.transform.GetComponent<ButtonState>();
                state.TouchDown();

                if (SoundManager.IsSoundEnabled())
                {
                    // The clip plays at the camera's depth so it is heard at the listener.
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
                // A release closes the overlay only when it lands on CloseButton and that button's
                // state still reports m_bPressed.
                if (state.m_bPressed && hit.transform.name == "CloseButton")
                {
                    GameObject gameObj = GameObject.FindGameObjectWithTag("GameController");
                    if (gameObj)
                    {
                        gameObj.GetComponent<GameController>().ContinueFromPausedState();
                    }
                    GameObject menuGameObj = GameObject.FindGameObjectWithTag("MenuController");
                    if (menuGameObj)
                    {
                        menuGameObj.GetComponent<MenuController>().ContinueFromPausedState();
                    }
                    // The destroy is delayed by 0.1 s, and the return skips the reset loop below.
                    DestroyObject(this.gameObject, 0.1f);
                    return;
                }
			}
		}
		
		// Any release that does not close the overlay releases every tagged button, so none stays
		// pressed after the finger slides off.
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
	/// A cancelled touch only resets the buttons and never triggers an action.
	/// </summary>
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
}
