// Engine stand-in: Physics, the scene's physics settings and queries (gravity, the layer collision
// matrix, raycasts against the colliders' shapes).
namespace UnityEngine
{
	public enum QueryTriggerInteraction
	{
		UseGlobal = 0,
		Collide = 2
	}

	public class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;

		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		private static readonly bool[,] ignoredLayers = new bool[32, 32];

		/// <summary>
		/// The acceleration every rigidbody that uses gravity gets.
		/// </summary>
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		/// <summary>
		/// Whether queries that say UseGlobal hit trigger colliders.
		/// </summary>
		public static bool queriesHitTriggers { get; set; } = true;

		/// <summary>
		/// Makes the two layers pass through each other (no collisions and no trigger messages
		/// between them), or undoes it.
		/// </summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
			{
				Debug.LogError("layer numbers must be between 0 and 31");
				return;
			}
			ignoredLayers[layer1, layer2] = ignore;
			ignoredLayers[layer2, layer1] = ignore;
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2)
		{
			if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
			{
				return false;
			}
			return ignoredLayers[layer1, layer2];
		}

		/// <summary>
		/// Casts the ray against every enabled collider on an active object in the layer mask and
		/// gives the nearest hit within maxDistance. A ray that starts inside a collider does not
		/// hit that collider.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = new RaycastHit();
			bool hitTriggers = queryTriggerInteraction == QueryTriggerInteraction.Collide
				|| (queryTriggerInteraction == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
			bool found = false;
			foreach (Collider collider in PhysicsWorld.ActiveColliders())
			{
				if ((layerMask & (1 << collider.gameObject.layer)) == 0 || (collider.isTrigger && !hitTriggers))
				{
					continue;
				}
				float limit = found ? hitInfo.distance : maxDistance;
				RaycastHit hit;
				if (collider.RaycastShape(ray, limit, out hit))
				{
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}
	}
}
