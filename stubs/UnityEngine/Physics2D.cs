// Stand-in for UnityEngine.Physics2D and its small types (LayerMask, RaycastHit2D, Collision2D, ContactPoint2D,
// ForceMode2D, RigidbodyInterpolation2D, PhysicsMaterial2D): queries answered from the live circle and box colliders.
using System;

namespace UnityEngine
{
	public enum ForceMode2D
	{
		Force = 0,
		Impulse = 1,
	}

	public enum RigidbodyInterpolation2D
	{
		None = 0,
		Interpolate = 1,
	}

	public partial class PhysicsMaterial2D : Object
	{
	}

	public partial struct LayerMask
	{
		// The project's layer settings: Unity's built-in layers and the game's own (LayerDefines) from 8 on.
		static readonly string[] s_names = new string[32]
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Player", "Level", "Death", "GrabNode", "Collectible", "PrizeRender", "GrabHandle", "Bounds",
			"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		};

		/// <summary>
		/// Names resolve against the fixed table above in this stub, while Unity reads the
		/// project's layer settings; an unknown or empty name gives -1 in both.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
				return -1;
			return Array.IndexOf(s_names, layerName);
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer != -1)
					mask |= 1 << layer;
			}
			return mask;
		}
	}

	public partial struct ContactPoint2D
	{
		public Vector2 point { get; internal set; }
		public Vector2 normal { get; internal set; }
	}

	/// <summary>What a collision message hands over: the other collider as seen from one side of the pair.</summary>
	public partial class Collision2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 relativeVelocity { get; internal set; }
		public ContactPoint2D[] contacts { get; internal set; }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
	}

	public partial struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public Vector2 normal { get; internal set; }
		public float distance { get; internal set; }

	}

	public static partial class Physics2D
	{
		const int DEFAULT_RAYCAST_LAYERS = ~(1 << 2);

		public static Vector2 gravity = new Vector2(0f, -9.81f);

		// Bit b of s_ignore[a] set: layers a and b do not collide.
		static readonly int[] s_ignore = new int[32];

		public static void IgnoreLayerCollision(int layer1, int layer2)
		{
			IgnoreLayerCollision(layer1, layer2, true);
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
				throw new ArgumentOutOfRangeException("layer", "Layer numbers must be between 0 and 31.");
			if (ignore)
			{
				s_ignore[layer1] |= 1 << layer2;
				s_ignore[layer2] |= 1 << layer1;
			}
			else
			{
				s_ignore[layer1] &= ~(1 << layer2);
				s_ignore[layer2] &= ~(1 << layer1);
			}
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2)
		{
			return (s_ignore[layer1] & (1 << layer2)) != 0;
		}

		internal static void ResetSettings()
		{
			Array.Clear(s_ignore, 0, s_ignore.Length);
			gravity = new Vector2(0f, -9.81f);
		}

		static bool Queryable(Collider2D c, int layerMask)
		{
			return (layerMask & (1 << c.gameObject.layer)) != 0;
		}

		public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DEFAULT_RAYCAST_LAYERS)
		{
			Shape2D query = Shape2D.Circle(point, radius);
			int count = 0;
			foreach (Collider2D c in Collider2D.Live())
			{
				if (count >= results.Length)
					break;
				if (Queryable(c, layerMask) && Shape2D.Overlap(query, c.WorldShape(), out _, out _))
					results[count++] = c;
			}
			return count;
		}


		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DEFAULT_RAYCAST_LAYERS)
		{
			RaycastHit2D best = new RaycastHit2D();
			Vector2 dir = direction.normalized;
			if (dir == Vector2.zero)
				return best;
			float bestDist = float.PositiveInfinity;
			foreach (Collider2D c in Collider2D.Live())
			{
				if (!Queryable(c, layerMask))
					continue;
				Shape2D shape = c.WorldShape();
				float t;
				Vector2 normal;
				if (shape.Contains(origin))
				{
					// A ray starting inside a collider hits it at once, as Unity's default has it.
					t = 0f;
					normal = -dir;
				}
				else if (!shape.Ray(origin, dir, out t, out normal))
				{
					continue;
				}
				if (t <= distance && t < bestDist)
				{
					bestDist = t;
					best.collider = c;
					best.distance = t;
					best.point = origin + dir * t;
					best.normal = normal;
				}
			}
			return best;
		}
	}
}
