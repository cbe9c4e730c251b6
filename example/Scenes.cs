// The Unity player's part: builds each scene of the game and its prefabs in code, as the Unity
// editor's scene files would. Art is blank: a texture or clip is only a name.
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds every scene of the game in code and maps each scene name to its builder, which Player
/// calls when that scene is loaded. Each builder places a camera and a tap-catching background,
/// then makes a tagged controller object so the game's scripts can find it, and fills the
/// controller's fields with buttons, texts and prefabs. Clips gives each public AudioClip field a
/// placeholder clip named after the field. Overlay screens, bubbles and effects are handed to
/// Player.MakePrefab rather than left as plain scene objects.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
		Player.Scenes["Menu"] = Menu;
		Player.Scenes["LevelSelection"] = LevelSelection;
		// GamePlay and LevelEditor share one builder; the flag picks the editor's grid or the
		// playing field.
		Player.Scenes["GamePlay"] = () => Game(false);
		Player.Scenes["LevelEditor"] = () => Game(true);
		Player.Scenes["Leaderboard"] = Leaderboard;
	}

	static GameObject Make(string name, float x, float y, float z, GameObject parent = null)
	{
		// The GameObject constructor adds the Transform and registers the object with Player, so
		// every Make adds an object to the scene being built.
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent.transform;
		// Position is set after parenting, so x, y, z are relative to the parent; a label at (0,
		// 0, -0.1) under a button at (-1.8, 4.4, -1) ends up at (-1.8, 4.4, -1.1).
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static Texture2D Texture(string name)
	{
		Texture2D texture = new Texture2D();
		texture.name = name;
		return texture;
	}

	// An object drawn with a blank texture of its own name.
	static GameObject Visible(string name, float x, float y, float z, float scale, GameObject parent = null)
	{
		GameObject go = Make(name, x, y, z, parent);
		go.transform.localScale = new Vector3(scale, scale, scale);
		// The texture carries the object's name, which Program.Show prints in brackets.
		go.AddComponent<Renderer>().material.mainTexture = Texture(name);
		return go;
	}

	static TextMesh Text(string name, string text, float x, float y, float z, GameObject parent = null)
	{
		GameObject go = Make(name, x, y, z, parent);
		go.AddComponent<Renderer>();
		TextMesh mesh = go.AddComponent<TextMesh>();
		mesh.text = text;
		return mesh;
	}

	static GameObject Button(string name, float x, float y, GameObject parent = null, string normal = null, string pressed = null)
	{
		// At z -1 the button sits in front of the background at z 1, as seen from the camera at z
		// -10.
		GameObject go = Visible(name, x, y, -1, 1, parent);
		go.tag = "Button";
		go.AddComponent<BoxCollider>();
		ButtonState state = go.AddComponent<ButtonState>();
		// State 1 uses the normal texture, state 2 the pressed one; SoundButton passes SoundOff
		// and SoundOn, while other buttons default to their own name and name plus "Pressed".
		state.m_texture1 = go.renderer.material.mainTexture = Texture(normal ?? name);
		state.m_texture2 = Texture(pressed ?? name + "Pressed");
		return go;
	}

	static T Controller<T>(string tag) where T : MonoBehaviour, new()
	{
		// The object is named after the controller type and tagged so FindGameObjectWithTag can
		// find it.
		GameObject go = Make(typeof(T).Name, 0, 0, 0);
		go.tag = tag;
		return Clips(go.AddComponent<T>());
	}

	// Every AudioClip field gets a placeholder clip named after the field.
	static T Clips<T>(T component) where T : Component
	{
		// GetFields with no flags returns public fields only, so private AudioClip fields stay
		// unset.
		foreach (FieldInfo field in typeof(T).GetFields())
		{
			if (field.FieldType == typeof(AudioClip))
			{
				AudioClip clip = new AudioClip();
				// The first two characters of the field name are dropped, so a field m_click gets
				// a clip named click.
				clip.name = field.Name.Substring(2);
				field.SetValue(component, clip);
			}
		}
		return component;
	}

	// The camera, and a box behind everything that takes taps on empty space.
	static void View(float y)
	{
		// With the camera's default orthographicSize of 8, the view is 16 units tall and 8 * 480 /
		// 800 * 2 = 9.6 wide, the size given to the background below.
		GameObject camera = Make("Camera", 0, y, -10);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		GameObject background = Make("Background", 0, y, 1);
		background.transform.localScale = new Vector3(9.6f, 16, 0.1f);
		background.AddComponent<BoxCollider>();
	}

	// A prefab drawn in front of the scene, with a panel that takes the taps it covers.
	static GameObject Overlay(string name, params string[] buttons)
	{
		GameObject go = Visible(name, 0, 0, -5, 1);
		// The panel covers the whole 9.6 by 16 view at z -5, in front of the scene's buttons at z
		// -1.
		go.transform.localScale = new Vector3(9.6f, 16, 0.1f);
		go.AddComponent<BoxCollider>();
		// Buttons are children of the panel, so they travel with the prefab; they sit 1.5 apart
		// from y 3 down: 3, 1.5, 0.
		for (int i = 0; i < buttons.Length; i++)
			Button(buttons[i], 0, 3 - 1.5f * i, go);
		Player.MakePrefab(go);
		return go;
	}

	static T Overlay<T>(string name, params string[] buttons) where T : MonoBehaviour, new()
	{
		return Clips(Overlay(name, buttons).AddComponent<T>());
	}

	static void Ads()
	{
		GameObject ads = Make("TGCustomAds", 0, 0, 0);
		ads.tag = "TGCustomAds";
		// The interval count is only stored; GetFullScreenIntervalCount hands it back to the game.
		ads.AddComponent<TGCustomAds>().m_fullScreenIntervalCount = 3;
	}

	static void Menu()
	{
		View(0);
		MenuController menu = Controller<MenuController>("MenuController");
		menu.gameObject.AddComponent<AudioSource>();
		string[] names = { "PlayButton", "HelpButton", "LeaderboardButton", "ShareButton", "RateButton", "MoreFreeAppsButton" };
		for (int i = 0; i < names.Length; i++)
			Button(names[i], 0, 4 - 1.5f * i);
		menu.m_soundButton = Button("SoundButton", 3, -6, null, "SoundOff", "SoundOn");
		menu.m_adsBar = Visible("AdsBar", 0, -7.2f, -1, 1);
		// The bar starts inactive, so tag searches skip it and its child AdsBarButton until it is
		// activated.
		menu.m_adsBar.SetActive(false);
		menu.m_adsBarController = menu.m_adsBar.AddComponent<TGAdsBarController>();
		Button("AdsBarButton", 0, 0, menu.m_adsBar);
		Ads();
		menu.m_helpScreenPrefab = Overlay<HelpScreenController>("HelpScreen", "CloseButton").gameObject;
		menu.m_loadingScreenPrefab = Overlay<LoadingScreenController>("LoadingScreen").gameObject;
		menu.m_ratingScreenPrefab = Overlay("RatingScreen");
	}

	static void LevelSelection()
	{
		View(0);
		LevelsController levels = Controller<LevelsController>("LevelsController");
		levels.m_completedImage = Texture("completed");
		levels.m_incompleteImage = Texture("incomplete");
		levels.m_lockedImage = Texture("locked");
		// Two pages of 24 level buttons each, one page per group.
		levels.m_levelImages = new GameObject[2];
		for (int g = 0; g < 2; g++)
		{
			GameObject group = Make("LevelsGroup" + (g + 1), 0, 0, 0);
			Animation slide = group.AddComponent<Animation>();
			// Animation.Play moves the group to the clip's end point: sliding left sends it to x
			// -7, off the 9.6-wide view, and both slide-from clips bring it back to the origin.
			slide.m_clips["SlideLeftAnimation"] = new Vector3(-7, 0, 0);
			slide.m_clips["SlideRightAnimation"] = new Vector3(7, 0, 0);
			slide.m_clips["SlideFromLeftAnimation"] = slide.m_clips["SlideFromRightAnimation"] = Vector3.zero;
			for (int i = 0; i < 24; i++)
			{
				// Four columns and six rows, 1.2 apart; button 6 (i = 5) is column 1, row 1, at
				// (-0.6, 3.2).
				GameObject button = Button("Button" + (i + 1), -1.8f + 1.2f * (i % 4), 4.4f - 1.2f * (i / 4), group);
				LevelButton label = button.AddComponent<LevelButton>();
				// The label is named Label1 because Program.Show prints that child's text on its
				// button's line.
				label.m_label1 = Text("Label1", "", 0, 0, -0.1f, button);
				label.m_label2 = Text("Label2", "", 0, 0, -0.2f, button);
			}
			Text("LevelsGroupTitle", "", 0, 6, 0, group);
			levels.m_levelImages[g] = group;
		}
		Button("BackButton", -3, -6);
		Button("PreviousButton", 0, -6);
		Button("NextButton", 3, -6);
		levels.m_lockedScreenPrefab = Overlay<LockedInfoScreenController>("LockedScreen").gameObject;
		levels.m_loadingScreenPrefab = Overlay<LoadingScreenController>("LoadingScreen").gameObject;
	}

	static GameObject Bubble(int type, float x, float y, float scale)
	{
		// Type 101 is the bomb; types 0 to 4 are named Bubble0 to Bubble4.
		GameObject go = Visible(type == 101 ? "Bomb" : "Bubble" + type, x, y, 0, scale);
		go.tag = "Bubble";
		go.AddComponent<SphereCollider>();
		go.AddComponent<Rigidbody>().isKinematic = true;
		Bubble bubble = go.AddComponent<Bubble>();
		bubble.m_type = type;
		bubble.m_debugTMs = new TextMesh[0];
		return go;
	}

	// GamePlay, or the level editor's grid with one loose bubble of each colour to drag onto it.
	static void Game(bool editor)
	{
		// In the editor, the camera and background sit 2 units higher.
		View(editor ? 2 : 0);
		GameController game = Controller<GameController>("GameController");
		game.gameObject.AddComponent<AudioSource>();
		game.m_bCreate = editor;
		game.m_levelTM = Text("LevelText", "", -2.5f, 7.4f, -1);
		game.m_ratingScreenPrefab = Overlay("RatingScreen");
		if (editor)
		{
			game.m_xDistance = game.m_yDistance = 0.5f;
			game.m_xStart = -1.5f;
			game.m_xEnd = 1.75f;
			game.m_xStart2 = -1.75f;
			game.m_xEnd2 = 2;
			game.m_tileContainer = Make("Tiles", 0, 0, 0);
			game.m_tilePrefab = Visible("Tile", 0, 0, 0, 0.45f);
			Player.MakePrefab(game.m_tilePrefab);
			// These five loose bubbles are plain scene objects, not prefabs, at x -1.2 to 1.2 and
			// y -2.
			for (int t = 0; t < 5; t++)
				Bubble(t, -1.2f + 0.6f * t, -2, 0.45f);
			// The editor scene gets no walls, top bar, pause screen or ads.
			return;
		}
		game.m_xDistance = 1;
		game.m_yDistance = 0.9f;
		game.m_xStart = -3.5f;
		game.m_xEnd = 4;
		game.m_xStart2 = -3;
		game.m_xEnd2 = 3.5f;
		game.m_yBottomLimit = -3.6f;
		game.m_newBubblePosition = new Vector3(0, -6, 0);
		game.m_durationToMoveLevelDown = 10;
		game.m_bubbleContainer = Make("Bubbles", 0, 0, 0);
		game.m_bubblePrefabs = new GameObject[5];
		for (int t = 0; t < 5; t++)
			Player.MakePrefab(game.m_bubblePrefabs[t] = Bubble(t, 0, 0, 0.9f));
		Player.MakePrefab(game.m_bombPrefab = Bubble(101, 0, 0, 0.9f));
		game.m_bubblePrefab = game.m_bubblePrefabs[0];
		foreach (float x in new float[] { -4.5f, 4.5f })
		{
			// The walls are 1 wide and centred at x -4.5 and 4.5, so their inner faces are at -4
			// and 4.
			GameObject wall = Make(x < 0 ? "LeftWall" : "RightWall", x, 0, 0);
			wall.transform.localScale = new Vector3(1, 16, 1);
			wall.AddComponent<BoxCollider>();
		}
		game.m_topBar = Visible("TopBar", 0, 7, 0, 1);
		game.m_topBar.transform.localScale = new Vector3(8, 0.2f, 1);
		// The trigger shares the bar's place but is 1 unit tall, and is tagged so the game can
		// find it.
		game.m_topBarTrigger = Make("TopEndTrigger", 0, 7, 0);
		game.m_topBarTrigger.tag = "TopEndTrigger";
		game.m_topBarTrigger.transform.localScale = new Vector3(8, 1, 1);
		game.m_topBarTrigger.AddComponent<BoxCollider>();
		Button("PauseButton", 4, 7.4f);
		game.m_DancingCharcater = Visible("DancingCharacter", -3, -6.5f, 0, 1);
		// Both characters share one spot; only the dancing one is active at start.
		game.m_CryingCharcater = Visible("CryingCharacter", -3, -6.5f, 0, 1);
		game.m_CryingCharcater.SetActive(false);
		Player.MakePrefab(game.m_farewell = Visible("Farewell", 0, 0, -2, 1));
		Player.MakePrefab(game.m_sparklePrefab = Visible("Sparkle", 0, 0, -1, 1));
		game.m_contactPointSphereLeft = Make("ContactPointLeft", 0, 0, 0);
		game.m_contactPointSphereRight = Make("ContactPointRight", 0, 0, 0);
		game.m_contactPointSphereMiddle = Make("ContactPointMiddle", 0, 0, 0);
		game.m_hitPointSphere = Make("HitPoint", 0, 0, 0);
		Ads();
		PauseScreenController pause = Overlay<PauseScreenController>("PauseScreen", "ContinueButton", "MenuButton");
		pause.m_soundButton = Button("SoundButton", 0, -3, pause.gameObject, "SoundOff", "SoundOn");
		game.m_pauseScreenPrefab = pause.gameObject;
		game.m_levelFailedScreenPrefab = LevelStatus("LevelFailedScreen", "ReplayButton", "MenuButton", "RateButton", "ShareButton");
		game.m_levelCompletedScreenPrefab = LevelStatus("LevelCompletedScreen", "NextButton", "ReplayButton", "MenuButton", "RateButton", "ShareButton");
	}

	static GameObject LevelStatus(string name, params string[] buttons)
	{
		// A status screen is an overlay that also gets its own level text at y 5.
		LevelStatusScreenController status = Overlay<LevelStatusScreenController>(name, buttons);
		status.m_levelTM = Text("LevelText", "", 0, 5, -1, status.gameObject);
		return status.gameObject;
	}

	static void Leaderboard()
	{
		View(0);
		// "Untagged" is the tag every GameObject starts with.
		LeaderboardController board = Controller<LeaderboardController>("Untagged");
		board.m_title = Text("Title", "Top Scores", 0, 6.5f, 0);
		// Ten rows 0.8 apart, from y 5 down to y -2.2, with names on the left and scores on the
		// right.
		for (int i = 0; i < 10; i++)
		{
			board.m_names[i] = Text("Name" + (i + 1), "", -1.5f, 5 - 0.8f * i, 0);
			board.m_scores[i] = Text("Score" + (i + 1), "", 2.5f, 5 - 0.8f * i, 0);
		}
		Button("ReplayButton", -1.5f, -4.5f);
		Button("MenuButton", 1.5f, -4.5f);
		Button("ShareButton", -2.5f, -6.5f);
		Button("RateButton", 0, -6.5f);
		Button("GlobalScoresButton", 2.5f, -6.5f);
	}
}
