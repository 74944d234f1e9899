// Engine stand-in: the world-space shape of a collider (a sphere, or a box in some local space),
// with ray and overlap tests.
namespace UnityEngine
{
	internal struct ColliderShape
	{
		internal bool isSphere;

		internal Vector3 sphereCenter;

		internal float radius;

		// A box: center and half size in the local space that toWorld maps to the world.
		internal Matrix4x4 toWorld;

		internal Matrix4x4 toLocal;

		internal Vector3 boxCenter;

		internal Vector3 boxHalf;

		internal Bounds bounds;

		internal static ColliderShape Sphere(Vector3 center, float radius)
		{
			ColliderShape shape = new ColliderShape();
			shape.isSphere = true;
			shape.sphereCenter = center;
			shape.radius = radius;
			shape.bounds = new Bounds(center, Vector3.one * (radius * 2f));
			return shape;
		}

		internal static ColliderShape Box(Matrix4x4 toWorld, Vector3 center, Vector3 half)
		{
			ColliderShape shape = new ColliderShape();
			shape.toWorld = toWorld;
			shape.toLocal = toWorld == Matrix4x4.identity ? Matrix4x4.identity : toWorld.inverse;
			shape.boxCenter = center;
			shape.boxHalf = half;
			shape.bounds = Renderer.TransformBounds(new Bounds(center, half * 2f), toWorld);
			return shape;
		}

		/// <summary>
		/// The first point where the ray enters the shape. A ray that starts inside does not hit.
		/// </summary>
		internal bool Raycast(Ray ray, out Vector3 point, out Vector3 normal, out float distance)
		{
			point = Vector3.zero;
			normal = Vector3.zero;
			distance = 0f;
			Vector3 origin = ray.origin;
			Vector3 direction = ray.direction;
			if (isSphere)
			{
				Vector3 offset = origin - sphereCenter;
				float b = Vector3.Dot(offset, direction);
				float c = Vector3.Dot(offset, offset) - radius * radius;
				float discriminant = b * b - c;
				if (c <= 0f || discriminant < 0f)
				{
					return false;
				}
				float t = -b - Mathf.Sqrt(discriminant);
				if (t < 0f)
				{
					return false;
				}
				distance = t;
				point = origin + direction * t;
				normal = (point - sphereCenter).normalized;
				return true;
			}

			// The local-space ray keeps the world ray's parameter, so t is the world distance.
			Vector3 localOrigin = toLocal.MultiplyPoint3x4(origin);
			Vector3 localDirection = toLocal.MultiplyVector(direction);
			float enter = float.NegativeInfinity;
			float exit = float.PositiveInfinity;
			int enterAxis = -1;
			float enterSign = 0f;
			for (int axis = 0; axis < 3; axis++)
			{
				float lo = boxCenter[axis] - boxHalf[axis];
				float hi = boxCenter[axis] + boxHalf[axis];
				float o = localOrigin[axis];
				float d = localDirection[axis];
				if (Mathf.Abs(d) < 1E-12f)
				{
					if (o < lo || o > hi)
					{
						return false;
					}
					continue;
				}
				float t1 = (lo - o) / d;
				float t2 = (hi - o) / d;
				float sign = -1f;
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
					sign = 1f;
				}
				if (t1 > enter)
				{
					enter = t1;
					enterAxis = axis;
					enterSign = sign;
				}
				exit = Mathf.Min(exit, t2);
				if (enter > exit)
				{
					return false;
				}
			}
			if (enterAxis < 0 || enter <= 0f)
			{
				return false;
			}
			distance = enter;
			point = origin + direction * enter;
			normal = NormalToWorld(enterAxis, enterSign);
			return true;
		}

		/// <summary>
		/// The world direction of the box's face normal (local axis, with sign).
		/// </summary>
		private Vector3 NormalToWorld(int axis, float sign)
		{
			Vector3 n = new Vector3(toLocal[axis, 0], toLocal[axis, 1], toLocal[axis, 2]) * sign;
			return n.normalized;
		}

		/// <summary>
		/// Whether the shapes overlap, and if so a contact point, the normal pointing from b
		/// towards a, and how deep they overlap. Two boxes are compared by their world bounds.
		/// </summary>
		internal static bool Overlap(ColliderShape a, ColliderShape b, out Vector3 point, out Vector3 normal, out float depth)
		{
			if (a.isSphere && b.isSphere)
			{
				return SphereSphere(a, b, out point, out normal, out depth);
			}
			if (a.isSphere)
			{
				return SphereBox(a, b, out point, out normal, out depth);
			}
			if (b.isSphere)
			{
				bool hit = SphereBox(b, a, out point, out normal, out depth);
				normal = -normal;
				return hit;
			}
			return BoundsBounds(a.bounds, b.bounds, out point, out normal, out depth);
		}

