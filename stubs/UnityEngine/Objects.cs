// Stand-in for the Unity engine (UnityEngine): objects, game objects, components, transforms and
// behaviours. Scene state and the frame loop live in Player.cs.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_destroyed;
		private string m_name;

		public virtual string name { get { return m_name; } set { m_name = value; } }

		// A destroyed object compares equal to null and tests false, as in Unity.
		private static bool IsNull(Object o) { return (object)o == null || o.m_destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject clone = Player.Clone((GameObject)original);
			clone.name = original.name + "(Clone)";
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			return clone;
		}

		// The object goes at the end of the frame, or once delay seconds have passed.
		public static void DestroyObject(Object obj, float delay = 0)
		{
			Player.s_destroys.Add(new KeyValuePair<GameObject, float>((GameObject)obj, Time.time + delay));
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		internal bool m_active = true;
		internal bool m_prefab;
		internal List<Component> m_components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			AddComponent<Transform>();
			Player.s_objects.Add(this);
		}

		public Transform transform { get { return (Transform)m_components[0]; } }
		public bool activeSelf { get { return m_active; } }
		internal bool activeInHierarchy { get { return m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		internal bool IsPrefab { get { return m_prefab || (transform.parent != null && transform.parent.gameObject.IsPrefab); } }
		internal bool InScene { get { return !m_destroyed && !IsPrefab && activeInHierarchy; } }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		public void SetActive(bool value)
		{
			m_active = value;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in m_components)
				if (c is T)
					return (T)c;
			return null;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(System.Type type)
		{
			Component c = (Component)System.Activator.CreateInstance(type);
			c.gameObject = this;
			m_components.Add(c);
			if (c is MonoBehaviour)
				Player.s_behaviours.Add((MonoBehaviour)c);
			return c;
		}

		// Calls the named method on every behaviour of this object that has it.
		public void SendMessage(string methodName)
		{
			foreach (Component c in m_components.ToArray())
				if (c is MonoBehaviour)
					((MonoBehaviour)c).Call(methodName);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] found = FindGameObjectsWithTag(tag);
			return found.Length > 0 ? found[0] : null;
		}

		// Active objects of the scene only; prefabs are not found.
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Player.s_objects.FindAll(o => o.tag == tag && o.InScene).ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } }
		public Transform transform { get { return gameObject.transform; } }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}
	}

	// Positions only: a child's position is its parent's position plus its localPosition; rotation
	// and scale are kept but do not turn or scale the children.
	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);
		private Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();

		public Vector3 position
		{
			get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
			set { localPosition = m_parent == null ? value : value - m_parent.position; }
		}

		// The object keeps its place in the world, as in Unity.
		public Transform parent
		{
			get { return m_parent; }
			set
			{
				Vector3 world = position;
				if (m_parent != null)
					m_parent.m_children.Remove(this);
				m_parent = value;
				if (m_parent != null)
					m_parent.m_children.Add(this);
				position = world;
			}
		}

		public Transform FindChild(string name)
		{
			return m_children.Find(c => c.name == name);
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool m_started;

		// Runs the method by name after delay seconds.
		public void Invoke(string methodName, float delay)
		{
			Player.s_invokes.Add(new Player.Invocation { m_owner = this, m_method = methodName, m_time = Time.time + delay });
		}

		// Runs the named IEnumerator method up to its first yield now, then on later frames.
		public void StartCoroutine(string methodName)
		{
			MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			Player.Routine routine = new Player.Routine { m_owner = this, m_enumerator = (System.Collections.IEnumerator)method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null) };
			Player.s_routines.Add(routine);
			Player.Advance(routine);
		}

		internal void Call(string methodName)
		{
			MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
			if (method == null)
				return;
			// As in Unity, an exception is logged and the frame goes on.
			try
			{
				method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
			catch (System.Exception e)
			{
				Debug.Log(e.GetType().Name + " in " + GetType().Name + "." + methodName + ": " + e.Message);
			}
		}
	}
}
