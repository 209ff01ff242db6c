// Stand-in for the Unity engine: UnityEngine.AI - NavMeshAgent, NavMeshPath, NavMesh (not Unity's code).
// The ground is taken as flat and walkable everywhere: rays reach their target, positions sample to themselves,
// paths are straight lines, and an agent walks straight to its destination at its speed, frame by frame; one with no
// path that is given a velocity (steered by hand) moves by it for the frame, and stops when it is not given it again.
using System.Collections.Generic;

namespace UnityEngine.AI
{
	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
	}

	public sealed class NavMeshPath
	{
		internal Vector3[] m_corners = new Vector3[0];
		public Vector3[] corners => (Vector3[])m_corners.Clone();
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
		{
			hit = new NavMeshHit { position = targetPosition };
			return false;
		}
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit { position = sourcePosition };
			return true;
		}
		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			path.m_corners = new[] { sourcePosition, targetPosition };
			return true;
		}
	}

	public sealed class NavMeshAgent : Behaviour
	{
		internal static readonly List<NavMeshAgent> s_agents = new List<NavMeshAgent>();
		Vector3 m_destination;
		bool m_hasPath;

		public NavMeshAgent() { s_agents.Add(this); }

		public float speed { get; set; } = 3.5f;
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int avoidancePriority { get; set; } = 50;
		public Vector3 velocity { get; set; }
		public bool isOnNavMesh => enabled && gameObject.activeInHierarchy;
		public bool hasPath => m_hasPath;
		public Vector3 destination { get => m_hasPath ? m_destination : transform.position; set => SetDestination(value); }

		bool SetDestination(Vector3 target)
		{
			if (!isOnNavMesh) return false;
			m_destination = target;
			m_hasPath = true;
			return true;
		}
		public void ResetPath() { m_hasPath = false; velocity = Vector3.zero; }
		public bool Warp(Vector3 newPosition) { transform.position = newPosition; m_hasPath = false; return true; }

		/// <summary>One frame of walking, run by the frame loop.</summary>
		internal static void MoveAll(float dt)
		{
			s_agents.RemoveAll(a => a.m_destroyed);
			foreach (NavMeshAgent a in s_agents.ToArray())
			{
				if (!a.isOnNavMesh) continue;
				if (!a.m_hasPath)
				{
					a.transform.position += a.velocity * dt;
					a.velocity = Vector3.zero;
					continue;
				}
				Vector3 pos = a.transform.position;
				Vector3 to = a.m_destination - pos;
				if (to.magnitude <= 0.001f) { a.m_hasPath = false; a.velocity = Vector3.zero; continue; }
				Vector3 next = Vector3.MoveTowards(pos, a.m_destination, a.speed * dt);
				a.velocity = dt > 0 ? (next - pos) / dt : Vector3.zero;
				a.transform.position = next;
				if (new Vector3(to.x, 0, to.z).sqrMagnitude > 1e-6f) a.transform.rotation = Quaternion.LookRotation(new Vector3(to.x, 0, to.z));
			}
		}
	}
}