		private static bool SphereSphere(ColliderShape a, ColliderShape b, out Vector3 point, out Vector3 normal, out float depth)
		{
			Vector3 offset = a.sphereCenter - b.sphereCenter;
			float distance = offset.magnitude;
			float reach = a.radius + b.radius;
			point = Vector3.zero;
			normal = Vector3.up;
			depth = 0f;
			if (distance >= reach)
			{
				return false;
			}
			if (distance > 1E-6f)
			{
				normal = offset / distance;
			}
			depth = reach - distance;
			point = b.sphereCenter + normal * b.radius;
			return true;
		}

		/// <summary>
		/// Sphere a against box b; the normal points from the box towards the sphere.
		/// </summary>
		private static bool SphereBox(ColliderShape a, ColliderShape b, out Vector3 point, out Vector3 normal, out float depth)
		{
			point = Vector3.zero;
			normal = Vector3.up;
			depth = 0f;
			Vector3 local = b.toLocal.MultiplyPoint3x4(a.sphereCenter);
			Vector3 lo = b.boxCenter - b.boxHalf;
			Vector3 hi = b.boxCenter + b.boxHalf;
			Vector3 closest = new Vector3(Mathf.Clamp(local.x, lo.x, hi.x), Mathf.Clamp(local.y, lo.y, hi.y), Mathf.Clamp(local.z, lo.z, hi.z));
			if (closest != local)
			{
				Vector3 surface = b.toWorld.MultiplyPoint3x4(closest);
				Vector3 offset = a.sphereCenter - surface;
				float distance = offset.magnitude;
				if (distance >= a.radius)
				{
					return false;
				}
				if (distance > 1E-6f)
				{
					normal = offset / distance;
				}
				depth = a.radius - distance;
				point = surface;
				return true;
			}

			// The center is inside the box: it leaves through the nearest face (in world units).
			int bestAxis = 0;
			float bestSign = 1f;
			float bestDistance = float.PositiveInfinity;
			for (int axis = 0; axis < 3; axis++)
			{
				Vector3 column = new Vector3(b.toWorld[0, axis], b.toWorld[1, axis], b.toWorld[2, axis]);
				float fromCenter = local[axis] - b.boxCenter[axis];
				float toFace = (b.boxHalf[axis] - Mathf.Abs(fromCenter)) * column.magnitude;
				if (toFace < bestDistance)
				{
					bestDistance = toFace;
					bestAxis = axis;
					bestSign = fromCenter < 0f ? -1f : 1f;
				}
			}
			Vector3 onFace = local;
			onFace[bestAxis] = b.boxCenter[bestAxis] + bestSign * b.boxHalf[bestAxis];
			normal = b.NormalToWorld(bestAxis, bestSign);
			depth = bestDistance + a.radius;
			point = b.toWorld.MultiplyPoint3x4(onFace);
			return true;
		}

		private static bool BoundsBounds(Bounds a, Bounds b, out Vector3 point, out Vector3 normal, out float depth)
		{
			point = Vector3.zero;
			normal = Vector3.up;
			depth = float.PositiveInfinity;
			Vector3 aMin = a.min;
			Vector3 aMax = a.max;
			Vector3 bMin = b.min;
			Vector3 bMax = b.max;
			Vector3 overlapMin = Vector3.zero;
			Vector3 overlapMax = Vector3.zero;
			for (int axis = 0; axis < 3; axis++)
			{
				overlapMin[axis] = Mathf.Max(aMin[axis], bMin[axis]);
				overlapMax[axis] = Mathf.Min(aMax[axis], bMax[axis]);
				float amount = overlapMax[axis] - overlapMin[axis];
				if (amount < 0f)
				{
					return false;
				}
				if (amount < depth)
				{
					depth = amount;
					Vector3 axisNormal = Vector3.zero;
					axisNormal[axis] = a.center[axis] < b.center[axis] ? -1f : 1f;
					normal = axisNormal;
				}
			}
			point = (overlapMin + overlapMax) * 0.5f;
			return true;
		}
	}
}
