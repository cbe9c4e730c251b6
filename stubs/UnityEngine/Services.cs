// Stand-in for the Unity engine (UnityEngine): time, input, application, resources, log, the
// on-screen keyboard and ray casts, all fed by the player (Player.cs).
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get { return Player.s_frame / Player.FramesPerSecond; } }
		public static float deltaTime { get { return 1 / Player.FramesPerSecond; } }
	}

	// Mouse and keys only: this player has no touch screen.
	public static class Input
	{
		public static Vector3 mousePosition { get { return Player.s_mousePosition; } }
		public static int touchCount { get { return 0; } }

		public static Touch GetTouch(int index)
		{
			throw new System.ArgumentOutOfRangeException("index");
		}

		public static bool GetKeyDown(KeyCode key) { return Player.s_keyDown == key; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && Player.s_mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && Player.s_mouseUp; }
	}

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static string loadedLevelName { get; internal set; }
		public static string persistentDataPath { get; internal set; }

		// The scene is loaded at the end of the frame.
		public static void LoadLevel(string name)
		{
			Player.s_pendingScene = name;
		}
	}

	public static class Resources
	{
		// Reads Resources/<path>.txt beside the program; null when there is none.
		public static Object Load(string path, System.Type type)
		{
			string file = Path.Combine(System.AppContext.BaseDirectory, "Resources", path + ".txt");
			if (!File.Exists(file))
				return null;
			TextAsset asset = new TextAsset();
			asset.name = path;
			asset.text = File.ReadAllText(file);
			return asset;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Player.Log.Add("" + message);
			System.Console.WriteLine(message);
		}
	}

	public class TouchScreenKeyboard
	{
		public string text;
		public bool done { get; internal set; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type)
		{
			TouchScreenKeyboard keyboard = new TouchScreenKeyboard();
			keyboard.text = text;
			Player.s_keyboard = keyboard;
			return keyboard;
		}
	}

	public static class Physics
	{
		// The nearest collider of an active scene object along the ray; one that holds the ray's
		// origin is not hit.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (GameObject go in Player.s_objects)
			{
				if (!go.InScene)
					continue;
				foreach (Component c in go.m_components)
				{
					float d;
					Vector3 normal;
					if (c is Collider && ((Collider)c).Intersect(ray, out d, out normal) && d <= distance && (!found || d < hitInfo.distance))
					{
						found = true;
						hitInfo.distance = d;
						hitInfo.normal = normal;
						hitInfo.point = ray.origin + ray.direction * d;
						hitInfo.collider = (Collider)c;
					}
				}
			}
			return found;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, distance);
		}
	}
}
