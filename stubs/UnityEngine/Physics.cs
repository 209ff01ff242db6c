// Stand-in for the Unity engine: colliders, Rigidbody and Physics (values are held, rays hit capsule colliders only; box trigger contacts are in PhysicsContacts.cs) (not Unity's code).
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		/// <summary>No physics here: rays hit nothing but a capsule.</summary>
		public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default; return false; }
	}

	public partial class BoxCollider : Collider { }

	/// <summary>An upright capsule (Unity's defaults): a ray hits it when it passes its axis within the radius.</summary>
	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;

		public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit { collider = this };
			Vector3 c = transform.position + center, o = ray.origin - c, d = ray.direction.normalized;
			float fHalf = Mathf.Max(0f, height * 0.5f - radius);
			// the nearest points of the ray and the axis segment (y from -fHalf to fHalf), sampled along the segment
			for (int i = 0; i <= 16; i++)
			{
				Vector3 p = new Vector3(0f, -fHalf + fHalf * 2f * i / 16f, 0f) - o;
				float t = Vector3.Dot(p, d);
				if (t >= 0f && t <= maxDistance && (p - t * d).sqrMagnitude <= radius * radius) return true;
			}
			return false;
		}
	}

	public class Collider2D : Behaviour { }

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = new Vector2(1f, 1f);
	}

	[System.Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		public RigidbodyConstraints constraints { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public bool useGravity { get; set; } = true;
	}

	public struct RaycastHit
	{
		public Collider collider { get; set; }
	}

	public static class Physics
	{
		/// <summary>No physics here: rays hit nothing.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default; return false; }
	}
}
