// Stand-in for the Unity engine (UnityEngine): the player's side, which the example program and the
// tests drive. It holds the scene's objects, builds scenes by name, runs frames (1/30 s each) and
// feeds the mouse, keys and on-screen keyboard. Unity's own player has no such class.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Player
	{
		internal const float FramesPerSecond = 30f;

		internal class Invocation
		{
			public MonoBehaviour m_owner;
			public string m_method;
			public float m_time;
		}

		internal class Routine
		{
			public MonoBehaviour m_owner;
			public System.Collections.IEnumerator m_enumerator;
			public int m_frame;
			public float m_time;
		}

		// Builders of the scenes by name; each makes the scene's objects and prefabs.
		public static Dictionary<string, System.Action> Scenes = new Dictionary<string, System.Action>();
		// Every Debug.Log line so far.
		public static List<string> Log = new List<string>();

		internal static List<GameObject> s_objects = new List<GameObject>();
		internal static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static List<Invocation> s_invokes = new List<Invocation>();
		internal static List<Routine> s_routines = new List<Routine>();
		internal static List<KeyValuePair<GameObject, float>> s_destroys = new List<KeyValuePair<GameObject, float>>();
		internal static int s_frame;
		internal static Vector3 s_mousePosition;
		internal static bool s_mouseDown, s_mouseUp;
		internal static KeyCode s_keyDown;
		internal static TouchScreenKeyboard s_keyboard;
		internal static string s_pendingScene;

		// Starts afresh, with saved data kept in dataPath.
		public static void Begin(string dataPath)
		{
			Unload();
			s_frame = 0;
			s_keyboard = null;
			Log.Clear();
			Application.persistentDataPath = dataPath;
		}

		// The active objects of the scene, in the order they were made.
		public static List<GameObject> Objects
		{
			get { return s_objects.FindAll(o => o.InScene); }
		}

		public static TouchScreenKeyboard Keyboard { get { return s_keyboard; } }

		// Unloads the scene (OnDisable on its behaviours) and builds the named one.
		public static void LoadScene(string name)
		{
			Unload();
			Application.loadedLevelName = name;
			System.Console.WriteLine("[" + name + "]");
			Scenes[name]();
		}

		private static void Unload()
		{
			foreach (GameObject go in s_objects.ToArray())
				if (go.transform.parent == null)
					DestroyNow(go);
			s_objects.Clear();
			s_behaviours.Clear();
			s_invokes.Clear();
			s_routines.Clear();
			s_destroys.Clear();
			s_pendingScene = null;
			s_mouseDown = s_mouseUp = false;
			s_keyDown = KeyCode.None;
		}

		// Keeps the object and its children out of the scene until a copy is instantiated.
		public static void MakePrefab(GameObject go)
		{
			go.m_prefab = true;
		}

		public static void Press(Vector3 screenPoint) { s_mousePosition = screenPoint; s_mouseDown = true; }
		public static void Move(Vector3 screenPoint) { s_mousePosition = screenPoint; }
		public static void Release(Vector3 screenPoint) { s_mousePosition = screenPoint; s_mouseUp = true; }
		public static void Key(KeyCode key) { s_keyDown = key; }

		// The last opened keyboard gets the text and reports done.
		public static void Type(string text)
		{
			s_keyboard.text = text;
			s_keyboard.done = true;
		}

		public static void Quit()
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
				if (b.gameObject.InScene)
					b.Call("OnApplicationQuit");
		}

		// One frame: Start for new behaviours, Update, then due invokes and coroutines, delayed
		// destroys and a pending scene load.
		public static void Step()
		{
			s_frame++;
			for (int i = 0; i < s_behaviours.Count; i++)
			{
				MonoBehaviour b = s_behaviours[i];
				if (!b.m_started && b.gameObject.InScene)
				{
					b.m_started = true;
					b.Call("Start");
				}
			}
			foreach (MonoBehaviour b in s_behaviours.ToArray())
				if (b.m_started && b.gameObject.InScene)
					b.Call("Update");
			s_mouseDown = s_mouseUp = false;
			s_keyDown = KeyCode.None;

			foreach (Invocation invocation in s_invokes.ToArray())
			{
				if (invocation.m_time > Time.time)
					continue;
				s_invokes.Remove(invocation);
				if (!invocation.m_owner.gameObject.m_destroyed)
					invocation.m_owner.Call(invocation.m_method);
			}
			foreach (Routine routine in s_routines.ToArray())
			{
				if (routine.m_owner.gameObject.m_destroyed)
					s_routines.Remove(routine);
				else if (s_frame >= routine.m_frame && Time.time >= routine.m_time)
					Advance(routine);
			}
			foreach (KeyValuePair<GameObject, float> destroy in s_destroys.ToArray())
			{
				if (destroy.Value > Time.time)
					continue;
				s_destroys.Remove(destroy);
				DestroyNow(destroy.Key);
			}
			if (s_pendingScene != null)
				LoadScene(s_pendingScene);
		}

		// Runs a coroutine to its next yield: null waits a frame, WaitForSeconds its time.
		internal static void Advance(Routine routine)
		{
			if (!routine.m_enumerator.MoveNext())
			{
				s_routines.Remove(routine);
				return;
			}
			WaitForSeconds wait = routine.m_enumerator.Current as WaitForSeconds;
			routine.m_frame = s_frame + 1;
			routine.m_time = wait == null ? 0 : Time.time + wait.m_seconds;
		}

		private static void DestroyNow(GameObject go)
		{
			if (go.m_destroyed)
				return;
			foreach (Transform child in go.transform.m_children.ToArray())
				DestroyNow(child.gameObject);
			bool wasInScene = go.InScene;
			foreach (Component c in go.m_components)
			{
				if (c is MonoBehaviour && wasInScene)
					((MonoBehaviour)c).Call("OnDisable");
				c.m_destroyed = true;
				s_behaviours.Remove(c as MonoBehaviour);
			}
			go.m_destroyed = true;
			s_objects.Remove(go);
		}

		// Copies the object, its children and their components; a field that named an object or
		// component inside the original names its copy.
		internal static GameObject Clone(GameObject original)
		{
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(original, null, copies);
			foreach (KeyValuePair<Object, Object> pair in copies)
			{
				if (!(pair.Key is Component) || pair.Key is Transform)
					continue;
				foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					if (field.DeclaringType == typeof(Component))
						continue;
					object value = field.GetValue(pair.Key);
					System.Array array = value as System.Array;
					if (array != null && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
					{
						array = (System.Array)array.Clone();
						for (int i = 0; i < array.Length; i++)
							array.SetValue(CopyOf((Object)array.GetValue(i), copies), i);
						value = array;
					}
					else if (value is Object)
						value = CopyOf((Object)value, copies);
					field.SetValue(pair.Value, value);
				}
				Renderer renderer = pair.Value as Renderer;
				if (renderer != null)
					renderer.material = new Material(renderer.material);
			}
			return clone;
		}

		private static Object CopyOf(Object original, Dictionary<Object, Object> copies)
		{
			Object copy;
			return (object)original != null && copies.TryGetValue(original, out copy) ? copy : original;
		}

		private static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> copies)
		{
			GameObject go = new GameObject(original.name);
			go.tag = original.tag;
			go.m_active = original.m_active;
			go.transform.parent = parent;
			go.transform.localPosition = original.transform.localPosition;
			go.transform.rotation = original.transform.rotation;
			go.transform.localScale = original.transform.localScale;
			copies[original] = go;
			copies[original.transform] = go.transform;
			for (int i = 1; i < original.m_components.Count; i++)
				copies[original.m_components[i]] = go.AddComponent(original.m_components[i].GetType());
			foreach (Transform child in original.transform.m_children)
				CloneTree(child.gameObject, go.transform, copies);
			return go;
		}
	}
}
