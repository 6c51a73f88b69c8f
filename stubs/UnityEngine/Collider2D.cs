// Stand-in for UnityEngine.Collider2D, CircleCollider2D and BoxCollider2D: world shapes from the transform (position,
// rotation, scale) and offset, for the plain 2D physics of the stand-in (overlap tests, no contact solving).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Collider2D : Behaviour
	{
		static readonly List<Collider2D> s_all = new List<Collider2D>();
		static int s_nextId;

		internal readonly int m_id;

		public bool isTrigger;
		public Vector2 offset;
		public PhysicsMaterial2D sharedMaterial;

		public Collider2D()
		{
			m_id = ++s_nextId;
			s_all.Add(this);
		}

		public Rigidbody2D attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody2D body = t.GetComponent<Rigidbody2D>();
					if (body != null)
						return body;
				}
				return null;
			}
		}

		/// <summary>The enabled colliders on active scene objects, in creation order.</summary>
		internal static List<Collider2D> Live()
		{
			s_all.RemoveAll(c => c == null);
			List<Collider2D> live = new List<Collider2D>(s_all.Count);
			foreach (Collider2D c in s_all)
			{
				if (c.enabled && c.gameObject.activeInHierarchy)
					live.Add(c);
			}
			return live;
		}

		internal virtual Shape2D WorldShape() { return Shape2D.Circle(transform.position, 0f); }

		protected Vector2 WorldCenter()
		{
			return transform.TransformPoint(new Vector3(offset.x, offset.y, 0f));
		}
	}

	public partial class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal override Shape2D WorldShape()
		{
			Vector3 s = transform.lossyScale;
			return Shape2D.Circle(WorldCenter(), radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
		}
	}

	public partial class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		internal override Shape2D WorldShape()
		{
			Vector3 s = transform.lossyScale;
			float angle = transform.eulerAngles.z * Mathf.Deg2Rad;
			return Shape2D.Box(WorldCenter(), new Vector2(Math.Abs(size.x * s.x) * 0.5f, Math.Abs(size.y * s.y) * 0.5f), angle);
		}
	}

	/// <summary>A circle or an oriented box in world space, with the overlap, point and ray tests the stand-in needs.</summary>
	internal struct Shape2D
	{
		public bool isCircle;
		public Vector2 center;
		public float radius;
		public Vector2 axisX;
		public Vector2 axisY;
		public Vector2 half;

		public static Shape2D Circle(Vector2 center, float radius)
		{
			return new Shape2D { isCircle = true, center = center, radius = radius };
		}

		public static Shape2D Box(Vector2 center, Vector2 half, float angle)
		{
			float c = (float)Math.Cos(angle);
			float s = (float)Math.Sin(angle);
			return new Shape2D { center = center, half = half, axisX = new Vector2(c, s), axisY = new Vector2(-s, c) };
		}

		Vector2 ToLocal(Vector2 p)
		{
			Vector2 d = p - center;
			return new Vector2(Vector2.Dot(d, axisX), Vector2.Dot(d, axisY));
		}

		Vector2 ToWorld(Vector2 local)
		{
			return center + axisX * local.x + axisY * local.y;
		}

		public Vector2 ClosestPoint(Vector2 p)
		{
			if (isCircle)
			{
				Vector2 d = p - center;
				float m = d.magnitude;
				return m <= radius ? p : center + d / m * radius;
			}
			Vector2 l = ToLocal(p);
			return ToWorld(new Vector2(Mathf.Clamp(l.x, -half.x, half.x), Mathf.Clamp(l.y, -half.y, half.y)));
		}

		public bool Contains(Vector2 p)
		{
			if (isCircle)
				return (p - center).sqrMagnitude <= radius * radius;
			Vector2 l = ToLocal(p);
			return Math.Abs(l.x) <= half.x && Math.Abs(l.y) <= half.y;
		}

		/// <summary>Overlap of a and b; normal points from b towards a, point lies on b's surface.</summary>
		public static bool Overlap(Shape2D a, Shape2D b, out Vector2 normal, out Vector2 point)
		{
			if (a.isCircle && b.isCircle)
			{
				Vector2 d = a.center - b.center;
				float dist = d.magnitude;
				normal = dist > 1E-6f ? d / dist : Vector2.up;
				point = b.center + normal * b.radius;
				return dist < a.radius + b.radius;
			}
			if (a.isCircle)
				return CircleBox(a, b, out normal, out point);
			if (b.isCircle)
			{
				bool hit = CircleBox(b, a, out normal, out point);
				normal = -normal;
				point = b.ClosestPoint(point);
				return hit;
			}
			return BoxBox(a, b, out normal, out point);
		}

		static bool CircleBox(Shape2D circle, Shape2D box, out Vector2 normal, out Vector2 point)
		{
			Vector2 l = box.ToLocal(circle.center);
			Vector2 q = new Vector2(Mathf.Clamp(l.x, -box.half.x, box.half.x), Mathf.Clamp(l.y, -box.half.y, box.half.y));
			if (q == l)
			{
				// The centre is inside the box: push out along the nearest face.
				float dx = box.half.x - Math.Abs(l.x);
				float dy = box.half.y - Math.Abs(l.y);
				if (dx < dy)
				{
					q.x = l.x < 0f ? -box.half.x : box.half.x;
					normal = box.axisX * (l.x < 0f ? -1f : 1f);
				}
				else
				{
					q.y = l.y < 0f ? -box.half.y : box.half.y;
					normal = box.axisY * (l.y < 0f ? -1f : 1f);
				}
				point = box.ToWorld(q);
				return true;
			}
			point = box.ToWorld(q);
			Vector2 d = circle.center - point;
			float dist = d.magnitude;
			normal = dist > 1E-6f ? d / dist : Vector2.up;
			return dist < circle.radius;
		}

		static bool BoxBox(Shape2D a, Shape2D b, out Vector2 normal, out Vector2 point)
		{
			Vector2[] axes = { a.axisX, a.axisY, b.axisX, b.axisY };
			Vector2 d = a.center - b.center;
			float least = float.PositiveInfinity;
			normal = Vector2.up;
			foreach (Vector2 axis in axes)
			{
				float ra = a.half.x * Math.Abs(Vector2.Dot(a.axisX, axis)) + a.half.y * Math.Abs(Vector2.Dot(a.axisY, axis));
				float rb = b.half.x * Math.Abs(Vector2.Dot(b.axisX, axis)) + b.half.y * Math.Abs(Vector2.Dot(b.axisY, axis));
				float dist = Vector2.Dot(d, axis);
				float overlap = ra + rb - Math.Abs(dist);
				if (overlap <= 0f)
				{
					point = Vector2.zero;
					return false;
				}
				if (overlap < least)
				{
					least = overlap;
					normal = dist < 0f ? -axis : axis;
				}
			}
			point = b.ClosestPoint(a.center);
			return true;
		}

		/// <summary>First crossing of the ray (unit direction) into the shape from outside.</summary>
		public bool Ray(Vector2 origin, Vector2 dir, out float t, out Vector2 normal)
		{
			t = 0f;
			normal = Vector2.zero;
			if (isCircle)
			{
				Vector2 m = origin - center;
				float b = Vector2.Dot(m, dir);
				float c = m.sqrMagnitude - radius * radius;
				float disc = b * b - c;
				if (disc < 0f)
					return false;
				t = -b - (float)Math.Sqrt(disc);
				if (t < 0f)
					return false;
				normal = (origin + dir * t - center).normalized;
				return true;
			}
			Vector2 o = ToLocal(origin);
			Vector2 v = new Vector2(Vector2.Dot(dir, axisX), Vector2.Dot(dir, axisY));
			float tMin = 0f;
			float tMax = float.PositiveInfinity;
			Vector2 n = Vector2.zero;
			for (int i = 0; i < 2; i++)
			{
				float oi = o[i];
				float vi = v[i];
				float h = half[i];
				if (Math.Abs(vi) < 1E-8f)
				{
					if (Math.Abs(oi) > h)
						return false;
					continue;
				}
				float t1 = (-h - oi) / vi;
				float t2 = (h - oi) / vi;
				float sign = -1f;
				if (t1 > t2)
				{
					float tmp = t1; t1 = t2; t2 = tmp;
					sign = 1f;
				}
				if (t1 > tMin)
				{
					tMin = t1;
					n = (i == 0 ? axisX : axisY) * sign;
				}
				tMax = Math.Min(tMax, t2);
				if (tMin > tMax)
					return false;
			}
			t = tMin;
			normal = n;
			return true;
		}
	}
}
