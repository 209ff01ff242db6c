// Stand-in for the Unity engine: trigger contacts (not Unity's code). Each frame, before Update, the enabled box
// colliders of active objects are tested in pairs where one is a trigger: their world boxes (the center placed by the
// transform, the size scaled, axis-aligned) overlapping starts a contact (OnTriggerEnter on both objects' scripts, with the other
// collider), a held one sends OnTriggerStay, and a parted or disabled one OnTriggerExit.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class BoxCollider
	{
		static readonly List<BoxCollider> s_all = new List<BoxCollider>();
		static readonly HashSet<(BoxCollider, BoxCollider)> s_contacts = new HashSet<(BoxCollider, BoxCollider)>();

		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		public BoxCollider() { s_all.Add(this); }

		public Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale));

		bool Live => !m_destroyed && enabled && gameObject.activeInHierarchy;

		static bool Overlap(Bounds a, Bounds b)
			=> a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z;

		internal static void SimulateContacts()
		{
			s_all.RemoveAll(c => c.m_destroyed);
			List<BoxCollider> vLive = s_all.FindAll(c => c.Live);
			var vNow = new HashSet<(BoxCollider, BoxCollider)>();
			for (int i = 0; i < vLive.Count; i++)
				for (int j = i + 1; j < vLive.Count; j++)
				{
					BoxCollider a = vLive[i], b = vLive[j];
					if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlap(a.bounds, b.bounds)) vNow.Add((a, b));
				}
			foreach (var p in vNow)
				Send(p, s_contacts.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (var p in s_contacts)
				if (!vNow.Contains(p)) Send(p, "OnTriggerExit");
			s_contacts.Clear();
			s_contacts.UnionWith(vNow);
		}

		static void Send((BoxCollider, BoxCollider) p, string strName)
		{
			if (!p.Item1.m_destroyed && !p.Item2.m_destroyed) EngineCore.Message(p.Item1.gameObject, strName, p.Item2, SendMessageOptions.DontRequireReceiver);
			if (!p.Item1.m_destroyed && !p.Item2.m_destroyed) EngineCore.Message(p.Item2.gameObject, strName, p.Item1, SendMessageOptions.DontRequireReceiver);
		}
	}
}
