// Stand-in for the Unity engine (UnityEngine), not the engine itself: the value types that the
// game's scripts use, with Unity's names and meanings.
namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x; this.y = y; this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

		public float magnitude { get { return (float)System.Math.Sqrt(Dot(this, this)); } }

		public Vector3 normalized
		{
			get
			{
				float m = magnitude;
				return m > 1e-5f ? this / m : zero;
			}
		}

		public void Normalize()
		{
			this = normalized;
		}

		public static float Dot(Vector3 a, Vector3 b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public static Vector3 Reflect(Vector3 inDirection, Vector3 inNormal)
		{
			return inDirection - 2f * Dot(inDirection, inNormal) * inNormal;
		}

		// t is clamped to 0 ... 1
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = t < 0 ? 0 : (t > 1 ? 1 : t);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

		// equal when closer than 1e-5, as in Unity
		public static bool operator ==(Vector3 a, Vector3 b) { return Dot(a - b, a - b) < 1e-10f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		public override bool Equals(object other) { return other is Vector3 && this == (Vector3)other; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }

		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }

		/// <summary>
		/// Writes up to two decimals and drops trailing zeros, so (1, 0.5, 0); Unity writes a fixed
		/// count of decimals.
		/// </summary>
		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", x, y, z);
		}
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public static Quaternion identity { get { Quaternion q = new Quaternion(); q.w = 1; return q; } }
	}

	/// <summary>
	/// Rect has no fields or members in this stub, unlike Unity's, which holds x, y, width and
	/// height.
	/// </summary>
	public struct Rect
	{
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r; this.g = g; this.b = b; this.a = a;
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center; this.size = size;
		}

		/// <summary>
		/// Takes the absolute size before halving, so a negative size gives positive extents;
		/// Unity's Bounds keeps the sign.
		/// </summary>
		public Vector3 extents { get { return new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)) / 2; } }

		// points on the edge are inside
		public bool Contains(Vector3 point)
		{
			Vector3 e = extents;
			return Mathf.Abs(point.x - center.x) <= e.x && Mathf.Abs(point.y - center.y) <= e.y && Mathf.Abs(point.z - center.z) <= e.z;
		}
	}

	public struct ContactPoint
	{
		public Vector3 point;
	}

	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts;
	}

	public static class Mathf
	{
		public static float Abs(float f) { return System.Math.Abs(f); }

		public static float Lerp(float a, float b, float t)
		{
			t = t < 0 ? 0 : (t > 1 ? 1 : t);
			return a + (b - a) * t;
		}
	}

	/// <summary>
	/// Four keys numbered 0 to 3 here; Unity's KeyCode has many more, with other numbers, such as
	/// 27 for Escape.
	/// </summary>
	public enum KeyCode { None, Escape, Menu, Home }

	public enum TouchPhase { Began, Moved, Ended, Canceled }

	public enum RuntimePlatform { LinuxPlayer, IPhonePlayer, Android, WP8Player }

	public enum TouchScreenKeyboardType { Default }

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	public class WaitForSeconds
	{
		internal float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}
}
