// Engine stand-in: the physics step. Once a fixed step (after FixedUpdate) the rigidbodies move,
// overlapping colliders are found, sphere and box contacts push bodies apart, and the trigger and
// collision messages are sent.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	internal static class PhysicsWorld
	{
		private static readonly List<Collider> colliders = new List<Collider>();

		private static readonly List<Rigidbody> bodies = new List<Rigidbody>();

		/// <summary>
		/// The pairs that touched in the last step, by their colliders' ids.
		/// </summary>
		private static Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();

		private sealed class Contact
		{
			internal Collider a;

			internal Collider b;

			internal Rigidbody bodyA;

			internal Rigidbody bodyB;

			internal bool trigger;

			internal Vector3 point;

			// From b towards a.
			internal Vector3 normal;

			internal float depth;
		}

		static PhysicsWorld()
		{
			EngineLoop.PhysicsStep += Step;
		}

		internal static void Register(Collider collider)
		{
			colliders.Add(collider);
		}

		internal static void Register(Rigidbody body)
		{
			bodies.Add(body);
		}

		/// <summary>
		/// Enabled colliders with a shape, on active objects.
		/// </summary>
		internal static List<Collider> ActiveColliders()
		{
			colliders.RemoveAll(c => c.isDestroyed);
			return colliders.Where(c => c.isActive).ToList();
		}

		private static void Step()
		{
			float dt = Time.fixedDeltaTime;
			bodies.RemoveAll(b => b.isDestroyed);
			foreach (Rigidbody body in bodies.ToArray())
			{
				if (body.isActive)
				{
					body.Integrate(dt);
				}
			}
			FindContacts();
		}

		/// <summary>
		/// Tests every pair that can touch: triggers need a rigidbody on one side, collisions a
		/// non-kinematic one; colliders of one body and ignored layer pairs never touch. Messages are
		/// sent after all pairs are found: the triggers', then the collisions'.
		/// </summary>
		private static void FindContacts()
		{
			List<Collider> active = ActiveColliders();
			int count = active.Count;
			ColliderShape[] shapes = new ColliderShape[count];
			Rigidbody[] owners = new Rigidbody[count];
			for (int i = 0; i < count; i++)
			{
				shapes[i] = active[i].GetShape();
				owners[i] = active[i].attachedRigidbody;
			}

			Dictionary<long, Contact> current = new Dictionary<long, Contact>();
			List<KeyValuePair<Contact, string>> triggerEvents = new List<KeyValuePair<Contact, string>>();
			List<KeyValuePair<Contact, string>> collisionEvents = new List<KeyValuePair<Contact, string>>();
			for (int i = 0; i < count; i++)
			{
				for (int j = i + 1; j < count; j++)
				{
					Collider a = active[i];
					Collider b = active[j];
					Rigidbody bodyA = owners[i];
					Rigidbody bodyB = owners[j];
					if ((bodyA == null && bodyB == null) || (bodyA != null && bodyA == bodyB))
					{
						continue;
					}
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && !IsDynamic(bodyA) && !IsDynamic(bodyB))
					{
						continue;
					}
					if (Physics.GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer))
					{
						continue;
					}
					if (!Touch(shapes[i].bounds, shapes[j].bounds))
					{
						continue;
					}
					Vector3 point;
					Vector3 normal;
					float depth;
					if (!ColliderShape.Overlap(shapes[i], shapes[j], out point, out normal, out depth))
					{
						continue;
					}

					Contact contact = new Contact();
					contact.a = a;
					contact.b = b;
					contact.bodyA = bodyA;
					contact.bodyB = bodyB;
					contact.trigger = trigger;
					contact.point = point;
					contact.normal = normal;
					contact.depth = depth;
					long key = Key(a, b);
					Contact previous;
					bool stays = contacts.TryGetValue(key, out previous) && previous.trigger == trigger;
					current[key] = contact;
					if (!trigger && a.isSolid && b.isSolid)
					{
						Resolve(contact);
					}
					(trigger ? triggerEvents : collisionEvents).Add(new KeyValuePair<Contact, string>(contact, stays ? "Stay" : "Enter"));
				}
			}

			// A pair that stopped touching exits; one whose collider was disabled, deactivated or
			// destroyed is dropped without a message, as the engine does.
			foreach (KeyValuePair<long, Contact> old in contacts)
			{
				Contact c = old.Value;
				if (current.ContainsKey(old.Key) || !c.a.isActive || !c.b.isActive)
				{
					continue;
				}
				(c.trigger ? triggerEvents : collisionEvents).Add(new KeyValuePair<Contact, string>(c, "Exit"));
			}
			contacts = current;

			foreach (KeyValuePair<Contact, string> e in triggerEvents)
			{
				string message = "OnTrigger" + e.Value;
				SendToSide(e.Key.a, e.Key.bodyA, message, e.Key.b);
				SendToSide(e.Key.b, e.Key.bodyB, message, e.Key.a);
			}
			foreach (KeyValuePair<Contact, string> e in collisionEvents)
			{
				string message = "OnCollision" + e.Value;
				bool exit = e.Value == "Exit";
				Contact c = e.Key;
				SendToSide(c.a, c.bodyA, message, MakeCollision(c, true, exit));
				SendToSide(c.b, c.bodyB, message, MakeCollision(c, false, exit));
			}
		}

		private static bool IsDynamic(Rigidbody body)
		{
			return body != null && !body.isKinematic;
		}

		private static Vector3 VelocityOf(Rigidbody body)
		{
			return body != null ? body.velocity : Vector3.zero;
		}

		private static bool Touch(Bounds a, Bounds b)
		{
			Vector3 aMin = a.min;
			Vector3 aMax = a.max;
			Vector3 bMin = b.min;
			Vector3 bMax = b.max;
			return aMin.x <= bMax.x && aMax.x >= bMin.x && aMin.y <= bMax.y && aMax.y >= bMin.y && aMin.z <= bMax.z && aMax.z >= bMin.z;
		}

		private static long Key(Collider a, Collider b)
		{
			long x = a.GetInstanceID();
			long y = b.GetInstanceID();
			return x < y ? (x << 32) | (uint)y : (y << 32) | (uint)x;
		}

		/// <summary>
		/// Pushes the moving bodies apart along the normal (by mass when both move) and takes away
		/// the velocity with which they approach each other; no bounce, no friction.
		/// </summary>
		private static void Resolve(Contact c)
		{
			bool movesA = c.bodyA != null && c.bodyA.isMoving;
			bool movesB = c.bodyB != null && c.bodyB.isMoving;
			Vector3 n = c.normal;
			if (movesA && movesB)
			{
				float massA = c.bodyA.mass;
				float massB = c.bodyB.mass;
				float approach = Vector3.Dot(c.bodyA.velocity - c.bodyB.velocity, n);
				Vector3 changeA = Vector3.zero;
				Vector3 changeB = Vector3.zero;
				if (approach < 0f)
				{
					float impulse = -approach / (1f / massA + 1f / massB);
					changeA = n * (impulse / massA);
					changeB = -n * (impulse / massB);
				}
				float total = massA + massB;
				c.bodyA.Push(n * (c.depth * massB / total), changeA);
				c.bodyB.Push(-n * (c.depth * massA / total), changeB);
			}
			else if (movesA)
			{
				float approach = Vector3.Dot(c.bodyA.velocity - VelocityOf(c.bodyB), n);
				c.bodyA.Push(n * c.depth, approach < 0f ? -n * approach : Vector3.zero);
			}
			else if (movesB)
			{
				float approach = Vector3.Dot(c.bodyB.velocity - VelocityOf(c.bodyA), -n);
				c.bodyB.Push(-n * c.depth, approach < 0f ? n * approach : Vector3.zero);
			}
		}

		private static Collision MakeCollision(Contact c, bool forA, bool exit)
		{
			Collider self = forA ? c.a : c.b;
			Collider other = forA ? c.b : c.a;
			Rigidbody otherBody = forA ? c.bodyB : c.bodyA;
			Vector3 normal = forA ? c.normal : -c.normal;
			ContactPoint[] points = exit
				? new ContactPoint[0]
				: new[] { new ContactPoint(c.point, normal, self) };
			return new Collision(other, otherBody, points);
		}

		/// <summary>
		/// The message goes to every script on the collider's object and, when its rigidbody is on
		/// another object, on that one too; disabled scripts get it as well, as in the engine.
		/// </summary>
		private static void SendToSide(Collider self, Rigidbody body, string message, object argument)
		{
			if (self.isDestroyed)
			{
				return;
			}
			SendToObject(self.gameObject, message, argument);
			if (body != null && body.gameObject != self.gameObject)
			{
				SendToObject(body.gameObject, message, argument);
			}
		}

		private static void SendToObject(GameObject go, string message, object argument)
		{
			if (go == null)
			{
				return;
			}
			foreach (Component c in go.ComponentList.ToArray())
			{
				if (c.isDestroyed || !(c is MonoBehaviour))
				{
					continue;
				}
				if (!Messages.Send(c, message, new[] { argument }))
				{
					Messages.Send(c, message, new object[0]);
				}
			}
		}
	}
}
