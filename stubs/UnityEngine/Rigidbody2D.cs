// Stand-in for UnityEngine.Rigidbody2D: a body moved each fixed step by its velocity, gravity, forces and drag
// (the transform follows it); no contact solving.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Rigidbody2D : Component
	{
		static readonly List<Rigidbody2D> s_all = new List<Rigidbody2D>();

		public Vector2 velocity;
		public float angularVelocity;
		public float drag;
		public float angularDrag = 0.05f;
		public float gravityScale = 1f;
		public bool isKinematic;
		public RigidbodyInterpolation2D interpolation;

		float m_mass = 1f;
		float m_inertia = -1f;

		public Rigidbody2D()
		{
			s_all.Add(this);
		}

		public float mass
		{
			get { return m_mass; }
			set
			{
				// As in Unity, an inertia set by hand scales with the mass.
				if (m_inertia >= 0f && m_mass > 0f)
					m_inertia *= value / m_mass;
				m_mass = value;
			}
		}

		/// <summary>Set by hand, or else worked out from the attached circle or box collider and the mass.</summary>
		public float inertia
		{
			get
			{
				if (m_inertia >= 0f)
					return m_inertia;
				Collider2D col = GetComponent<Collider2D>();
				Vector3 s = transform.lossyScale;
				if (col is CircleCollider2D circle)
				{
					float r = circle.radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
					return 0.5f * m_mass * r * r + m_mass * circle.offset.sqrMagnitude;
				}
				if (col is BoxCollider2D box)
				{
					float w = box.size.x * s.x;
					float h = box.size.y * s.y;
					return m_mass * (w * w + h * h) / 12f + m_mass * box.offset.sqrMagnitude;
				}
				return m_mass;
			}
			set { m_inertia = value; }
		}

		public Vector2 position
		{
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}

		public float rotation
		{
			get { return transform.eulerAngles.z; }
			set { transform.rotation = Quaternion.Euler(0f, 0f, value); }
		}

		public void AddForce(Vector2 force)
		{
			AddForce(force, ForceMode2D.Force);
		}

		public void AddForce(Vector2 force, ForceMode2D mode)
		{
			if (isKinematic || m_mass <= 0f)
				return;
			Vector2 dv = force / m_mass;
			velocity += mode == ForceMode2D.Force ? dv * Time.fixedDeltaTime : dv;
		}

		public void AddTorque(float torque)
		{
			AddTorque(torque, ForceMode2D.Force);
		}

		public void AddTorque(float torque, ForceMode2D mode)
		{
			float i = inertia;
			if (isKinematic || i <= 0f)
				return;
			float dw = torque / i * Mathf.Rad2Deg;
			angularVelocity += mode == ForceMode2D.Force ? dw * Time.fixedDeltaTime : dw;
		}

		/// <summary>The live bodies on active scene objects.</summary>
		internal static List<Rigidbody2D> Live()
		{
			s_all.RemoveAll(b => b == null);
			List<Rigidbody2D> live = new List<Rigidbody2D>(s_all.Count);
			foreach (Rigidbody2D b in s_all)
			{
				if (b.gameObject.activeInHierarchy)
					live.Add(b);
			}
			return live;
		}

		/// <summary>One fixed step: gravity and drag for dynamic bodies, then velocity moves every body.</summary>
		internal void Step(float dt)
		{
			if (!isKinematic)
			{
				velocity += Physics2D.gravity * gravityScale * dt;
				velocity *= 1f / (1f + drag * dt);
				angularVelocity *= 1f / (1f + angularDrag * dt);
			}
			if (velocity.x != 0f || velocity.y != 0f)
			{
				Vector3 p = transform.position;
				transform.position = new Vector3(p.x + velocity.x * dt, p.y + velocity.y * dt, p.z);
			}
			if (angularVelocity != 0f)
				rotation = rotation + angularVelocity * dt;
		}
	}
}
