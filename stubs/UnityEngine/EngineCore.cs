// Stand-in for the Unity engine: the engine's inside - object registry, life cycle, messages, copies,
// destruction and serialized-reference filling (not Unity's code).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class EngineCore
	{
		static readonly Assembly s_engineAssembly = typeof(Object).Assembly;
		const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();

		internal static void Register(GameObject go)
		{
			s_objects.Add(go);
		}
		internal static GameObject[] AllObjects() => s_objects.ToArray();

		// ---------------- methods found by name ----------------
		static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();

		static bool IsEngineBase(Type t) => t == null || t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object);

		/// <summary>A method of the given name and parameter count on the most-derived type, whatever its access.</summary>
		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			if (s_methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; !IsEngineBase(t) && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Declared))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argCount) { found = m; break; }
			s_methods[key] = found;
			return found;
		}

		/// <summary>Runs a life-cycle method if the type has one (a Start that returns IEnumerator becomes a coroutine).</summary>
		internal static void Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, 0);
			if (m == null) return;
			object r = Invoke(m, mb, null);
			if (r is IEnumerator e && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy) mb.StartCoroutine(e);
		}

		internal static object Invoke(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}

		/// <summary>Calls the named method (with the value, or without an argument) on every MonoBehaviour of an active object.</summary>
		internal static void Message(GameObject go, string name, object value, SendMessageOptions options)
		{
			bool received = false;
			if (go.activeInHierarchy)
				foreach (Component c in go.m_components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || mb.m_destroyed) continue;
					Type t = mb.GetType();
					MethodInfo m1 = FindMethod(t, name, 1), m0 = FindMethod(t, name, 0);
					if (m1 != null && (value != null ? m1.GetParameters()[0].ParameterType.IsInstanceOfType(value) : (m0 == null && !m1.GetParameters()[0].ParameterType.IsValueType)))
					{ received = true; Invoke(m1, mb, new[] { value }); }
					else if (m0 != null) { received = true; Invoke(m0, mb, null); }
				}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError($"SendMessage {name} has no receiver!");
		}

		// ---------------- components and life cycle ----------------
		internal static Component AddComponent(GameObject go, Type type)
		{
			if (go.m_destroyed || type == null) return null;
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || typeof(Transform).IsAssignableFrom(type))
			{
				Debug.LogError($"AddComponent: '{type?.Name}' can't be added");
				return null;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				Type r = rc.m_Type0;
				if (r != null && go.GetComponent(r) == null && !r.IsAbstract && !typeof(Transform).IsAssignableFrom(r)) AddComponent(go, r);
			}
			Component c = Create(type, go);
			if (c == null) return null;
			FillSerialized(c, c, 0);
			if (go.activeInHierarchy) Wake(c);
			return c;
		}

		static Component Create(Type type, GameObject go)
		{
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
			c.m_gameObject = go;
			go.m_components.Add(c);
			if (c is MonoBehaviour mb) s_behaviours.Add(mb);
			return c;
		}

		static void Wake(Component c)
		{
			if (c.m_destroyed || !c.m_gameObject.activeInHierarchy) return;
			if (c is MonoBehaviour mb && !mb.m_awoken) { mb.m_awoken = true; Call(mb, "Awake"); }
			if (c is Behaviour b) UpdateLive(b);
		}

		/// <summary>Calls OnEnable/OnDisable when the behaviour's enabled-and-active state changes.</summary>
		internal static void UpdateLive(Behaviour b)
		{
			bool should = !b.m_destroyed && b.m_enabled && b.m_gameObject != null && b.m_gameObject.activeInHierarchy
				&& (!(b is MonoBehaviour m) || m.m_awoken);
			if (should == b.m_live) return;
			b.m_live = should;
			if (b is MonoBehaviour mb) Call(mb, should ? "OnEnable" : "OnDisable");
			else if (!should && b is Animator a) a.Reset();	// as Unity: back to the default state and parameters when enabled again
		}

		internal static void ActivationChanged(GameObject go)
		{
			bool now = go.activeInHierarchy;
			foreach (GameObject g in go.SelfAndDescendants(true).ToArray())
			{
				foreach (Component c in g.m_components.ToArray())
				{
					if (c.m_destroyed) continue;
					if (now) Wake(c);
					else
					{
						if (c is Behaviour b) UpdateLive(b);
						if (c is MonoBehaviour mb && !g.activeInHierarchy) StopRoutines(mb);
					}
				}
			}
		}

		// ---------------- coroutines ----------------
		internal static void StopRoutine(Coroutine c) { c.m_done = true; s_coroutines.Remove(c); }
		internal static void StopRoutines(MonoBehaviour mb)
		{
			foreach (Coroutine c in s_coroutines.Where(c => c.m_owner == (object)mb).ToArray()) StopRoutine(c);
		}

		// ---------------- destruction ----------------
		internal static void QueueDestroy(Object obj, float delay) => s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));

		internal static void FlushDestroyQueue()
		{
			foreach (var e in s_destroyQueue.ToArray())
				if (e.Value <= Time.time) { s_destroyQueue.Remove(e); if (e.Key) DestroyNow(e.Key); }
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed) return;
			switch (obj)
			{
				case GameObject go: DestroyGameObject(go); break;
				case Transform _: Debug.LogError("Can't destroy Transform component of '" + obj.name + "'."); break;
				case Component c: DestroyComponent(c); break;
				default: obj.m_destroyed = true; break;
			}
		}

		static void Disable(Component c)
		{
			if (c is Behaviour b && b.m_live) { b.m_live = false; if (b is MonoBehaviour m) Call(m, "OnDisable"); }
		}

		static void DestroyComponent(Component c)
		{
			Disable(c);
			if (c is MonoBehaviour mb)
			{
				if (mb.m_awoken) Call(mb, "OnDestroy");
				StopRoutines(mb);
				s_behaviours.Remove(mb);
			}
			c.m_gameObject.m_components.Remove(c);
			c.m_destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			GameObject[] all = go.SelfAndDescendants(true).ToArray();
			foreach (GameObject g in all)
				foreach (Component c in g.m_components.ToArray())
					Disable(c);
			foreach (GameObject g in all)
				foreach (Component c in g.m_components.ToArray())
					if (c is MonoBehaviour mb)
					{
						if (mb.m_awoken && !mb.m_destroyed) Call(mb, "OnDestroy");
						StopRoutines(mb);
					}
			foreach (GameObject g in all)
			{
				foreach (Component c in g.m_components) c.m_destroyed = true;
				g.m_destroyed = true;
			}
			go.m_transform.m_parent?.m_children.Remove(go.m_transform);
			s_objects.RemoveAll(g => g.m_destroyed);
			s_behaviours.RemoveAll(b => b.m_destroyed);
		}

		// ---------------- Instantiate ----------------
		internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.m_gameObject;
			if (src == null)
			{
				Object copy = original.CopyAsset();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(src, map);
			root.name = src.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, map);

			Transform rt = root.m_transform, st = src.m_transform;
			if (parent != null)
			{
				rt.m_parent = parent;
				parent.m_children.Add(rt);
			}
			if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot ?? Quaternion.identity; }
			else if (parent == null || worldStays) { rt.position = st.position; rt.rotation = st.rotation; }

			if (root.activeInHierarchy) ActivationChanged(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var dst = new GameObject(src.name) { layer = src.layer };
			dst.m_activeSelf = src.m_activeSelf;
			map[src] = dst;
			map[src.m_transform] = dst.m_transform;
			dst.m_transform.localPosition = src.m_transform.localPosition;
			dst.m_transform.localRotation = src.m_transform.localRotation;
			dst.m_transform.localScale = src.m_transform.localScale;
			foreach (Component c in src.m_components.ToArray())
			{
				if (c is Transform || c.m_destroyed) continue;
				Component nc = Create(c.GetType(), dst);
				if (nc == null) continue;
				if (c is Behaviour b) ((Behaviour)nc).m_enabled = b.m_enabled;
				map[c] = nc;
			}
			foreach (Transform child in src.m_transform.m_children.ToArray())
			{
				GameObject cc = CloneTree(child.m_gameObject, map);
				cc.m_transform.m_parent = dst.m_transform;
				dst.m_transform.m_children.Add(cc.m_transform);
			}
			return dst;
		}

		static readonly object Skip = new object();
		static readonly Dictionary<Type, FieldInfo[]> s_copyFields = new Dictionary<Type, FieldInfo[]>();

		static bool IsSerialized(FieldInfo f)
			=> !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute))
				&& (f.IsPublic || f.IsDefined(typeof(SerializeField)));

		/// <summary>Fields copied by Instantiate: the engine's own types copy their whole state; the scripts' types their serialized fields.</summary>
		static FieldInfo[] CopyFieldsOf(Type type)
		{
			if (s_copyFields.TryGetValue(type, out FieldInfo[] fs)) return fs;
			var list = new List<FieldInfo>();
			for (Type t = type; !IsEngineBase(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Declared))
					if (t.Assembly == s_engineAssembly ? !f.IsLiteral : IsSerialized(f)) list.Add(f);
			return s_copyFields[type] = list.ToArray();
		}

		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
		{
			bool engine = src.GetType().Assembly == s_engineAssembly;
			foreach (FieldInfo f in CopyFieldsOf(src.GetType()))
			{
				object v = CopyValue(f.GetValue(src), map, depth, engine);
				if (v != Skip) f.SetValue(dst, v);
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth, bool engine)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out Object n) ? n : o;
				case string _: return v;
				case Array a:
				{
					Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) { object e = CopyValue(a.GetValue(i), map, depth + 1, engine); na.SetValue(e == Skip ? null : e, i); }
					return na;
				}
			}
			Type t = v.GetType();
			// Value types come back unchanged. A serializable struct that holds references into
			// the copied objects therefore still points at the originals, whereas Unity's
			// Instantiate remaps such references to the copies.
			if (t.IsPrimitive || t.IsEnum || t.IsValueType) return v;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return Skip;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) { object c = CopyValue(e, map, depth + 1, engine); nl.Add(c == Skip ? null : c); }
				return nl;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && depth < 8 && !typeof(Delegate).IsAssignableFrom(t))
			{
				object n = NewInstance(t);
				CopyFields(v, n, map, depth + 1);
				return n;
			}
			return engine ? v : Skip;
		}

		/// <summary>A new object of the type, made by its parameterless constructor when it has one (as the serializer does).</summary>
		static object NewInstance(Type t)
			=> t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

		// ---------------- serialized fields ----------------
		static readonly Dictionary<Type, FieldInfo[]> s_serialFields = new Dictionary<Type, FieldInfo[]>();

		/// <summary>The serialized fields of a script (inherited ones included), as the engine's serializer sees them.</summary>
		static FieldInfo[] SerializedFields(Type type)
		{
			if (s_serialFields.TryGetValue(type, out FieldInfo[] fs)) return fs;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && !IsEngineBase(t) && t.Assembly != s_engineAssembly && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Declared))
					if (IsSerialized(f) && IsSerializable(f.FieldType)) list.Add(f);
			return s_serialFields[type] = list.ToArray();
		}

		static bool IsSerializable(Type t)
		{
			if (t.ContainsGenericParameters || t.IsAbstract && !typeof(Object).IsAssignableFrom(t)) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsValueType && t.Assembly == s_engineAssembly) || (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t));
		}

		/// <summary>
		/// Gives a new script's serialized fields the values a scene would have loaded: empty strings, arrays and lists,
		/// instances of serializable classes, and - where a scene would have wired a reference - a child object
		/// carrying the referenced component (an empty child for a GameObject or Transform).
		/// </summary>
		static void FillSerialized(object target, Component host, int depth)
		{
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				Type ft = f.FieldType;
				object cur = f.GetValue(target);
				if (cur is Object o ? o : cur != null) continue;
				if (ft == typeof(string)) f.SetValue(target, "");
				else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft.IsGenericType && !ft.IsValueType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
				else if (typeof(Object).IsAssignableFrom(ft))
				{
					if (host == null || host.m_destroyed || !(ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))) continue;
					if (ft.IsAbstract || IsEngineBase(ft) || (ft != typeof(Transform) && typeof(Transform).IsAssignableFrom(ft))) continue;
					if (ft != typeof(GameObject) && ft != typeof(Transform) && OnPath(host.m_gameObject, ft)) continue;
					// Unity leaves an unassigned object-reference field null after AddComponent.
					// This stub instead makes a child object named after the field and points the
					// field at it, at its Transform, or at a component added to it. When the host
					// or one of its parents already carries that exact component type, the field
					// stays null.
					var child = new GameObject(f.Name, host.m_gameObject.m_transform.root.m_gameObject.m_isAsset);
					child.m_transform.SetParent(host.m_gameObject.m_transform, false);
					if (ft == typeof(GameObject)) f.SetValue(target, child);
					else if (ft == typeof(Transform)) f.SetValue(target, child.m_transform);
					else f.SetValue(target, child.AddComponent(ft));
				}
				else if (!ft.IsValueType && depth < 7)
				{
					object n = NewInstance(ft);
					FillSerialized(n, null, depth + 1);
					f.SetValue(target, n);
				}
			}
		}

		static bool OnPath(GameObject go, Type t)
		{
			for (Transform p = go.m_transform; p != null; p = p.m_parent)
				foreach (Component c in p.m_gameObject.m_components)
					if (c.GetType() == t) return true;
			return false;
		}

		// ---------------- the frame ----------------
		internal static void RunFrame()
		{
			SceneManagement.SceneManager.ProcessPending();

			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.m_live && !mb.m_started && !mb.m_destroyed) { mb.m_started = true; Call(mb, "Start"); }

			// Contacts are simulated once per frame here, while Unity steps physics on a fixed
			// timestep that can run zero or several times in a frame.
			BoxCollider.SimulateContacts();

			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.m_live && mb.m_started && !mb.m_destroyed) Call(mb, "Update");

			AI.NavMeshAgent.MoveAll(Time.deltaTime);

			foreach (Coroutine co in s_coroutines.ToArray())
				if (!co.m_done && co.Ready(false)) co.Advance();

			Animator.UpdateAll(Time.deltaTime);

			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.m_live && mb.m_started && !mb.m_destroyed) Call(mb, "LateUpdate");

			FlushDestroyQueue();	// the objects destroyed in the frame are gone by its end, as the engine renders after destroying them
			foreach (Coroutine co in s_coroutines.ToArray())
				if (!co.m_done && co.Ready(true)) co.Advance();

			FlushDestroyQueue();
		}
	}
}
