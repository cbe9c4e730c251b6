// Stand-in for the Unity engine (UnityEngine): the components and assets the game's scripts use.
// Nothing is drawn, played or simulated; each component keeps the values set on it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture2D : Object
	{
	}

	public class AudioClip : Object
	{
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public class Material
	{
		public Color color = new Color(1, 1, 1, 1);
		public Texture2D mainTexture;

		public Material()
		{
		}

		public Material(Material source)
		{
			color = source.color;
			mainTexture = source.mainTexture;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();

		// The box of the transform's position and scale.
		public Bounds bounds { get { return new Bounds(transform.position, transform.localScale); } }
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	// Keeps its values; no physics is simulated.
	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity;
		public Vector3 velocity;

		public void AddForce(Vector3 force)
		{
		}
	}

	public class AudioSource : Component
	{
		public bool isPlaying;

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			Debug.Log("PlayClipAtPoint " + clip.name);
		}
	}

	// Play(name) moves the object to the end position of the clip of that name.
	public class Animation : Component
	{
		public Dictionary<string, Vector3> m_clips = new Dictionary<string, Vector3>();

		public void Play(string clipName)
		{
			transform.position = m_clips[clipName];
		}
	}

	public abstract class Collider : Component
	{
		// The distance along the ray to the surface and the surface normal there; false when the ray
		// misses or starts inside.
		internal abstract bool Intersect(Ray ray, out float distance, out Vector3 normal);
	}

	// An axis-aligned box: the transform's position and scale.
	public class BoxCollider : Collider
	{
		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0;
			normal = Vector3.zero;
			Bounds box = new Bounds(transform.position, transform.localScale);
			if (box.Contains(ray.origin))
				return false;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
			float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] c = { box.center.x, box.center.y, box.center.z };
			float[] e = { box.extents.x, box.extents.y, box.extents.z };
			float near = float.MinValue, far = float.MaxValue;
			int axis = 0;
			for (int i = 0; i < 3; i++)
			{
				if (d[i] == 0)
				{
					if (System.Math.Abs(o[i] - c[i]) > e[i])
						return false;
					continue;
				}
				float t1 = (c[i] - e[i] - o[i]) / d[i];
				float t2 = (c[i] + e[i] - o[i]) / d[i];
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > near) { near = t1; axis = i; }
				if (t2 < far) far = t2;
			}
			if (near > far || near < 0)
				return false;
			float[] n = new float[3];
			n[axis] = d[axis] > 0 ? -1 : 1;
			normal = new Vector3(n[0], n[1], n[2]);
			distance = near;
			return true;
		}
	}

	// A sphere around the transform's position, its diameter the largest scale.
	public class SphereCollider : Collider
	{
		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0;
			normal = Vector3.zero;
			Vector3 s = transform.localScale;
			float radius = System.Math.Max(Mathf.Abs(s.x), System.Math.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))) / 2;
			Vector3 toOrigin = ray.origin - transform.position;
			float c = Vector3.Dot(toOrigin, toOrigin) - radius * radius;
			if (c <= 0)
				return false;
			float b = Vector3.Dot(toOrigin, ray.direction);
			float discriminant = b * b - c;
			if (b > 0 || discriminant < 0)
				return false;
			distance = -b - (float)System.Math.Sqrt(discriminant);
			normal = (ray.origin + ray.direction * distance - transform.position).normalized;
			return true;
		}
	}

	// An orthographic camera looking along +z over a 480 x 800 pixel screen.
	public class Camera : Component
	{
		public float orthographicSize = 8;
		internal const float Width = 480, Height = 800;

		public static Camera main
		{
			get
			{
				GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
				return go == null ? null : go.GetComponent<Camera>();
			}
		}

		private float HalfWidth { get { return orthographicSize * Width / Height; } }

		public Vector3 ScreenToWorldPoint(Vector3 screen)
		{
			Vector3 p = transform.position;
			return new Vector3(p.x + (screen.x / Width * 2 - 1) * HalfWidth, p.y + (screen.y / Height * 2 - 1) * orthographicSize, p.z + screen.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Vector3 p = transform.position;
			return new Vector3(((world.x - p.x) / HalfWidth + 1) / 2 * Width, ((world.y - p.y) / orthographicSize + 1) / 2 * Height, world.z - p.z);
		}

		public Ray ScreenPointToRay(Vector3 screen)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0));
			return new Ray(origin, Vector3.forward);
		}
	}
}
