/*
 * Runs one bubble-shooter level: loads a layout, traces shots along reflected raycasts, snaps each
 * shot into a staggered grid, pops same-type groups or bomb neighbourhoods and drops bubbles cut
 * off from the top row. Update passes touch or mouse input to TouchDownAt and TouchUpAt. A release
 * above the shooter runs CreateRay, then the MoveballOnPath coroutine, which ends in BubbleHit or
 * StopTheCurrentBubble. A countdown starts MoveLevelDown to lower every row. Neighbours are found
 * by bounds tests at grid offsets and top-row tests compare y exactly, so placed bubbles must sit
 * on grid points. With m_bCreate set, bubbles are instead dragged onto a tile grid.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class GameController : MonoBehaviour, LevelInfo
{
	/// <summary>
	/// Seconds between automatic row drops. Update reloads m_time2MoveLevelDown from this each time
	/// it starts a drop. The countdown starts at zero, so the first drop can begin on the first
	/// frame the conditions in Update hold.
	/// </summary>
	public float m_durationToMoveLevelDown = 2.0f;
	public float m_distanceBetweenPoints = 0.5f;

	public AudioClip m_buttonAudioClip;
	public AudioClip m_ShootAudioClip;
	public AudioClip m_HitBallAudioClip;
	public AudioClip m_BlastAudioClip;
	public AudioClip m_LevelCompletetAudioClip;
	public AudioClip m_LevelFailedAudioClip;
	
	public GameObject m_ratingScreenPrefab;
	public GameObject m_ratingScreenWithoutAdsPrefab;
	public GameObject m_pauseScreenPrefab;
	
	public GameObject m_DancingCharcater;
	public GameObject m_CryingCharcater;
	public GameObject m_farewell;
	
	/// <summary>
	/// Row x ranges for the editor tile grid. m_xStart/m_xEnd are used for odd rows and
	/// m_xStart2/m_xEnd2 for even rows, which gives the staggered layout. LoadLevel matches bubble
	/// x values against m_xStart and m_xStart2 to find the top row's first column.
	/// </summary>
	public float m_xStart;
	public float m_xEnd;
	public float m_xStart2;
	public float m_xEnd2;
	/// <summary>
	/// Y of the top row. LoadLevel sets it to the highest bubble y, and MoveLevelDown lowers it by
	/// m_yDistance. CheckForEnd and GetBubblePosition compare positions to it with exact float
	/// equality.
	/// </summary>
	public float m_yStart;
	/// <summary>
	/// Same-row neighbours are m_xDistance apart. Neighbours in the rows above and below are
	/// m_xDistance / 2 across and m_yDistance up or down.
	/// </summary>
	public float m_xDistance;
	public float m_yDistance;
	/// <summary>
	/// After a row drop, any bubble at or below this y ends the level as failed.
	/// </summary>
	public float m_yBottomLimit;
	
	/// <summary>
	/// Spawn point for every shooter bubble made by CreateNewBubble.
	/// </summary>
	public Vector3 m_newBubblePosition;
	/// <summary>
	/// Indexed directly by bubble type for every type except the bomb type.
	/// </summary>
	public GameObject[] m_bubblePrefabs;
	public GameObject m_bombPrefab;
	public GameObject m_jokerPrefab;
	public GameObject m_bubblePrefab;
	public GameObject m_bubbleContainer;
	public GameObject m_sparklePrefab;
	public GameObject m_levelFailedScreenPrefab;
	public GameObject m_levelCompletedScreenPrefab;
	public GameObject m_topBar;
	public GameObject m_topBarTrigger;

	public GameObject m_tilePrefab;
	public GameObject m_tileContainer;

	public TextMesh m_levelTM;
	public GameObject m_Cannon;
	
	/// <summary>
	/// Bubble type that GetBubblePrefabForType maps to m_bombPrefab instead of an index into
	/// m_bubblePrefabs.
	/// </summary>
	private const int m_bombType = 101;
	private const int m_jokerType = 102;
	
	/// <summary>
	/// Chooses between editor mode (tile grid, drag and drop) and play mode in Start, Update and
	/// the touch handlers.
	/// </summary>
	public bool m_bCreate;
	/// <summary>
	/// While set, Update returns at once, so input and the row-drop countdown both stop.
	/// ContinueFromPausedState is the only shown place that clears it.
	/// </summary>
	private bool m_bPause;
	/// <summary>
	/// Shared result of the recursive CheckForEnd search. EliminateDanglingBubbles resets it before
	/// each search.
	/// </summary>
	private bool m_bFoundEnd;
	
	private int m_nRows;
	private int m_bubbleCount;
	/// <summary>
	/// Every placed bubble. Neighbour lookups, dangling checks, the empty-board test and
	/// GetAsString all read only this list. A bubble is a grid member exactly while it is in here.
	/// </summary>
	private ArrayList m_bubbles = new ArrayList();
	/// <summary>
	/// Scratch list filled by FindAndEliminate and GetAllSurroundingBubbles. Each entry added to it
	/// is removed from m_bubbles at the same time, so callers must either destroy those bubbles or
	/// put them back.
	/// </summary>
	private ArrayList m_bubblesForElimination = new ArrayList();
	private ArrayList m_bubblesToCheck = new ArrayList();
	private ArrayList m_bubblesTracedForDangling = new ArrayList();
	/// <summary>
	/// Distinct types among placed bubbles. CreateNewBubble draws shooter types only from this
	/// list.
	/// </summary>
	private ArrayList m_allowedBubbleTypes = new ArrayList();
	private ArrayList m_tiles = new ArrayList();
	/// <summary>
	/// The bubble waiting at, or flying from, the shooter. It joins m_bubbles only when it lands.
	/// </summary>
	private GameObject m_newBubble;
	private bool m_bGameOver;
	
	/// <summary>
	/// X of the top row's first column. StopTheCurrentBubble steps right from here in m_xDistance
	/// increments to find top-row slots.
	/// </summary>
	private float m_currentStartX;
	
	private bool m_bMoveLevelDown;
	private float m_time2MoveLevelDown;
	
	/// <summary>
	/// Editor drag state. Set in TouchDownAt and used by TouchMovedAt and TouchUpAt.
	/// </summary>
	private bool m_bTrackingBubbleMovement;
	private GameObject m_currentBubble;
	
	/// <summary>
	/// Markers for the aim. Each contact sphere is left at the last hit point of its ray, and
	/// MoveballOnPath reads the chosen one as the contact point.
	/// </summary>
	public GameObject m_hitPointSphere;
	public GameObject m_rayCastSpherePrefab;
	public GameObject m_rayCastPointsContainer;
	public GameObject m_contactPointSphereLeft;
	public GameObject m_contactPointSphereRight;
	public GameObject m_contactPointSphereMiddle;
	
	private ArrayList m_raycastSpheresMiddle = new ArrayList();
	private ArrayList m_raycastSpheresLeft = new ArrayList();
	private ArrayList m_raycastSpheresRight = new ArrayList();
	
	/// <summary>
	/// Waypoints for the left, middle and right shot paths, filled by CreateSingleRay.
	/// MoveballOnPath walks one of them while the ball is in flight.
	/// </summary>
	private ArrayList m_raycastSpheresMiddleMove = new ArrayList();
	private ArrayList m_raycastSpheresLeftMove = new ArrayList();
	private ArrayList m_raycastSpheresRightMove = new ArrayList();
	
	private ArrayList m_raycastSpheresNotInGame = new ArrayList();
	
	private Vector3 m_lastCreatedSphere = Vector3.zero;
	private bool m_bTrackMouse;
	private int m_currentLevel;
	
	/// <summary>
	/// True from release until the shot lands. While set, new shots, row drops and clearing of the
	/// waypoint lists are all blocked.
	/// </summary>
	private bool m_bMoveingBall;
	/// <summary>
	/// Static, so editor-assigned names keep counting up across instances within a run.
	/// </summary>
	private static int m_staticCount = 0;
	private int m_middleHitObjType;
	private int m_leftHitObjType;
	private int m_rightHitObjType;
	private bool m_gotPositionLeft;
	private bool m_gotPositionRight;
	private bool m_gotPositionMiddle;
	
	private bool m_bTouchDown = false;
	
	// Use this for initialization	
	void Start ()
	{
		// Editor mode builds 60 tile rows starting at y = 30 and going downward by m_yDistance.
		// Each row fills its x range in m_xDistance steps. For example, start 0, end 3 and spacing
		// 1 give tiles at 0, 1 and 2, because the end value itself is excluded.
		if (m_bCreate)
		{
			m_currentLevel = 0;
			float currentY = 30.0f;
			for (int i = 0; i < 60; ++i)
			{
				float xStart;
				float xEnd;
				if (i %2 > 0)
				{
					xStart = m_xStart;
					xEnd = m_xEnd;
				}
				else
				{
					xStart = m_xStart2;
					xEnd = m_xEnd2;
				}
				
				float currentX = xStart;
				while (currentX < xEnd)
				{
					
					GameObject tile = (GameObject)Instantiate(m_tilePrefab,
												new Vector3(currentX, currentY, m_tilePrefab.transform.position.z),
												m_tilePrefab.transform.rotation);
						
					tile.transform.parent = m_tileContainer.transform;
					m_tiles.Add(tile);
						
					currentX += m_xDistance;
				}
				
				currentY -= m_yDistance;
			}

		}
		else
		{
			// Play mode: background music follows the stored sound setting, then the selected
			// level from the chosen pack is loaded.
			if (SoundManager.IsSoundEnabled())
			{
				audio.Play();
			}
			else
			{
				audio.Stop();
			}
			
			m_currentStartX = m_xStart;
			// Both preference values default to 1 when nothing has been saved yet.
			int levelsPack = PreviewLabs.PlayerPrefs.GetInt("LevelsPack", 1);
			m_currentLevel = PreviewLabs.PlayerPrefs.GetInt("selectedlevel", 1);
			LoadLevel(m_currentLevel, levelsPack);
			// Must come after LoadLevel, because CreateNewBubble picks its type from the allowed
			// types that LoadLevel computes.
			CreateNewBubble();
		}
		
		m_levelTM.text = "Level: " + m_currentLevel;
	}
	
	/// <summary>
	/// Runs once per frame. The pause gate comes first, then the back key, then input, then the
	/// row-drop countdown.
	/// </summary>
	void Update ()
	{
		if (m_bPause)
		{
			return;
		}
		
		// Escape, or the Android menu key, pauses and shows the rating screen. The early return
		// keeps this frame's input from also being processed.
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu))
		{
			m_bPause = true;
			Instantiate(m_ratingScreenPrefab, 
						m_ratingScreenPrefab.transform.position, 
						m_ratingScreenPrefab.transform.rotation);
			return;
		}
		
		
		HandleTouchActions();
		
		if (!m_bCreate)
		{
			// The drop starts only when the shooter bubble is resting (kinematic) and no shot is
			// in flight. Otherwise the countdown stays negative, so the drop starts on the first
			// frame after the shot settles.
			m_time2MoveLevelDown -= Time.deltaTime;
			if (m_time2MoveLevelDown < 0.0f)
			{
				if (m_newBubble != null && m_newBubble.rigidbody.isKinematic)
				{
					if (!m_bMoveingBall)
					{
						// The countdown is reset before the coroutine starts, so the next frame
						// does not start a second drop. The coroutine is started by name, so
						// renaming MoveLevelDown breaks this call.
						m_time2MoveLevelDown = m_durationToMoveLevelDown;
						m_bMoveLevelDown = true;
						StartCoroutine("MoveLevelDown");
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Animates every bubble and the top bar down one row over four 0.05 s steps, then snaps them
	/// exactly. TouchUpAt refuses shots while m_bMoveLevelDown is set, so m_bubbles does not change
	/// during the animation.
	/// </summary>
	private IEnumerator MoveLevelDown()
	{
		// Each bubble's target y is fixed once, before any movement, so every bubble ends exactly
		// one row lower.
		for (int i = 0; i < m_bubbles.Count; ++i)
		{
			GameObject bubble = (GameObject)m_bubbles[i];
			bubble.GetComponent<Bubble>().m_yNextTarget = bubble.transform.position.y - m_yDistance;
		}
		
		float newYStart = m_yStart - m_yDistance;
		// maxSteps is 4, so the lerp fractions are 0, 0.25, 0.5 and 0.75. Each step moves from the
		// current y toward the target, so a gap of 1.0 shrinks to 1.0, 0.75, 0.375 and 0.094. The
		// snap after the loop covers the remainder.
		float maxSteps = 40.0f / 10;
		float nSteps = 0.0f;
		while (nSteps < maxSteps)
		{
			yield return new WaitForSeconds(0.05f);
			for (int i = 0; i < m_bubbles.Count; ++i)
			{
				GameObject bubble = (GameObject)m_bubbles[i];
				bubble.transform.position = new Vector3(bubble.transform.position.x,
														Mathf.Lerp(bubble.transform.position.y, bubble.GetComponent<Bubble>().m_yNextTarget, nSteps / maxSteps),
														bubble.transform.position.z);
			}
			
			
			m_topBar.transform.position = new Vector3(m_topBar.transform.position.x,
														Mathf.Lerp(m_topBar.transform.position.y, newYStart, nSteps / maxSteps),
														m_topBar.transform.position.z);
			
			++nSteps;
		}
		
		// m_yStart moves only after the animation. The bar is then placed one row above the new
		// top row, and the trigger follows it.
		m_yStart -= m_yDistance;
		m_topBar.transform.position = new Vector3(m_topBar.transform.position.x,
												  m_yStart + m_yDistance,
												  m_topBar.transform.position.z);	
		
		m_topBarTrigger.transform.position = m_topBar.transform.position;
		
		// Setting the exact target y keeps the float equality tests against m_yStart valid.
		for (int i = 0; i < m_bubbles.Count; ++i)
		{
			GameObject bubble = (GameObject)m_bubbles[i];
			bubble.transform.position = new Vector3(bubble.transform.position.x,
													bubble.GetComponent<Bubble>().m_yNextTarget,
													bubble.transform.position.z);
			
			// Only the first bubble found at or below the limit schedules the failure screen. The
			// break stops the snapping loop at that bubble.
			if (bubble.transform.position.y <= m_yBottomLimit)
			{
				m_DancingCharcater.SetActive(false);
				
				Invoke("ShowLevelFailed", 1.0f);
				break;
			}
		}
		
		// Contact spheres are lowered by one row so they stay aligned with the bubbles they
		// marked.
		m_contactPointSphereLeft.transform.position = new Vector3 (m_contactPointSphereLeft.transform.position.x,
																  m_contactPointSphereLeft.transform.position.y - m_yDistance,
																  m_contactPointSphereLeft.transform.position.z);
		m_contactPointSphereRight.transform.position = new Vector3 (m_contactPointSphereRight.transform.position.x,
																  m_contactPointSphereRight.transform.position.y - m_yDistance,
																  m_contactPointSphereRight.transform.position.z);
		m_contactPointSphereMiddle.transform.position = new Vector3 (m_contactPointSphereMiddle.transform.position.x,
																  m_contactPointSphereMiddle.transform.position.y - m_yDistance,
																  m_contactPointSphereMiddle.transform.position.z);
		
		m_bMoveLevelDown = false;
	}
	
	
	/// <summary>
	/// Only the first touch is read on mobile platforms. On any other platform the left mouse
	/// button stands in, and TouchMovedAt runs every frame while it is held.
	/// </summary>
	private void HandleTouchActions()
	{
		if (Application.platform == RuntimePlatform.Android
			|| Application.platform == RuntimePlatform.IPhonePlayer
			|| Application.platform == RuntimePlatform.WP8Player)
		{
			if (Input.touchCount > 0)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Began)
				{
					TouchDownAt(Input.GetTouch(0).position);
				}
				if (Input.GetTouch(0).phase == TouchPhase.Moved)
				{
					TouchMovedAt(Input.GetTouch(0).position);
				}
				if (Input.GetTouch(0).phase == TouchPhase.Ended)
				{
					TouchUpAt(Input.GetTouch(0).position);
				}
				if (Input.GetTouch(0).phase == TouchPhase.Canceled)
				{
					TouchCanceled(Input.GetTouch(0).position);
				}
					
			}
			
		}
		else
		{
			// Down is handled before the tracking check, so TouchMovedAt also runs on the press
			// frame. On the release frame tracking is already off, so it does not run.
			if (Input.GetMouseButtonDown(0))
			{
				TouchDownAt(Input.mousePosition);
				m_bTrackMouse = true;
			}
			if (Input.GetMouseButtonUp(0))
			{
				TouchUpAt(Input.mousePosition);
				m_bTrackMouse = false;
			}
			if (m_bTrackMouse)
			{
				TouchMovedAt(Input.mousePosition);
			}
			
		}
	}
	
	/// <summary>
	/// Casts a ray up to 1000 units from the screen point and reacts to what it hits: a button, an
	/// editor bubble, or a spot well above the shooter. Shots themselves are fired in TouchUpAt;
	/// this only plays sounds and sets state.
	/// </summary>
	private void TouchDownAt(Vector3 position)
	{
		bool bJustPressedButton = false;
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 1000.0f))
		{
			if (hit.transform.tag == "Button")
			{
				bJustPressedButton = true;
				ButtonState state = hit.transform.GetComponent<ButtonState>();
				state.TouchDown();
				
				if (SoundManager.IsSoundEnabled())
				{
					AudioSource.PlayClipAtPoint(m_buttonAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
				}
			}
			else if (hit.transform.tag == "Bubble")
			{
				if (SoundManager.IsSoundEnabled())
				{
					AudioSource.PlayClipAtPoint(m_ShootAudioClip,
												new Vector3(0, 0, Camera.main.transform.position.z));
				}
				
				if (m_bCreate)
				{
					m_bTrackingBubbleMovement = true;
					m_currentBubble = hit.transform.gameObject;
					if (!m_currentBubble.GetComponent<Bubble>().m_bNewNameNotAssigned)
					{
						m_currentBubble.GetComponent<Bubble>().m_bNewNameNotAssigned = true;
						// Bubbles are matched by name when dropped in TouchUpAt, so each dragged
						// bubble gets a distinct name the first time it is picked up.
						m_currentBubble.name = "Bubble_" + m_staticCount;
						++m_staticCount;
					}
				}
			}
			else if (m_newBubble != null && !m_bMoveingBall)
			{
				// This test uses the hit object's position, not the hit point. The object has to
				// lie more than 1 unit above the shooter.
				if(hit.transform.position.y - m_newBubble.transform.position.y > 1.0f)
				{
					m_bTouchDown = true;
					
					if (SoundManager.IsSoundEnabled())
					{
						AudioSource.PlayClipAtPoint(m_ShootAudioClip,
													new Vector3(0, 0, Camera.main.transform.position.z));
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Traces one shot path from `from` along `dir`, reflecting off anything that is not a bubble
	/// or the top trigger. It appends one waypoint per hit to rayCastSpheresMove. The return value
	/// is 0 when the last cast hit nothing within 100 units, 1 when a bubble ended the path and 2
	/// when the top trigger did.
	/// </summary>
	private int CreateSingleRay(Vector3 from, Vector3 dir, Vector3 drawPoint, GameObject contactPointSphere, ArrayList rayCastSpheres, ArrayList rayCastSpheresMove, ref bool gotPosition)
	{
		int bubbleBlockedThePath = 0;
		m_lastCreatedSphere = from;
		
		RaycastHit hit;
		
		bool bIsFirst = true;
		while (Physics.Raycast(m_lastCreatedSphere, dir, out hit, 100.0f))
		{
			contactPointSphere.transform.position = hit.point;
			
			// After the first hit the reference point becomes drawPoint, the shooter centre.
			// Offset side rays then reflect using the direction from the shooter rather than from
			// their own offset origin.
			if (bIsFirst)
			{
				m_lastCreatedSphere = drawPoint;
				bIsFirst = false;
			}
			
			Vector3 pathPoint = hit.point;
			
			if (hit.transform.tag == "Bubble")
			{
				GameObject gameObject = hit.transform.gameObject;
				if (gameObject != null)
				{
					// On a bubble hit, the waypoint becomes the free grid slot next to that
					// bubble, so the flight ends on a grid point. The value -100 is
					// GetBubblePosition's "no slot" result, and in that case the raw hit point is
					// kept.
					Vector3 bubblePositionWhereWePoint = GetBubblePosition(gameObject, hit.point);
					if (bubblePositionWhereWePoint.x != -100.0f)
					{
						// Only ever set to true here. CreateRay resets the flags before tracing.
						gotPosition = true;
						pathPoint = bubblePositionWhereWePoint;
					}
				}
			}
			
			rayCastSpheresMove.Add(pathPoint);
			
			if (hit.transform.tag == "Bubble")
			{
				bubbleBlockedThePath = 1;
			}
			
			if (hit.transform.tag == "TopEndTrigger")
			{
				bubbleBlockedThePath = 2;
			}
			
			if (hit.transform.tag == "Bubble" || hit.transform.tag == "TopEndTrigger")
			{
				break;
			}
			
			// The incoming direction is mirrored about the surface normal, and the next cast
			// starts from this waypoint.
			dir = Vector3.Reflect(hit.point - m_lastCreatedSphere, hit.normal);
			m_lastCreatedSphere = pathPoint;

		}
		
		return bubbleBlockedThePath;
	}
	
	/// <summary>
	/// Empties the three waypoint lists, except during flight, when MoveballOnPath is still walking
	/// one of them.
	/// </summary>
	private void RemoveAllRaycastSpheres()
	{
		if (m_bMoveingBall)
		{
			return;
		}
		m_raycastSpheresMiddleMove.Clear();
		m_raycastSpheresLeftMove.Clear();
		m_raycastSpheresRightMove.Clear();
	}
	
	/// <summary>
	/// Builds three parallel paths toward dest: one from the shooter centre and two offset sideways
	/// by half a column. Together they approximate the bubble's width. Targets within 0.5 above the
	/// shooter are ignored.
	/// </summary>
	private void CreateRay(Vector3 dest)
	{
		if (dest.y <= m_newBubble.transform.position.y  + 0.5f)
		{
			return;
		}
		
		RemoveAllRaycastSpheres();
		
		m_hitPointSphere.transform.position = dest;
		
		Vector3 point1 = m_newBubble.transform.position;
		Vector3 point2 = dest;
		Vector3 point1ToPoint2 = point1 - point2;
		// Crossing the shot direction with forward gives a sideways vector in the xy plane. Aiming
		// straight up gives (0,-d,0) × (0,0,1) = (-d,0,0), which normalises to (-1,0,0), so
		// leftPoint really is half a column to the left.
		Vector3 cross = Vector3.Cross(point1ToPoint2, Vector3.forward);
		cross.Normalize();
		Vector3 leftPoint = (m_xDistance / 2) * cross + point1;
		Vector3 rightPoint = ((-m_xDistance / 2) * cross) + point1;
		
		// CreateSingleRay only ever sets these to true, so they must be cleared before each trace.
		m_gotPositionLeft = false;
		m_gotPositionRight = false;
		m_gotPositionMiddle = false;
		
		m_middleHitObjType = CreateSingleRay(point1, 
						 (point2 - point1).normalized, 
						 point1, 
						 m_contactPointSphereMiddle, 
						 m_raycastSpheresMiddle,
						 m_raycastSpheresMiddleMove,
						 ref m_gotPositionMiddle);
		
		m_leftHitObjType = CreateSingleRay(leftPoint, 
						 (point2 - point1).normalized, 
						 point1, 
						 m_contactPointSphereLeft, 
						 m_raycastSpheresLeft,
						 m_raycastSpheresLeftMove,
						 ref m_gotPositionLeft);
		
		m_rightHitObjType = CreateSingleRay(rightPoint, 
						 (point2 - point1).normalized, 
						 point1, 
						 m_contactPointSphereRight, 
						 m_raycastSpheresRight,
						 m_raycastSpheresRightMove,
						 ref m_gotPositionRight);
	}
	
	/// <summary>
	/// In editor mode the dragged bubble follows the pointer in world space and keeps its own z.
	/// </summary>
	private void TouchMovedAt(Vector3 position)
	{
		if (m_bCreate)
		{
			if	(m_bTrackingBubbleMovement)
			{
				if (m_currentBubble != null)
				{
					position = Camera.main.ScreenToWorldPoint(position);
					m_currentBubble.transform.position = new Vector3(position.x,
																	 position.y,
																	 m_currentBubble.transform.position.z);
				}
			}
		}
		else
		{
			{
				if (m_newBubble != null && !m_bMoveingBall)
				{
					Ray ray = Camera.main.ScreenPointToRay(position);
					RaycastHit hit;
					if (Physics.Raycast(ray, out hit, 1000.0f))
					{
						if(hit.transform.position.y - m_newBubble.transform.position.y > 1.0f)
						{
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Release finishes a button press, fires a shot in play mode, or drops a dragged bubble in
	/// editor mode. It then resets all touch state.
	/// </summary>
	private void TouchUpAt(Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 1000.0f))
		{
			if (hit.transform.tag == "Button")
			{
				ButtonState state = hit.transform.GetComponent<ButtonState>();
				// Pausing requires that the press also started on this button, which ButtonState
				// tracks.
				if (state.m_bPressed && hit.transform.name == "PauseButton")
				{
					m_bPause = true;
					Instantiate(m_pauseScreenPrefab, 
						m_pauseScreenPrefab.transform.position, 
						m_pauseScreenPrefab.transform.rotation);
				}
			}
			else if (!m_bCreate && !m_bMoveLevelDown)
			{
				if (!m_bMoveingBall && m_newBubble != null)
				{
					// Unlike TouchDownAt, this uses the actual hit point. The target must be more
					// than 1 unit above the shooter, and its z is flattened to 0.
					if(hit.point.y - m_newBubble.transform.position.y > 1.0f)
					{
						Vector3 mousePos = hit.point;
						mousePos.z = 0.0f;
						CreateRay(mousePos);
						EnableSinglePath();
						// The flag must be set here. RemoveAllRaycastSpheres runs later in this
						// method and would otherwise empty the paths just built. MoveballOnPath is
						// started by name.
						m_bMoveingBall = true;
						StartCoroutine("MoveballOnPath");
						
					}
				}
			}
		}
		
		if (m_bCreate)
		{
			if	(m_bTrackingBubbleMovement)
			{
				if (m_currentBubble != null)
				{
					// The dragged bubble is taken out of m_bubbles first. It is put back only if
					// it snaps onto a tile whose centre lies inside its bounds. Otherwise it stays
					// where it was dropped and GetAsString leaves it out.
					for (int i = 0; i < m_bubbles.Count; ++i)
					{
						GameObject bubble = (GameObject)m_bubbles[i];
						if (bubble.name == m_currentBubble.name)
						{
							m_bubbles.RemoveAt(i);
							break;
						}
					}
					
					for (int i = 0; i < m_tiles.Count; ++i)
					{
						GameObject tile = (GameObject)m_tiles[i];
						
						if (m_currentBubble.renderer.bounds.Contains(tile.transform.position))
						{
							m_currentBubble.transform.position = new Vector3(tile.transform.position.x,
																			 tile.transform.position.y,
																			 m_currentBubble.transform.position.z);
																
							m_bubbles.Add(m_currentBubble);
							break;
						}
					}
				}
			}
		}
		
		m_bTrackingBubbleMovement = false;
		m_currentBubble = null;
		m_bTouchDown = false;
		RemoveAllRaycastSpheres();
	
		// Every button is released, not just the one under the pointer, so a press that ended
		// elsewhere does not stay down.
		GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("Button");
		for (int i = 0; i < gameObjects.Length; ++i)
		{
			ButtonState state = gameObjects[i].GetComponent<ButtonState>();
			if (state != null)
			{
				state.TouchUp();
			}
		}
	}
	
	void EnableSinglePath()
	{
	}
	
	/// <summary>
	/// Same cleanup as the end of TouchUpAt, without firing or dropping anything.
	/// </summary>
	private void TouchCanceled(Vector3 position)
	{
		m_bTrackingBubbleMovement = false;
		m_currentBubble = null;
		m_bTouchDown = false;
		RemoveAllRaycastSpheres();
	
		GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("Button");
		for (int i = 0; i < gameObjects.Length; ++i)
		{
			ButtonState state = gameObjects[i].GetComponent<ButtonState>();
			if (state != null)
			{
				state.TouchUp();
			}
		}
	}
	
	/// <summary>
	/// Returns 1 for the left path, 2 for the right and 3 for the middle. It starts from the middle
	/// and compares the recorded path lengths and whether each ray found a grid slot.
	/// </summary>
	private int GetSmallestPath()
	{
		int lowest = 3;
		
		if (m_raycastSpheresRight.Count < m_raycastSpheresLeft.Count && 
			m_gotPositionLeft == true)
		{
			lowest = 2;
		}
		else if (lowest == 1 && 
			m_raycastSpheresMiddle.Count < m_raycastSpheresLeft.Count && 
			m_gotPositionLeft == true)
		{
			lowest = 3;
		}
		else if (lowest == 2 && 
			m_raycastSpheresMiddle.Count < m_raycastSpheresRight.Count && 
			m_gotPositionRight == true)
		{
			lowest = 3;
		}
		else if (m_raycastSpheresRight.Count < m_raycastSpheresMiddle.Count && 
			m_raycastSpheresLeft.Count < m_raycastSpheresMiddle.Count && 
			m_gotPositionMiddle == true)
		{
			lowest = 3;
		}
		else if (m_raycastSpheresRight.Count == m_raycastSpheresLeft.Count && 
			m_raycastSpheresMiddle.Count == m_raycastSpheresLeft.Count && 
			m_gotPositionMiddle == true)
		{
			lowest = 3;
		}
		
		// If the middle ray found no slot, the right path is used when it found one; otherwise the
		// left path is used.
		if (lowest == 3 && m_gotPositionMiddle == false)
		{
			if(m_gotPositionRight == true)
			{
				lowest = 2;
			}
			else
			{
				lowest = 1;
			}
		}
		
		return lowest;
	}
	
	/// <summary>
	/// Flies the shooter bubble along the chosen path, spending 0.1 s on each waypoint regardless
	/// of distance, so longer legs move faster. If the bubble rises above the top row it is handed
	/// to StopTheCurrentBubble. Otherwise it lands at the last waypoint and goes to BubbleHit.
	/// </summary>
	private IEnumerator MoveballOnPath()
	{
		int lowest = GetSmallestPath();
		
		Vector3 contactPoint = Vector3.zero;
		switch (lowest)
		{
		case 1:
			contactPoint = m_contactPointSphereLeft.transform.position;
			break;
		case 2:
			contactPoint = m_contactPointSphereRight.transform.position;
			break;
		case 3:
			contactPoint = m_contactPointSphereMiddle.transform.position;
			break;
		}
		
		// The bubble that was hit is found before any movement, from the chosen contact sphere's
		// position, and later passed to BubbleHit.
		GameObject collidedGameObject = null;
		for (int i = 0; i < m_bubbles.Count; ++i)
		{
			GameObject bubble = (GameObject)m_bubbles[i];
			if (bubble.renderer.bounds.Contains(contactPoint))
			{
				collidedGameObject = bubble;
				break;
			}
		}
		
		yield return null;
		
		bool bStopped = false;
		if (lowest == 1)
		{
			for (int i = 0; i < m_raycastSpheresLeftMove.Count && !bStopped; ++i)
			{
				Vector3 pathGo = (Vector3)m_raycastSpheresLeftMove[i];
				float startTime = Time.time;
				Vector3 startPos = m_newBubble.transform.position;
				while (true)
				{
					// Elapsed time over 0.1 s gives the lerp fraction, for example 0.05 s gives
					// 0.5. Clamping it to 1 makes the last frame land exactly on pathGo and ends
					// the inner loop.
					float step = (Time.time - startTime) / (0.1f);
					if (step > 1.0f)
					{
						step = 1.0f;
					}
					m_newBubble.transform.position = Vector3.Lerp (startPos, 
																	pathGo, 
																	step);
					
					// Crossing above m_yStart means the bubble reached the top.
					// StopTheCurrentBubble snaps it into the top row, adds it to the grid and
					// creates the next bubble, so the landing code below is skipped.
					if (m_newBubble.transform.position.y > m_yStart)
					{
						StopTheCurrentBubble();
						bStopped = true;
						break;
					}
					
					if (step == 1.0f)
					{
						break;
					}
					
					yield return null;
				}
				if (bStopped)
				{
					break;
				}
				m_newBubble.transform.position = pathGo;
			}
		}
		
		// Same flight loop, walking the right path.
		if (lowest == 2)
		{
			for (int i = 0; i < m_raycastSpheresRightMove.Count && !bStopped; ++i)
			{
				Vector3 pathGo = (Vector3)m_raycastSpheresRightMove[i];
				float startTime = Time.time;
				Vector3 startPos = m_newBubble.transform.position;
				while (true)
				{
					float step = (Time.time - startTime) / (0.1f);
					if (step > 1.0f)
					{
						step = 1.0f;
					}
					
					m_newBubble.transform.position = Vector3.Lerp (startPos, 
																	pathGo, 
																	step);
					
					if (m_newBubble.transform.position.y > m_yStart)
					{
						StopTheCurrentBubble();
						bStopped = true;
						break;
					}
					
					if (step == 1.0f)
					{
						break;
					}
					
					yield return null;
				}
				if (bStopped)
				{
					break;
				}
				m_newBubble.transform.position = pathGo;
			}
		}
		
		// Same flight loop, walking the middle path.
		if (lowest == 3)
		{
			for (int i = 0; i < m_raycastSpheresMiddleMove.Count && !bStopped; ++i)
			{
				Vector3 pathGo = (Vector3)m_raycastSpheresMiddleMove[i];
				float startTime = Time.time;
				Vector3 startPos = m_newBubble.transform.position;
				while (true)
				{
					float step = (Time.time - startTime) / (0.1f);
					if (step > 1.0f)
					{
						step = 1.0f;
					}
					
					m_newBubble.transform.position = Vector3.Lerp (startPos, 
																	pathGo, 
																	step);
					
					if (m_newBubble.transform.position.y > m_yStart)
					{
						StopTheCurrentBubble();
						bStopped = true;
						break;
					}
					
					if (step == 1.0f)
					{
						break;
					}
					
					yield return null;
				}
				if (bStopped)
				{
					break;
				}
				m_newBubble.transform.position = pathGo;
			}
		}
		
		if (!bStopped)
		{
			// The flag is cleared first, so RemoveAllRaycastSpheres really empties the lists. The
			// bubble joins m_bubbles before BubbleHit, so the match search can find it as a
			// neighbour.
			m_bMoveingBall = false;
			RemoveAllRaycastSpheres();
			m_bubbles.Add(m_newBubble);
			
			BubbleHit(m_newBubble, collidedGameObject, contactPoint);
		}
	}
	
	/// <summary>
	/// Any non-bomb type is used directly as an array index. A type outside m_bubblePrefabs throws
	/// IndexOutOfRangeException.
	/// </summary>
	private GameObject GetBubblePrefabForType(int type)
	{
		GameObject bubblePrefab = null;
		switch (type)
		{
		case m_bombType:
			bubblePrefab = m_bombPrefab;
			break;
		default:
			bubblePrefab = m_bubblePrefabs[type];
			break;
		}
			
		return bubblePrefab;
	}
	
	/// <summary>
	/// Spawns the next shooter bubble at m_newBubblePosition, with a random type taken from those
	/// still on the board.
	/// </summary>
	private void CreateNewBubble()
	{
		// Assumes m_allowedBubbleTypes is non-empty; BubbleHit only calls this while m_bubbles
		// still holds bubbles.
		int type = (int)m_allowedBubbleTypes[TGUnityUtilities.RandomNumber(0, m_allowedBubbleTypes.Count - 1)];
		GameObject bubblePrefab = GetBubblePrefabForType(type);
		
		m_newBubble = (GameObject)Instantiate (bubblePrefab, 
									 m_newBubblePosition, 
									 bubblePrefab.transform.rotation);
		Bubble bubble = m_newBubble.GetComponent<Bubble>();
		// This counter is shared with LoadLevel, so loaded and shot bubbles get different numbered
		// names.
		++m_bubbleCount;
		m_newBubble.name = "Bubble_" + m_bubbleCount;
			
		bubble.m_count = m_bubbleCount;
		m_newBubble.transform.parent = m_bubbleContainer.transform;
		bubble.m_currentBubble = true;
	}
	
	/// <summary>
	/// Linear scan that returns the first placed bubble whose renderer bounds contain the point, or
	/// null. Bubbles not in m_bubbles, such as the shooter in flight or removed ones, are never
	/// found. Neighbour lookups depend on a neighbour's bounds covering its grid centre.
	/// </summary>
	private GameObject GetBubbleAtPosition(Vector3 newPosition)
	{
		GameObject collidedGameObject = null;
		for (int i = 0; i < m_bubbles.Count; ++i)
		{
			GameObject bubble = (GameObject)m_bubbles[i];
			
			if (bubble.renderer.bounds.Contains(newPosition))
			{
				collidedGameObject = bubble;
				break;
			}
		}
		
		return collidedGameObject;
	}
	
	private bool TryToPlaceAt(Vector3 position)
	{
		GameObject collected = GetBubbleAtPosition(position);
		
		if (collected == null)
		{
			m_newBubble.transform.position = position;
			m_bubbles.Add(m_newBubble);
			
			return true;
		}
		
		return false;
	}
	
	private void ResetDebugInfo()
	{
		for (int i = 0; i < m_bubbles.Count; ++i)
		{
			GameObject bubble = (GameObject)m_bubbles[i];
			bubble.GetComponent<Bubble>().SetDebugText(string.Empty);
		}
	}
	
	private void PlaceBubbleAt(Vector3 position)
	{
		m_newBubble.transform.position = position;
		m_bubbles.Add(m_newBubble);
	}
	
	/// <summary>
	/// Picks the free grid slot next to the bubble that was hit, for the incoming bubble, from the
	/// side and height of the contact point relative to that bubble's centre. It returns (-100,
	/// -100, -100) when there is no shooter bubble or when all six neighbour slots are taken.
	/// </summary>
	private Vector3 GetBubblePosition(GameObject collidedGameObject, Vector3 contactPoint)
	{
		if (m_newBubble != null)
		{
			int sideWhereContactIs = 1;
			int topOrBottomWhereContactIs = 1;
		
			//where we made a contact with gameobject?
			if (collidedGameObject.transform.position.x > contactPoint.x)
			{
				sideWhereContactIs = 1;//left
			}
			else
			{
				sideWhereContactIs = 2;//right
			}
		
			if (collidedGameObject.transform.position.y > contactPoint.y)
			{
				topOrBottomWhereContactIs = 1;//Bottom
			}
			else
			{
				topOrBottomWhereContactIs = 2;//Top
			}
			
			// A contact above a bubble that sits on the top row is treated as a bottom contact, so
			// placement never goes above the top row.
			if (topOrBottomWhereContactIs == 2)
			{
				if(collidedGameObject.transform.position.y == m_yStart)
				{
					topOrBottomWhereContactIs = 1;
				}
			}
			
			//BottomLeft
			Vector3 suggestedBottomLeft = new Vector3(collidedGameObject.transform.position.x - m_xDistance / 2.0f,
											   collidedGameObject.transform.position.y - m_yDistance,
											   m_newBubble.transform.position.z);
			GameObject gotBubbleBottomLeft = GetBubbleAtPosition(suggestedBottomLeft);
				
			
			//BottomRight
			Vector3 suggestedBottomRight = new Vector3(collidedGameObject.transform.position.x + m_xDistance / 2.0f,
											   collidedGameObject.transform.position.y - m_yDistance,
											   m_newBubble.transform.position.z);
			GameObject gotBubbleBottomRight = GetBubbleAtPosition(suggestedBottomRight);
		
			//SideLeft
			Vector3 suggestedSideLeft = new Vector3(collidedGameObject.transform.position.x - m_xDistance,
											   collidedGameObject.transform.position.y,
											   m_newBubble.transform.position.z);
			GameObject gotBubbleSideLeft = GetBubbleAtPosition(suggestedSideLeft);
		
			//SideRight
			Vector3 suggestedSideRight = new Vector3(collidedGameObject.transform.position.x + m_xDistance,
											   collidedGameObject.transform.position.y,
											   m_newBubble.transform.position.z);
			GameObject gotBubbleSideRight = GetBubbleAtPosition(suggestedSideRight);
		
			//TopLeft
			Vector3 suggestedTopLeft = new Vector3(collidedGameObject.transform.position.x - m_xDistance / 2.0f,
											   collidedGameObject.transform.position.y + m_yDistance,
											   m_newBubble.transform.position.z);
			GameObject gotBubbleTopLeft = GetBubbleAtPosition(suggestedTopLeft);
		
			//TopRight
			Vector3 suggestedTopRight = new Vector3(collidedGameObject.transform.position.x + m_xDistance / 2.0f,
											   collidedGameObject.transform.position.y + m_yDistance,
											   m_newBubble.transform.position.z);
			GameObject gotBubbleTopRight = GetBubbleAtPosition(suggestedTopRight);
		
			string debugString = "bottomLeft: " + (gotBubbleBottomLeft == null).ToString();
			debugString += "   bottomRight: " + (gotBubbleBottomRight == null).ToString();
			debugString += "   SideLeft: " + (gotBubbleSideLeft == null).ToString();
			debugString += "   SideRight: " + (gotBubbleSideRight == null).ToString();
			debugString += "   topLeft: " + (gotBubbleTopLeft == null).ToString();
			debugString += "   topRight: " + (gotBubbleTopRight == null).ToString();
			
			// Contacts far off centre horizontally prefer the same-row slot. With m_xDistance = 1
			// the threshold is about 0.714, so a contact 0.8 left of centre takes the left side
			// slot if it is free.
			if (Mathf.Abs(collidedGameObject.transform.position.x - contactPoint.x) > m_xDistance / 1.4f)
			{
			
				if (sideWhereContactIs == 1)
				{
					if (gotBubbleSideLeft == null)
					{
						return suggestedSideLeft;
					}
				}
				else
				{
					if (gotBubbleSideRight == null)
					{
						return suggestedSideRight;
					}
				}
			}
			
			// A larger threshold of about 0.769 (for m_xDistance = 1) sends very wide contacts,
			// whose side slot is taken, to the upper diagonal on that side.
			if (Mathf.Abs(collidedGameObject.transform.position.x - contactPoint.x) > m_xDistance /1.3f)
			{
				if (sideWhereContactIs == 1)
				{
					if (gotBubbleTopLeft == null)
					{
						return suggestedTopLeft;
					}
				}
				else
				{
					if (gotBubbleTopRight == null)
					{
						return suggestedTopRight;
					}
				}
			}
			
			
			// For contacts below centre: if the contact is within a quarter row of the centre's
			// height and more than half a column off, the side slot is used when both it and the
			// lower diagonal are free. Otherwise the lower diagonal on that side is used.
			if (topOrBottomWhereContactIs == 1)
			{
				switch (sideWhereContactIs)
				{
				case 1:
					if (Mathf.Abs(collidedGameObject.transform.position.y - contactPoint.y)  < m_yDistance / 4.0f)
					{
						if (Mathf.Abs(collidedGameObject.transform.position.x - contactPoint.x) > m_xDistance / 2.0f)
						{
							if (gotBubbleSideLeft == null && gotBubbleBottomLeft == null)
							{
								return suggestedSideLeft;
							}
						}
					}
				
					if (gotBubbleBottomLeft == null)
					{
						return suggestedBottomLeft;
					}
					break;
				case 2:
					if (Mathf.Abs(collidedGameObject.transform.position.y - contactPoint.y) < m_yDistance / 4.0f)
					{
						if (Mathf.Abs(collidedGameObject.transform.position.x - contactPoint.x) > m_xDistance / 2.0f)
						{
							if (gotBubbleSideRight == null && gotBubbleBottomRight == null)
							{
								return suggestedSideRight;
							}
						}
					}
					
					if (gotBubbleBottomRight == null)
					{
						return suggestedBottomRight;
					}
					break;
				}

			}
			else
			{
				// For contacts above centre the same side test applies, but the fallback is the
				// upper diagonal on that side.
				switch (sideWhereContactIs)
				{
				case 1:
					if (Mathf.Abs(collidedGameObject.transform.position.y - contactPoint.y)  < m_yDistance / 4.0f)
					{
						if (Mathf.Abs(collidedGameObject.transform.position.x - contactPoint.x) > m_xDistance / 2.0f)
						{
							if (gotBubbleSideLeft == null && gotBubbleBottomLeft == null)
							{
								return suggestedSideLeft;
							}
						}
					}
					
					if (gotBubbleTopLeft == null)
					{
						return suggestedTopLeft;
					}
					break;
				case 2:
					if (Mathf.Abs(collidedGameObject.transform.position.y - contactPoint.y) < m_yDistance / 4.0f)
					{
						if (Mathf.Abs(collidedGameObject.transform.position.x - contactPoint.x) > m_xDistance / 2.0f)
						{
							if (gotBubbleSideRight == null && gotBubbleBottomRight == null)
							{
								return suggestedSideRight;
							}
						}
					}
					if (gotBubbleTopRight == null)
					{
						return suggestedTopRight;
					}
					break;
				}
			}
			
			// If the preferred slots are taken, the code tries the side slot, then the near lower
			// diagonal, then the far lower diagonal.
			if (sideWhereContactIs == 1)
			{
				if (gotBubbleSideLeft == null && gotBubbleBottomLeft == null)
				{
					return suggestedSideLeft;
				}
				else if (gotBubbleBottomLeft == null)
				{
					return suggestedBottomLeft;
				}
				else if (gotBubbleBottomRight == null)
				{
					return suggestedBottomRight;
				}
			}
			else
			{
				if (gotBubbleSideRight == null && gotBubbleBottomRight == null)
				{
					return suggestedSideRight;
				}
				else if (gotBubbleBottomRight == null)
				{
					return suggestedBottomRight;
				}
				else if (gotBubbleBottomLeft == null)
				{
					return suggestedBottomLeft;
				}
			}
			
			// Last resort: the first free slot in a fixed order, bottoms first and tops last.
			if (gotBubbleBottomLeft == null)
			{
				return suggestedBottomLeft;
			}
			else if (gotBubbleBottomRight == null)
			{
				return suggestedBottomRight;
			}
			else if (gotBubbleSideLeft == null)
			{
				return suggestedSideLeft;
			}
			else if (gotBubbleSideRight == null)
			{
				return suggestedSideRight;
			}
			else if (gotBubbleTopLeft == null)
			{
				return suggestedTopLeft;
			}
			else if (gotBubbleTopRight == null)
			{
				return suggestedTopRight;
			}
		}
		
		return new Vector3(-100, -100, -100);
	}
	
	private void PlaceOldBubble(GameObject collidedGameObject)
	{	
		if (m_newBubble != null)
		{
			int sideWhereContactIs = 1;
			int topOrBottomWhereContactIs = 1;
			
			float floatDiff = collidedGameObject.transform.position.x - m_newBubble.transform.position.x;
			if (floatDiff > 0)
			{
				if (floatDiff > m_xDistance / 4)
				{
					sideWhereContactIs = 1;
				}
				else
				{
					sideWhereContactIs = 2;
				}
			}
			else
			{
				floatDiff *= (-1);
				if (floatDiff > m_xDistance / 4)
				{
					sideWhereContactIs = 4;
				}
				else
				{
					sideWhereContactIs = 3;
				}
			}
		
			floatDiff = collidedGameObject.transform.position.y - m_newBubble.transform.position.y;
			if (floatDiff >= 0)
			{
				if (floatDiff > m_yDistance / 4)
				{
					topOrBottomWhereContactIs = 1;
				}
				else
				{
					topOrBottomWhereContactIs = 2;
				}
			}
			else
			{
				floatDiff *= (-1);
				if (floatDiff > m_yDistance / 4)
				{
					topOrBottomWhereContactIs = 4;
				}
				else
				{
					topOrBottomWhereContactIs = 3;
				}
			}
			
			//BottomLeft
			Vector3 suggestedBottomLeft = new Vector3(collidedGameObject.transform.position.x - m_xDistance / 2.0f,
											   collidedGameObject.transform.position.y - m_yDistance,
											   m_newBubble.transform.position.z);
			
			//BottomRight
			Vector3 suggestedBottomRight = new Vector3(collidedGameObject.transform.position.x + m_xDistance / 2.0f,
											   collidedGameObject.transform.position.y - m_yDistance,
											   m_newBubble.transform.position.z);
		
			//SideLeft
			Vector3 suggestedSideLeft = new Vector3(collidedGameObject.transform.position.x - m_xDistance,
											   collidedGameObject.transform.position.y,
											   m_newBubble.transform.position.z);
		
			//SideRight
			Vector3 suggestedSideRight = new Vector3(collidedGameObject.transform.position.x + m_xDistance,
											   collidedGameObject.transform.position.y,
											   m_newBubble.transform.position.z);
		
			//TopLeft
			Vector3 suggestedTopLeft = new Vector3(collidedGameObject.transform.position.x - m_xDistance / 2.0f,
											   collidedGameObject.transform.position.y + m_yDistance,
											   m_newBubble.transform.position.z);
		
			//TopRight
			Vector3 suggestedTopRight = new Vector3(collidedGameObject.transform.position.x + m_xDistance / 2.0f,
											   collidedGameObject.transform.position.y + m_yDistance,
											   m_newBubble.transform.position.z);
		
			
			GameObject gotBubbleBottomLeft = GetBubbleAtPosition(suggestedBottomLeft);
			GameObject gotBubbleBottomRight = GetBubbleAtPosition(suggestedBottomRight);
			GameObject gotBubbleSideLeft = GetBubbleAtPosition(suggestedSideLeft);
			GameObject gotBubbleSideRight = GetBubbleAtPosition(suggestedSideRight);
			GameObject gotBubbleTopLeft = GetBubbleAtPosition(suggestedTopLeft);
			GameObject gotBubbleTopRight = GetBubbleAtPosition(suggestedTopRight);
			
			
			if (sideWhereContactIs == 1)
			{
				if (topOrBottomWhereContactIs == 2 || topOrBottomWhereContactIs == 3)
				{
					if (gotBubbleSideLeft == null)
					{
						PlaceBubbleAt(suggestedSideLeft);
					}
				}
				
				if (topOrBottomWhereContactIs == 1 || topOrBottomWhereContactIs == 2)
				{
					if (gotBubbleBottomLeft == null)
					{
						PlaceBubbleAt(suggestedBottomLeft);
						return;
					}
				}
				
				if (topOrBottomWhereContactIs == 3 || topOrBottomWhereContactIs == 4)
				{
					if (gotBubbleTopLeft == null)
					{
						PlaceBubbleAt(suggestedTopLeft);
						return;
					}
				}
			}
			
			if (sideWhereContactIs == 2)
			{
				if (topOrBottomWhereContactIs == 1 || topOrBottomWhereContactIs == 2)
				{
					if (gotBubbleBottomLeft == null)
					{
						PlaceBubbleAt(suggestedBottomLeft);
						return;
					}
				}
				
				if (topOrBottomWhereContactIs == 2 || topOrBottomWhereContactIs == 3)
				{
					if (gotBubbleSideLeft == null && gotBubbleBottomLeft == null)
					{
						PlaceBubbleAt(suggestedSideLeft);
					}
				}
				
				if (topOrBottomWhereContactIs == 3 || topOrBottomWhereContactIs == 4)
				{
					if (gotBubbleTopLeft == null)
					{
						PlaceBubbleAt(suggestedTopLeft);
						return;
					}
				}
			}
			
			if (sideWhereContactIs == 3)
			{
				if (topOrBottomWhereContactIs == 1 || topOrBottomWhereContactIs == 2)
				{
					if (gotBubbleBottomRight == null)
					{
						PlaceBubbleAt(suggestedBottomRight);
						return;
					}
				}
				
				if (topOrBottomWhereContactIs == 2 || topOrBottomWhereContactIs == 3)
				{
					if (gotBubbleSideRight == null && gotBubbleBottomRight == null)
					{
						PlaceBubbleAt(suggestedSideRight);
					}
				}
				
				if (topOrBottomWhereContactIs == 3 || topOrBottomWhereContactIs == 4)
				{
					if (gotBubbleTopRight == null)
					{
						PlaceBubbleAt(suggestedTopRight);
						return;
					}
				}
			}
			
			if (sideWhereContactIs == 4)
			{
				if (topOrBottomWhereContactIs == 2 || topOrBottomWhereContactIs == 3)
				{
					if (gotBubbleSideRight == null)
					{
						PlaceBubbleAt(suggestedSideRight);
					}
				}
				
				if (topOrBottomWhereContactIs == 1 || topOrBottomWhereContactIs == 2)
				{
					if (gotBubbleBottomRight == null)
					{
						PlaceBubbleAt(suggestedBottomRight);
						return;
					}
				}
				
				if (topOrBottomWhereContactIs == 3 || topOrBottomWhereContactIs == 4)
				{
					if (gotBubbleTopRight == null)
					{
						PlaceBubbleAt(suggestedTopRight);
						return;
					}
				}
			}
			
			Debug.Log ("************* Please god save me. **************");
		}
	}
	
	/// <summary>
	/// Snaps the shooter bubble into the top row at one of the two columns around its x, stops its
	/// physics and adds it to the grid, then spawns the next shooter bubble. A bomb placed here
	/// blasts. No colour matching happens on this route.
	/// </summary>
	public void StopTheCurrentBubble()
	{
		Debug.Log("StopTheCurrentBubble");
		
		if (m_newBubble != null)
		{
			float start = m_currentStartX;
			Vector3 bubblePosition = m_newBubble.transform.position;
			// Steps right from the row's first column until it passes the bubble. For example,
			// with m_currentStartX = -2, spacing 1 and x = 0.3, start goes -2, -1, 0, 1, giving
			// candidate columns 0 and 1.
			while (start < bubblePosition.x)
			{
				start += m_xDistance;
			}
			
			Vector3 contactLeftPosition = new Vector3(start - m_xDistance,
														m_yStart,
														m_bubblePrefab.transform.position.z);
			
			Vector3 contactRightPosition = new Vector3(start,
														m_yStart,
														m_bubblePrefab.transform.position.z);
			
			GameObject leftBall = GetBubbleAtPosition(contactLeftPosition);
			GameObject rightBall = GetBubbleAtPosition(contactRightPosition);
			// If exactly one candidate is occupied, the other is taken. If both are free, the
			// nearer one wins: in the example, |0 - 0.3| = 0.3 is less than 0.7, so column 0.
			if (leftBall == null && rightBall != null)
			{
				m_newBubble.transform.position = contactLeftPosition;
			}
			else if (leftBall != null && rightBall == null)
			{
				m_newBubble.transform.position = contactRightPosition;
			}
			else if (leftBall == null && rightBall == null)
			{
				// When both are free the nearer one is picked.
				if (Mathf.Abs(contactLeftPosition.x - bubblePosition.x) < Mathf.Abs(bubblePosition.x - contactRightPosition.x))
				{
					m_newBubble.transform.position = contactLeftPosition;
				}
				else
				{
					m_newBubble.transform.position = contactRightPosition;
				}
			}
			else
			{
				Debug.Log("============= Wrong: for placement on the top ==============");
			}
			
			
			m_newBubble.rigidbody.velocity = Vector3.zero;
			// Making the bubble kinematic also lets the row-drop countdown in Update start again.
			m_newBubble.rigidbody.isKinematic = true;
			m_newBubble.GetComponent<Bubble>().m_currentBubble = false;
			m_bubbles.Add(m_newBubble);
			
			if (m_newBubble.GetComponent<Bubble>().m_type == m_bombType)
			{
				BlastBomb(m_newBubble);
			}
			
			m_bMoveingBall = false;
			RemoveAllRaycastSpheres();
		}
		
		// This runs even when there was no shooter bubble.
		CreateNewBubble();
	}

	/// <summary>
	/// Destroys the bomb and all six neighbours whatever their type, each with a sparkle effect
	/// that is destroyed after 1 s. It then drops any bubbles left hanging and refreshes the
	/// allowed types.
	/// </summary>
	private void BlastBomb(GameObject bombbubble)
	{
		Debug.Log ("BlastBomb");
		// The scratch list is shared, so it must be emptied before GetAllSurroundingBubbles
		// appends to it.
		m_bubblesForElimination.Clear();
		GetAllSurroundingBubbles(bombbubble);
		m_bubblesForElimination.Add(bombbubble);
		m_bubbles.Remove(bombbubble);
		
		while (m_bubblesForElimination.Count > 0)
		{
			GameObject eliminateThis = (GameObject)m_bubblesForElimination[0];
				
			GameObject go = (GameObject)Instantiate(m_sparklePrefab, 
				eliminateThis.transform.position, 
				m_sparklePrefab.transform.rotation);
				
			DestroyObject(go, 1.0f);
			
			m_bubblesForElimination.RemoveAt(0);
			DestroyObject(eliminateThis);
		}
			
		EliminateDanglingBubbles();
		RecalculateAllowedBubblesTypes();
	}
	
	/// <summary>
	/// Resolves a landed shot. A bomb blasts; otherwise a same-type group of three or more,
	/// counting the shot, pops. If nothing pops, a bomb touching the shot is set off. The next
	/// shooter bubble is then created, unless the board is empty.
	/// </summary>
	public void BubbleHit(GameObject movingGameObject, GameObject collidedGameObject, Vector3 contactPoint)
	{
			
		if (SoundManager.IsSoundEnabled())
		{
			AudioSource.PlayClipAtPoint(m_HitBallAudioClip,
										new Vector3(0, 0, Camera.main.transform.position.z));
		}
		
		if (m_newBubble.GetComponent<Bubble>().m_type == m_bombType)
		{
			BlastBomb(m_newBubble);
		}
		else
		{
			m_bubblesForElimination.Clear();
			// The shot is already in m_bubbles, so the fill comes back to it through a matching
			// neighbour. A shot touching one same-type bubble collects 2 and nothing pops; a chain
			// of two collects 3 and pops. A shot with no match collects nothing and stays in
			// place.
			FindAndEliminate(m_newBubble);
			
			if (m_bubblesForElimination.Count >= 3)
			{
				for (int i = 0; i < m_bubblesForElimination.Count; ++i)
				{
					GameObject tobeRemoved = (GameObject)m_bubblesForElimination[i];

					// Popped bubbles are already out of m_bubbles. They are marked dead, moved 2
					// units back in z and launched by physics with a random sideways push of up to
					// 140 and an upward push of 400.
					tobeRemoved.GetComponent<Bubble>().m_dead = true;
					tobeRemoved.transform.position = new Vector3(tobeRemoved.transform.position.x,
																 tobeRemoved.transform.position.y,
																 tobeRemoved.transform.position.z - 2.0f);
					tobeRemoved.rigidbody.isKinematic = false;
					tobeRemoved.rigidbody.useGravity = true;
					tobeRemoved.rigidbody.AddForce(new Vector3(TGUnityUtilities.RandomNumber(-140, 140),400.0f,
											0.0f));
				}
				
				EliminateDanglingBubbles();
				RecalculateAllowedBubblesTypes();
			}
			else 
			{
				// Fewer than three matched, so the bubbles taken out by the fill go back into the
				// grid list.
				while (m_bubblesForElimination.Count > 0)
				{
					GameObject gameObject = (GameObject)m_bubblesForElimination[0];
					m_bubbles.Add(gameObject);
					m_bubblesForElimination.RemoveAt(0);
				}
				
				m_bubblesForElimination.Clear();
				// The six neighbours are scanned for a bomb. Gathering them also removes them from
				// m_bubbles, so they are restored before the first bomb found is blasted.
				GetAllSurroundingBubbles(m_newBubble);
				GameObject bombObject = null;
				for (int i = 0; i < m_bubblesForElimination.Count; ++i)
				{
					GameObject gameObject = (GameObject)m_bubblesForElimination[i];
					if (gameObject.GetComponent<Bubble>().m_type == m_bombType)
					{
						bombObject = gameObject;
						break;
					}
				}
				
				while (m_bubblesForElimination.Count > 0)
				{
					GameObject gameObject = (GameObject)m_bubblesForElimination[0];
					m_bubbles.Add(gameObject);
					m_bubblesForElimination.RemoveAt(0);
				}
				
				if (bombObject != null)
				{
					BlastBomb(bombObject);
				}
			}
		}
		
		
		// Popped and dropped bubbles are no longer counted, so an empty list means the board is
		// clear. The completion screen shows after 1.5 s and the farewell effect after 2 s. Both
		// are invoked by method name.
		if (m_bubbles.Count == 0)
		{
			Invoke("celebration", 2.0f);
			Invoke("ShowLevelCompleted", 1.5f);
		}
		else
		{
			CreateNewBubble();
		}
	}
	
	/// <summary>
	/// Rebuilds the list of distinct types on the board, in first-seen order. A placed bomb's type
	/// is included, so CreateNewBubble can then hand out bombs.
	/// </summary>
	private void RecalculateAllowedBubblesTypes()
	{
		m_allowedBubbleTypes.Clear();
		for (int i = 0; i < m_bubbles.Count; ++i)
		{
			GameObject bubble = (GameObject)m_bubbles[i];
			int type = bubble.GetComponent<Bubble>().m_type;
			bool bAdd = true;
			for (int j = 0; j < m_allowedBubbleTypes.Count; ++j)
			{
				if (type == (int)m_allowedBubbleTypes[j])
				{
					bAdd = false;
					break;
				}
			}
			
			if (bAdd)
			{
				m_allowedBubbleTypes.Add(type);
			}
		}
	}
	
	/// <summary>
	/// Drops every bubble with no chain of neighbours to the top row. It does this by running a
	/// fresh CheckForEnd search from each bubble and releasing the unreachable ones under gravity.
	/// </summary>
	private void EliminateDanglingBubbles()
	{
		if (SoundManager.IsSoundEnabled())
		{
			AudioSource.PlayClipAtPoint(m_BlastAudioClip,
										new Vector3(0, 0, Camera.main.transform.position.z));
		}
		
		{
			m_bubblesToCheck.Clear();
			m_bubblesTracedForDangling.Clear();
			// The loop runs over a snapshot, because disconnected bubbles are removed from
			// m_bubbles during it. Removed bubbles then cannot act as links in later searches,
			// which is right because they reach nothing.
			for (int i = 0; i < m_bubbles.Count; ++i)
			{
				GameObject bubble = (GameObject)m_bubbles[i];
				m_bubblesToCheck.Add(bubble);
			}
			
			for (int i = 0; i < m_bubblesToCheck.Count; ++i)
			{
				m_bFoundEnd = false;
				// Visited flags are cleared before each search, because every starting bubble
				// needs its own full traversal.
				for (int j = 0; j < m_bubbles.Count; j++)
				{
					GameObject bubble = (GameObject)m_bubbles[j];
					bubble.GetComponent<Bubble>().m_bVisited = false;
				}
				
				GameObject bubble2Check = (GameObject)m_bubblesToCheck[i];
				CheckForEnd(bubble2Check);
				if (!m_bFoundEnd)
				{
					m_bubblesTracedForDangling.Add(bubble2Check);
					m_bubbles.Remove(bubble2Check);
				}
			}
			
			for (int i = 0; i < m_bubblesTracedForDangling.Count; ++i)
			{
				GameObject tobeRemoved = (GameObject)m_bubblesTracedForDangling[i];

				tobeRemoved.GetComponent<Bubble>().m_dead = true;
				tobeRemoved.transform.position = new Vector3(tobeRemoved.transform.position.x,
															 tobeRemoved.transform.position.y,
															 tobeRemoved.transform.position.z - 2.0f);
				// Dropped bubbles get gravity but no push, unlike popped ones, so they simply
				// fall.
				tobeRemoved.rigidbody.isKinematic = false;
				tobeRemoved.rigidbody.useGravity = true;
				
			}
			
			m_bubblesToCheck.Clear();
			m_bubblesTracedForDangling.Clear();
		}
	}
	
	/// <summary>
	/// Depth-first search for a path to the top row. It stops everywhere once m_bFoundEnd is set,
	/// and the visited flag keeps cycles from looping. A bubble at exactly m_yStart counts as
	/// connected, so positions must match the top row's y exactly.
	/// </summary>
	private void CheckForEnd(GameObject bubble)
	{
		if (m_bFoundEnd)
		{
			return;
		}
		
		if (bubble.GetComponent<Bubble>().m_bVisited)
		{
			return;
		}
		
		bubble.GetComponent<Bubble>().m_bVisited = true;
		
		Vector3 center = bubble.transform.position;
		if (center.y == m_yStart)
		{
			m_bFoundEnd = true;
			return;
		}
		
		Vector3 locationTopLeft = new Vector3(center.x - m_xDistance / 2.0f,
											  center.y + m_yDistance,
											  center.z);
		Vector3 locationTopRight = new Vector3(center.x + m_xDistance / 2.0f,
											   center.y + m_yDistance,
											   center.z);
		Vector3 locationBottomLeft = new Vector3(center.x - m_xDistance / 2.0f,
												 center.y - m_yDistance,
												 center.z);
		Vector3 locationBottomRight = new Vector3(center.x + m_xDistance / 2.0f,
												  center.y - m_yDistance,
												  center.z);
		Vector3 locationLeft = new Vector3(center.x - m_xDistance,
										   center.y,
										   center.z);
		Vector3 locationRight = new Vector3(center.x + m_xDistance,
											center.y,
											center.z);
		
		GameObject gotbubbleTopLeft = GetBubbleAtPosition(locationTopLeft);
		if (gotbubbleTopLeft != null)
		{
			// A neighbour on the top row ends the search without recursing into it.
			if (locationTopLeft.y == m_yStart)
			{
				m_bFoundEnd = true;
				return;
			}
		
			CheckForEnd(gotbubbleTopLeft);
		}
		
		GameObject gotbubbleTopRight = GetBubbleAtPosition(locationTopRight);
		if (gotbubbleTopRight != null)
		{
			if (locationTopRight.y == m_yStart)
			{
				m_bFoundEnd = true;
				return;
			}
		
			CheckForEnd(gotbubbleTopRight);
		}
		
		GameObject gotbubbleBottomLeft = GetBubbleAtPosition(locationBottomLeft);
		if (gotbubbleBottomLeft != null)
		{
			if (locationBottomLeft.y == m_yStart)
			{
				m_bFoundEnd = true;
				return;
			}
		
			CheckForEnd(gotbubbleBottomLeft);
		}
		
		GameObject gotbubbleBottomRight = GetBubbleAtPosition(locationBottomRight);
		if (gotbubbleBottomRight != null)
		{
			if (locationBottomRight.y == m_yStart)
			{
				m_bFoundEnd = true;
				return;
			}
		
			CheckForEnd(gotbubbleBottomRight);
		}
		
		GameObject gotbubbleLeft = GetBubbleAtPosition(locationLeft);
		if (gotbubbleLeft != null)
		{
			if (locationLeft.y == m_yStart)
			{
				m_bFoundEnd = true;
				return;
			}
		
			CheckForEnd(gotbubbleLeft);
		}
		
		GameObject gotbubbleRight = GetBubbleAtPosition(locationRight);
		if (gotbubbleRight != null)
		{
			if (locationRight.y == m_yStart)
			{
				m_bFoundEnd = true;
				return;
			}
		
			CheckForEnd(gotbubbleRight);
		}
	}

	/// <summary>
	/// Moves up to six adjacent bubbles of any type from m_bubbles into m_bubblesForElimination. It
	/// does not clear the list, so callers do that first.
	/// </summary>
	private void GetAllSurroundingBubbles(GameObject bubble)
	{
		Vector3 positionTopLeft = new Vector3(bubble.transform.position.x - m_xDistance / 2.0f,
											bubble.transform.position.y + m_yDistance,
											bubble.transform.position.z);
			
		Vector3 positionTopRight = new Vector3(bubble.transform.position.x + m_xDistance / 2.0f,
											bubble.transform.position.y + m_yDistance,
											bubble.transform.position.z);
			
		Vector3 positionBottomLeft = new Vector3(bubble.transform.position.x - m_xDistance / 2.0f,
											bubble.transform.position.y - m_yDistance,
											bubble.transform.position.z);
			
		Vector3 positionBottomRight = new Vector3(bubble.transform.position.x + m_xDistance / 2.0f,
											bubble.transform.position.y - m_yDistance,
											bubble.transform.position.z);
			
		Vector3 positionLeft = new Vector3(bubble.transform.position.x - m_xDistance,
											bubble.transform.position.y,
											bubble.transform.position.z);
			
		Vector3 positionRight = new Vector3(bubble.transform.position.x + m_xDistance,
											bubble.transform.position.y,
											bubble.transform.position.z);
	
			
		GameObject suggestedBubbleTopLeft = GetBubbleAtPosition(positionTopLeft);
		if (suggestedBubbleTopLeft != null)
		{
			m_bubblesForElimination.Add(suggestedBubbleTopLeft);
			m_bubbles.Remove(suggestedBubbleTopLeft);
		}
			
		GameObject suggestedBubbleTopRight = GetBubbleAtPosition(positionTopRight);
		if (suggestedBubbleTopRight != null)
		{
			m_bubblesForElimination.Add(suggestedBubbleTopRight);
			m_bubbles.Remove(suggestedBubbleTopRight);
		}
		
		GameObject suggestedBubbleBottomLeft = GetBubbleAtPosition(positionBottomLeft);
		if (suggestedBubbleBottomLeft != null)
		{
			m_bubblesForElimination.Add(suggestedBubbleBottomLeft);
			m_bubbles.Remove(suggestedBubbleBottomLeft);
		}
		
		GameObject suggestedBubbleBottomRight = GetBubbleAtPosition(positionBottomRight);
		if (suggestedBubbleBottomRight != null)
		{
			m_bubblesForElimination.Add(suggestedBubbleBottomRight);
			m_bubbles.Remove(suggestedBubbleBottomRight);
		}
		
		GameObject suggestedBubbleLeft = GetBubbleAtPosition(positionLeft);
		if (suggestedBubbleLeft != null)
		{
			m_bubblesForElimination.Add(suggestedBubbleLeft);
			m_bubbles.Remove(suggestedBubbleLeft);
		}
		
		GameObject suggestedBubbleRight = GetBubbleAtPosition(positionRight);
		if (suggestedBubbleRight != null)
		{
			m_bubblesForElimination.Add(suggestedBubbleRight);
			m_bubbles.Remove(suggestedBubbleRight);
		}
	}
	
	/// <summary>
	/// Recursive flood fill over same-type neighbours. Each match is removed from m_bubbles before
	/// the recursion, so it cannot be found twice and no visited flag is needed. The start bubble
	/// is only collected if a matching neighbour leads back to it.
	/// </summary>
	private void FindAndEliminate(GameObject bubble)
	{
		int color = bubble.GetComponent<Bubble>().m_type;
		
		Vector3 positionTopLeft = new Vector3(bubble.transform.position.x - m_xDistance / 2.0f,
											bubble.transform.position.y + m_yDistance,
											bubble.transform.position.z);
			
		Vector3 positionTopRight = new Vector3(bubble.transform.position.x + m_xDistance / 2.0f,
											bubble.transform.position.y + m_yDistance,
											bubble.transform.position.z);
			
		Vector3 positionBottomLeft = new Vector3(bubble.transform.position.x - m_xDistance / 2.0f,
											bubble.transform.position.y - m_yDistance,
											bubble.transform.position.z);
			
		Vector3 positionBottomRight = new Vector3(bubble.transform.position.x + m_xDistance / 2.0f,
											bubble.transform.position.y - m_yDistance,
											bubble.transform.position.z);
			
		Vector3 positionLeft = new Vector3(bubble.transform.position.x - m_xDistance,
											bubble.transform.position.y,
											bubble.transform.position.z);
			
		Vector3 positionRight = new Vector3(bubble.transform.position.x + m_xDistance,
											bubble.transform.position.y,
											bubble.transform.position.z);
	
			
		GameObject suggestedBubbleTopLeft = GetBubbleAtPosition(positionTopLeft);
		if (suggestedBubbleTopLeft != null && suggestedBubbleTopLeft.GetComponent<Bubble>().m_type == color)
		{
			m_bubblesForElimination.Add(suggestedBubbleTopLeft);
			m_bubbles.Remove(suggestedBubbleTopLeft);
			FindAndEliminate(suggestedBubbleTopLeft);
		}
			
		GameObject suggestedBubbleTopRight = GetBubbleAtPosition(positionTopRight);
		if (suggestedBubbleTopRight != null && suggestedBubbleTopRight.GetComponent<Bubble>().m_type == color)
		{
			m_bubblesForElimination.Add(suggestedBubbleTopRight);
			m_bubbles.Remove(suggestedBubbleTopRight);
			FindAndEliminate(suggestedBubbleTopRight);
		}
		
		GameObject suggestedBubbleBottomLeft = GetBubbleAtPosition(positionBottomLeft);
		if (suggestedBubbleBottomLeft != null && suggestedBubbleBottomLeft.GetComponent<Bubble>().m_type == color)
		{
			m_bubblesForElimination.Add(suggestedBubbleBottomLeft);
			m_bubbles.Remove(suggestedBubbleBottomLeft);
			FindAndEliminate(suggestedBubbleBottomLeft);
		}
		
		GameObject suggestedBubbleBottomRight = GetBubbleAtPosition(positionBottomRight);
		if (suggestedBubbleBottomRight != null && suggestedBubbleBottomRight.GetComponent<Bubble>().m_type == color)
		{
			m_bubblesForElimination.Add(suggestedBubbleBottomRight);
			m_bubbles.Remove(suggestedBubbleBottomRight);
			FindAndEliminate(suggestedBubbleBottomRight);
		}
		
		GameObject suggestedBubbleLeft = GetBubbleAtPosition(positionLeft);
		if (suggestedBubbleLeft != null && suggestedBubbleLeft.GetComponent<Bubble>().m_type == color)
		{
			m_bubblesForElimination.Add(suggestedBubbleLeft);
			m_bubbles.Remove(suggestedBubbleLeft);
			FindAndEliminate(suggestedBubbleLeft);
		}
		
		GameObject suggestedBubbleRight = GetBubbleAtPosition(positionRight);
		if (suggestedBubbleRight != null && suggestedBubbleRight.GetComponent<Bubble>().m_type == color)
		{
			m_bubblesForElimination.Add(suggestedBubbleRight);
			m_bubbles.Remove(suggestedBubbleRight);
			FindAndEliminate(suggestedBubbleRight);
		}
	}
	
	/// <summary>
	/// Schedules the failure screen for 1 s later and hides the dancing character.
	/// </summary>
	public void HitIntoBottomEndTrigger(GameObject otherGameObject)
	{
		m_DancingCharcater.SetActive(false);
		Invoke("ShowLevelFailed", 1.0f);
	}
	
	/// <summary>
	/// Runs via Invoke, by name. If failure is scheduled twice, for example by a row drop and this
	/// trigger, the second call stops at the pause check. The crying character is still shown even
	/// when paused.
	/// </summary>
	private void ShowLevelFailed()
	{
		m_CryingCharcater.SetActive(true);
		if (m_bPause)
		{
			return;
		}
		
		
		audio.Stop();
		if (SoundManager.IsSoundEnabled())
		{
			AudioSource.PlayClipAtPoint(m_LevelFailedAudioClip,
										new Vector3(0, 0, Camera.main.transform.position.z));
		}
		m_bPause = true;
		Instantiate(m_levelFailedScreenPrefab,
					m_levelFailedScreenPrefab.transform.position,
					m_levelFailedScreenPrefab.transform.rotation);
	}
	
	/// <summary>
	/// Runs via Invoke, by name. It records the highest level completed in the current pack. For
	/// example, a stored 4 and current level 6 saves 6, while current level 3 leaves 4 in place.
	/// </summary>
	private void ShowLevelCompleted()
	{	
		if (m_bPause || m_bCreate)
		{
			return;
		}
		
		audio.Stop();
		if (SoundManager.IsSoundEnabled())
		{
			AudioSource.PlayClipAtPoint(m_LevelCompletetAudioClip,
										new Vector3(0, 0, Camera.main.transform.position.z));
		}
		
		int levelsPack = PreviewLabs.PlayerPrefs.GetInt("LevelsPack", 1);
		
		int levelsCompletedInPack = PreviewLabs.PlayerPrefs.GetInt("LevelsCompletedInPack" + levelsPack, 0);
		
		if (m_currentLevel > levelsCompletedInPack)
		{
			levelsCompletedInPack = m_currentLevel;
			PreviewLabs.PlayerPrefs.SetInt("LevelsCompletedInPack" + levelsPack, levelsCompletedInPack);
			PreviewLabs.PlayerPrefs.Flush();
		}
		
		m_bPause = true;
		Instantiate(m_levelCompletedScreenPrefab,
					m_levelCompletedScreenPrefab.transform.position,
					m_levelCompletedScreenPrefab.transform.rotation);
	}
	
	/// <summary>
	/// Writes each placed bubble as ":Bubble:type,x,y,z" with invariant-culture numbers, back to
	/// back. For example, type 2 at (1.5, 3, 0) gives ":Bubble:2,1.5,3,0", which is the format
	/// LoadLevel parses.
	/// </summary>
	public string GetAsString()
	{
		string levelString = string.Empty;
		for (int i = 0; i < m_bubbles.Count; ++i)
		{
			GameObject bubble = (GameObject)m_bubbles[i];
			Bubble bubbleScript = bubble.GetComponent<Bubble>();
			levelString += ":Bubble:" + 
			bubbleScript.m_type + 
			"," + 
			bubble.transform.position.x.ToString(System.Globalization.CultureInfo.InvariantCulture) + 
			"," + 
			bubble.transform.position.y.ToString(System.Globalization.CultureInfo.InvariantCulture) + 
			"," + 
			bubble.transform.position.z.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
		
		return levelString;
	}
	
	/// <summary>
	/// Loads a layout text resource such as "Pack1/Level3", creates its bubbles and derives the top
	/// row and first column from them. It returns false if the resource is missing.
	/// </summary>
	private bool LoadLevel(int levelNumber, int levelsPack)
	{
		
		string levelPackName = string.Empty;
		switch (levelsPack)
		{
		case 1:
			levelPackName = "Pack1";
			break;
		}
		
		string levelName = levelPackName + "/Level" + levelNumber;
		string fileData = string.Empty;
	
		TextAsset file = (TextAsset)Resources.Load(levelName, typeof(TextAsset));
		if (file == null)
		{
			return false;
		}
		
		StringReader reader = new StringReader(file.text);
		if (reader == null)
		{
			return false;
		}
		
		string temp;
		// Lines are joined with no separator, because records are split on ":Bubble:" rather than
		// on line breaks.
		while ((temp = reader.ReadLine()) != null)
		{
			fileData += temp;
		}
		
		string[] separators1 = { ":Bubble:" };
		string[] separators2 = { "," };
		string[] lines = fileData.Split(separators1, System.StringSplitOptions.RemoveEmptyEntries);
		// -10 is a floor; the loop raises m_yStart to the highest bubble y.
		m_yStart = -10.0f;
    	for(int i = 0; i < lines.Length; i++)
    	{
        	string[] bubbleParameters = lines[i].Split(separators2, System.StringSplitOptions.RemoveEmptyEntries);
			
			// A non-numeric field makes Convert throw. A record with fewer than four fields throws
			// on the missing index.
			int type = System.Convert.ToInt32(bubbleParameters[0]);
			// Stored x and z are doubled and y is multiplied by 1.8, so "1.5,2,0" places the
			// bubble at (3.0, 3.6, 0).
			float x = (float)System.Convert.ToDouble(bubbleParameters[1], System.Globalization.CultureInfo.InvariantCulture) * 2.0f;
			float y = (float)System.Convert.ToDouble(bubbleParameters[2], System.Globalization.CultureInfo.InvariantCulture) * 1.8f;
			float z = (float)System.Convert.ToDouble(bubbleParameters[3], System.Globalization.CultureInfo.InvariantCulture) * 2.0f;

			GameObject prefab = GetBubblePrefabForType(type);
			GameObject bubble = (GameObject)Instantiate(prefab,
										 new Vector3(x, y, z), 
										 prefab.transform.rotation);
			++m_bubbleCount;
			bubble.name = "Bubble_" + m_bubbleCount;
			
			bubble.GetComponent<Bubble>().m_count = m_bubbleCount;
			bubble.GetComponent<Bubble>().m_currentBubble = false;
			bubble.transform.parent = m_bubbleContainer.transform;
			m_bubbles.Add(bubble);
			
			// When a new highest row is found, the code steps left from its x in m_xDistance steps
			// and checks for an exact hit on either row start. For example, with x = -1.5, spacing
			// 1 and m_xStart2 = -3.5, the walk reaches -3.5 and picks it.
			if (y > m_yStart)
			{
				m_yStart = y;
				float tempX = x;
				while (tempX >= m_xStart)
				{
					if (tempX == m_xStart)
					{
						m_currentStartX = m_xStart;
					}
					
					if (tempX == m_xStart2)
					{
						m_currentStartX = m_xStart2;
					}
					
					tempX -= m_xDistance;
				}
			}
    	}
		
		// CreateNewBubble depends on this list being filled before it runs.
		RecalculateAllowedBubblesTypes();
		
		// The top bar sits one row above the top row, and its trigger moves with it, as in
		// MoveLevelDown.
		m_topBar.transform.position = new Vector3(m_topBar.transform.position.x,
												  m_yStart + m_yDistance,
												  m_topBar.transform.position.z);
		m_topBarTrigger.transform.position = m_topBar.transform.position;				
		return true;
	}
	
	/// <summary>
	/// Clears the pause, so Update resumes input handling and the row-drop countdown.
	/// </summary>
	public void ContinueFromPausedState()
	{
		m_bPause = false;
	}
	
	/// <summary>
	/// Re-reads the sound setting and starts or stops the background music to match.
	/// </summary>
	public void WorkOnBackgroundSounds()
	{
		if (SoundManager.IsSoundEnabled())
		{
			audio.Play();
		}
		else
		{
			audio.Stop();
		}
	}
	
	/// <summary>
	/// Unity calls this on quit; it closes the session log.
	/// </summary>
	public void OnApplicationQuit()
	{
		Utilities.EndSessionLog();
	}
	
	
	
	/// <summary>
	/// Called through Invoke by name from BubbleHit, so renaming it breaks the call without any
	/// compile error.
	/// </summary>
	public void celebration()
	{
		Instantiate (m_farewell, 
					 m_farewell.transform.position, 
					 m_farewell.transform.rotation);
	}	
}
