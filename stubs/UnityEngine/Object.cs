// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour (not Unity's code).
// A destroyed Object compares equal to null and converts to false, as in the engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
	public enum Space { World = 0, Self = 1 }

	public class Object
	{
		static int s_lastId;
		int m_instanceId = System.Threading.Interlocked.Increment(ref s_lastId);
		internal bool m_destroyed;
		string m_name = "";

		public virtual string name { get => m_name; set => m_name = value ?? ""; }
		public int GetInstanceID() => m_instanceId;
		public override string ToString() => $"{name} ({GetType().FullName})";
		internal Object CopyAsset()
		{
			var o = (Object)MemberwiseClone();
			o.m_instanceId = System.Threading.Interlocked.Increment(ref s_lastId);
			return o;
		}

		static bool IsNull(Object o) => (object)o == null || o.m_destroyed;
		/// <summary>A destroyed object equals null; two objects are equal only when they are the same one.</summary>
		public static bool operator ==(Object a, Object b)
		{
			if ((object)b == null) return IsNull(a);
			if ((object)a == null) return IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object other) => other == null ? IsNull(this) : (other is Object o && this == o);
		public override int GetHashCode() => m_instanceId;

		// ---- copies ----
		public static T Instantiate<T>(T original) where T : Object => (T)EngineCore.Clone(original, null, false, null, null);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)EngineCore.Clone(original, parent, worldPositionStays, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)EngineCore.Clone(original, null, true, position, rotation);

		// ---- destruction ----
		/// <summary>Destroys at the end of the frame (or after t seconds).</summary>
		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) { if (obj) EngineCore.QueueDestroy(obj, t); }
		public static void DestroyObject(Object obj) => Destroy(obj, 0f);
		public static void DestroyImmediate(Object obj) { if (obj) EngineCore.DestroyNow(obj); }
		/// <summary>
		/// The allowDestroyingAssets argument is ignored in this stub. Unity refuses to destroy an
		/// asset unless it is true, and logs an error when it is not.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => DestroyImmediate(obj);
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// A component or child object here marks its root as kept. Unity's DontDestroyOnLoad
			// only works on root objects and warns when it is given a child.
			if (go) go.transform.root.gameObject.m_keep = true;
		}

		// ---- searches (active objects only, as the engine does) ----
		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (GameObject go in EngineCore.AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (go is T g) list.Add(g);
				foreach (Component c in go.m_components)
					if (c is T t && !c.m_destroyed) list.Add(t);
			}
			return list.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_keep;     // DontDestroyOnLoad (on a root)
		internal bool m_isAsset;  // a loaded asset (prefab): outside every scene, never awake

		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_isAsset = asset;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (!asset) EngineCore.Register(this);
		}

		public GameObject gameObject => this;
		public Transform transform => m_transform;
		public int layer { get; set; }

		public bool activeSelf => m_activeSelf;
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.m_parent)
					if (!t.m_gameObject.m_activeSelf) return false;
				return !m_destroyed && !m_transform.root.m_gameObject.m_isAsset;
			}
		}
		public void SetActive(bool value)
		{
			// In this stub, SetActive on a destroyed object does nothing. In Unity, calling it on
			// a destroyed GameObject throws a MissingReferenceException.
			if (m_activeSelf == value || m_destroyed) return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			if (was != activeInHierarchy) EngineCore.ActivationChanged(this);
		}

		public Component AddComponent(Type componentType) => EngineCore.AddComponent(this, componentType);
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in m_components) if (!c.m_destroyed && c.GetType().Name == type) return c;
			return null;
		}
		public T GetComponent<T>()
		{
			foreach (Component c in m_components) if (!c.m_destroyed && c is T t) return t;
			return default;
		}
		public T[] GetComponents<T>() => m_components.Where(c => !c.m_destroyed).OfType<T>().ToArray();

		internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (Transform child in m_transform.m_children.ToArray())
				foreach (GameObject g in child.m_gameObject.SelfAndDescendants(includeInactive)) yield return g;
		}
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			foreach (GameObject g in SelfAndDescendants(includeInactive)) { T c = g.GetComponent<T>(); if (c != null) return c; }
			return default;
		}
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_transform; t != null; t = t.m_parent) { T c = t.m_gameObject.GetComponent<T>(); if (c != null) return c; }
			return default;
		}

		// ---- messages (to the MonoBehaviours of an active object, by method name) ----
		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
			=> EngineCore.Message(this, methodName, value, options);

		// ---- searches ----
		/// <summary>An active object by name, or by a path of names ("/Root/Child" from a root).</summary>
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.Contains('/'))
			{
				bool rootOnly = name.StartsWith("/");
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in EngineCore.AllObjects())
				{
					if (go.name != first || !go.activeInHierarchy) continue;
					if (rootOnly && go.m_transform.m_parent != null) continue;
					if (slash < 0) return go;
					Transform t = go.m_transform.Find(path.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in EngineCore.AllObjects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject => m_gameObject;
		public Transform transform => m_gameObject?.m_transform;
		public override string name { get => m_gameObject != null ? m_gameObject.name : base.name; set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; } }

		public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
		public Component GetComponent(string type) => m_gameObject.GetComponent(type);
		public T GetComponent<T>() => m_gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>(false);
		public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);

		public void SendMessage(string methodName) => m_gameObject.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => m_gameObject.SendMessage(methodName, value);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => m_gameObject.SendMessage(methodName, value, options);
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		internal bool m_live;   // OnEnable has run and OnDisable not yet

		public bool enabled
		{
			get => m_enabled;
			set { if (m_enabled == value) return; m_enabled = value; EngineCore.UpdateLive(this); }
		}
		public bool isActiveAndEnabled => m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy;
	}
}
