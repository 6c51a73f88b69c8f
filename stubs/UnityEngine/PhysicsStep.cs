// Stand-in for Unity's 2D physics update, mouse events and camera render callbacks: the fixed-step body moves, the
// trigger and collision messages, OnMouseDown/Drag/Up and each camera's OnPostRender, hooked into the frame loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class StubEngine
	{
		sealed class Contact2D
		{
			public Collider2D a;
			public Collider2D b;
			public bool trigger;
			public Vector2 normal;
			public Vector2 point;
		}

		static Dictionary<long, Contact2D> s_contacts = new Dictionary<long, Contact2D>();
		static Collider2D s_mouseTarget;
		static bool s_mouseWasDown;

		static partial void PhysicsFixedStep()
		{
			float dt = Time.fixedDeltaTime;
			foreach (Rigidbody2D body in Rigidbody2D.Live())
			{
				if (body != null && body.gameObject.activeInHierarchy)
					body.Step(dt);
			}
			UpdateContacts();
		}

		static partial void PhysicsReset()
		{
			s_contacts.Clear();
			s_mouseTarget = null;
			s_mouseWasDown = false;
			Physics2D.ResetSettings();
		}

		static partial void PointerStep()
		{
			RenderCameras();
			ParticleSystem.PollAll();

			bool down = Input.GetMouseButton(0);
			if (down && !s_mouseWasDown)
			{
				s_mouseTarget = ColliderUnderPointer();
				if (s_mouseTarget != null)
					SendToScripts(s_mouseTarget.gameObject, "OnMouseDown", null, false);
			}
			else if (down)
			{
				if (s_mouseTarget != null && s_mouseTarget.gameObject.activeInHierarchy)
					SendToScripts(s_mouseTarget.gameObject, "OnMouseDrag", null, false);
			}
			else if (s_mouseWasDown)
			{
				if (s_mouseTarget != null && s_mouseTarget.gameObject.activeInHierarchy)
					SendToScripts(s_mouseTarget.gameObject, "OnMouseUp", null, false);
				s_mouseTarget = null;
			}
			s_mouseWasDown = down;
		}

		/// <summary>The collider nearest the camera under the pointer, as Unity's mouse events pick it.</summary>
		static Collider2D ColliderUnderPointer()
		{
			Camera cam = Camera.main;
			if (cam == null)
				return null;
			Vector2 p = cam.ScreenToWorldPoint(Input.mousePosition);
			Collider2D best = null;
			float bestZ = float.PositiveInfinity;
			foreach (Collider2D c in Collider2D.Live())
			{
				if (c.gameObject.layer == 2 || !c.WorldShape().Contains(p))
					continue;
				float z = c.transform.position.z;
				if (z < bestZ)
				{
					bestZ = z;
					best = c;
				}
			}
			return best;
		}

		/// <summary>The previous frame's render: each enabled camera's scripts get OnPostRender.</summary>
		static void RenderCameras()
		{
			foreach (Camera cam in Camera.Live())
			{
				if (cam != null && cam.enabled && cam.gameObject.activeInHierarchy)
					SendToScripts(cam.gameObject, "OnPostRender", null, false);
			}
		}

		static void UpdateContacts()
		{
			List<Collider2D> live = Collider2D.Live();
			Shape2D[] shapes = new Shape2D[live.Count];
			Rigidbody2D[] bodies = new Rigidbody2D[live.Count];
			for (int i = 0; i < live.Count; i++)
			{
				shapes[i] = live[i].WorldShape();
				bodies[i] = live[i].attachedRigidbody;
			}

			Dictionary<long, Contact2D> now = new Dictionary<long, Contact2D>();
			for (int i = 0; i < live.Count; i++)
			{
				for (int j = i + 1; j < live.Count; j++)
				{
					Rigidbody2D ra = bodies[i];
					Rigidbody2D rb = bodies[j];
					if (ra == null && rb == null || ra != null && ra == rb)
						continue;
					Collider2D a = live[i];
					Collider2D b = live[j];
					bool trigger = a.isTrigger || b.isTrigger;
					// Contacts need a dynamic body; triggers any body.
					if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic))
						continue;
					if (Physics2D.GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer))
						continue;
					Vector2 normal, point;
					if (!Shape2D.Overlap(shapes[i], shapes[j], out normal, out point))
						continue;
					now[PairKey(a, b)] = new Contact2D { a = a, b = b, trigger = trigger, normal = normal, point = point };
				}
			}

			Dictionary<long, Contact2D> before = s_contacts;
			s_contacts = now;
			foreach (KeyValuePair<long, Contact2D> kv in before)
			{
				Contact2D still;
				if (!now.TryGetValue(kv.Key, out still) || still.trigger != kv.Value.trigger)
					SendContact(kv.Value, "Exit");
			}
			foreach (KeyValuePair<long, Contact2D> kv in now)
			{
				Contact2D old;
				bool stay = before.TryGetValue(kv.Key, out old) && old.trigger == kv.Value.trigger;
				SendContact(kv.Value, stay ? "Stay" : "Enter");
			}
		}

		static long PairKey(Collider2D a, Collider2D b)
		{
			int lo = Math.Min(a.m_id, b.m_id);
			int hi = Math.Max(a.m_id, b.m_id);
			return ((long)lo << 32) | (uint)hi;
		}

		static void SendContact(Contact2D c, string phase)
		{
			if (c.trigger)
			{
				SendToSide(c.a, "OnTrigger" + phase + "2D", c.b);
				SendToSide(c.b, "OnTrigger" + phase + "2D", c.a);
			}
			else
			{
				bool exit = phase == "Exit";
				SendToSide(c.a, "OnCollision" + phase + "2D", MakeCollision(c.a, c.b, c.normal, c.point, exit));
				SendToSide(c.b, "OnCollision" + phase + "2D", MakeCollision(c.b, c.a, -c.normal, c.point, exit));
			}
		}

		static Collision2D MakeCollision(Collider2D self, Collider2D other, Vector2 normal, Vector2 point, bool exit)
		{
			Rigidbody2D selfBody = self != null ? self.attachedRigidbody : null;
			Rigidbody2D otherBody = other != null ? other.attachedRigidbody : null;
			Vector2 selfVel = selfBody != null ? selfBody.velocity : Vector2.zero;
			Vector2 otherVel = otherBody != null ? otherBody.velocity : Vector2.zero;
			ContactPoint2D[] contacts = exit
				? new ContactPoint2D[0]
				: new[] { new ContactPoint2D { point = point, normal = normal, collider = other, otherCollider = self } };
			return new Collision2D
			{
				collider = other,
				otherCollider = self,
				rigidbody = otherBody,
				otherRigidbody = selfBody,
				relativeVelocity = selfVel - otherVel,
				contacts = contacts,
			};
		}

		/// <summary>A message to the scripts of one object: the enabled ones, or all (contact messages reach disabled scripts too).</summary>
		static void SendToScripts(GameObject go, string message, object arg, bool includeDisabled)
		{
			object[] args = arg == null ? new object[0] : new[] { arg };
			foreach (Component c in go.m_components.ToArray())
			{
				if (c is MonoBehaviour mb && !mb.m_destroyed && mb.m_awoken && (includeDisabled || mb.m_onEnabled))
					SendMessage(mb, message, args);
			}
		}

		/// <summary>A contact message goes to the collider's object and to its body's object; disabled scripts get it too.</summary>
		static void SendToSide(Collider2D self, string message, object arg)
		{
			if (self == null || !self.gameObject.activeInHierarchy)
				return;
			SendToScripts(self.gameObject, message, arg, true);
			Rigidbody2D body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject)
				SendToScripts(body.gameObject, message, arg, true);
		}
	}
}
