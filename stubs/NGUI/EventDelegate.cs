// A small replacement for the NGUI UI kit, written for this project (not NGUI's code): EventDelegate, a call to a method named on a target.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[Serializable]
	public class Parameter
	{
		public UnityEngine.Object obj;
		public string field;
		[NonSerialized] public Type expectedType = typeof(void);
		object mValue;
		bool mHasValue;

		public Parameter() { }
		public Parameter(UnityEngine.Object obj, string field) { this.obj = obj; this.field = field; }
		public Parameter(object val) { mValue = val; mHasValue = true; }

		// The value set on it, or else the named field/property of obj, or else obj itself.
		public object value
		{
			get
			{
				if (mHasValue) return mValue;
				if ((object)obj != null && !string.IsNullOrEmpty(this.field))
				{
					const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
					Type t = obj.GetType();
					FieldInfo fi = t.GetField(this.field, flags);
					if (fi != null) return fi.GetValue(obj);
					PropertyInfo pi = t.GetProperty(this.field, flags);
					if (pi != null) return pi.GetValue(obj, null);
				}
				return obj;
			}
			set { mValue = value; mHasValue = true; }
		}
	}

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	[SerializeField] Parameter[] mParameters;
	public bool oneShot = false;

	Callback mCallback;       // a delegate given directly
	bool mCached;
	MethodInfo mMethod;
	ParameterInfo[] mParameterInfos;

	public EventDelegate() { }
	public EventDelegate(Callback call) { mCallback = call; if (call != null) { mTarget = call.Target as MonoBehaviour; mMethodName = call.Method.Name; } }
	public EventDelegate(MonoBehaviour target, string methodName) { mTarget = target; mMethodName = methodName; }

	public MonoBehaviour target { get { return mTarget; } set { mTarget = value; Reset(); } }
	public string methodName { get { return mMethodName; } set { mMethodName = value; Reset(); } }

	// One entry per parameter of the named method (null when it takes none).
	public Parameter[] parameters { get { if (!mCached) Cache(); return mParameters; } }

	public bool isValid { get { return mCallback != null || ((object)mTarget != null && mTarget && !string.IsNullOrEmpty(mMethodName)); } }

	void Reset() { mCallback = null; mCached = false; mMethod = null; mParameterInfos = null; mParameters = null; }

	void Cache()
	{
		mCached = true;
		if (mCallback != null || (object)mTarget == null || string.IsNullOrEmpty(mMethodName)) return;

		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		mMethod = null;
		for (Type t = mTarget.GetType(); t != null && mMethod == null; t = t.BaseType)
		{
			try { mMethod = t.GetMethod(mMethodName, flags); }
			catch (AmbiguousMatchException) { }
		}
		if (mMethod == null) { Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType()); return; }
		if (mMethod.ReturnType != typeof(void)) { Debug.LogError(mTarget.GetType() + "." + mMethodName + " must have a 'void' return type."); mMethod = null; return; }

		mParameterInfos = mMethod.GetParameters();
		if (mParameterInfos.Length == 0) { mParameters = null; return; }
		if (mParameters == null || mParameters.Length != mParameterInfos.Length)
		{
			mParameters = new Parameter[mParameterInfos.Length];
			for (int i = 0; i < mParameters.Length; ++i) mParameters[i] = new Parameter();
		}
		for (int i = 0; i < mParameters.Length; ++i)
			if (mParameters[i] != null) mParameters[i].expectedType = mParameterInfos[i].ParameterType;
	}

	public bool Execute()
	{
		if (!mCached) Cache();
		if (mCallback != null) { mCallback(); return true; }
		if (mMethod == null || !mTarget) return false;

		if (mParameters == null || mParameters.Length == 0)
		{
			mMethod.Invoke(mTarget, null);
			return true;
		}

		object[] args = new object[mParameters.Length];
		for (int i = 0; i < args.Length; ++i)
		{
			args[i] = mParameters[i] != null ? mParameters[i].value : null;
			// A missing value for a value-type parameter is passed as its default.
			if (args[i] == null && mParameterInfos[i].ParameterType.IsValueType)
				args[i] = Activator.CreateInstance(mParameterInfos[i].ParameterType);
		}
		try { mMethod.Invoke(mTarget, args); }
		catch (ArgumentException ex)
		{
			Debug.LogError("Error calling " + mTarget.GetType() + "." + mMethodName + ": " + ex.Message);
			return false;
		}
		for (int i = 0; i < args.Length; ++i)
			if ((mParameterInfos[i].IsOut || mParameterInfos[i].ParameterType.IsByRef) && mParameters[i] != null)
				mParameters[i].value = args[i];
		return true;
	}

	// ---- lists of delegates ----

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				try { del.Execute(); }
				catch (Exception ex)
				{
					Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
					Debug.LogError(inner.ToString());
				}
				if (i >= list.Count) break;
				if (list[i] != del) continue;
				if (del.oneShot) { list.RemoveAt(i); continue; }
			}
			++i;
		}
	}

	public static bool IsValid(List<EventDelegate> list)
	{
		if (list == null) return false;
		foreach (EventDelegate del in list)
			if (del != null && del.isValid) return true;
		return false;
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null) return;
		list.Clear();
		list.Add(del);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list)
			if (d != null && d.mCallback != null && d.mCallback.Equals(callback)) return d;
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev.oneShot); }

	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null || ev == null) return;
		foreach (EventDelegate d in list)
			if (d != null && d.Equals(ev)) return;
		EventDelegate copy = new EventDelegate(ev.target, ev.methodName);
		copy.mCallback = ev.mCallback;
		copy.mParameters = ev.parameters;
		copy.oneShot = oneShot;
		list.Add(copy);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; ++i)
			if (list[i] != null && list[i].mCallback != null && list[i].mCallback.Equals(callback)) { list.RemoveAt(i); return true; }
		return false;
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; ++i)
			if (list[i] != null && list[i].Equals(ev)) { list.RemoveAt(i); return true; }
		return false;
	}

	// Two delegates are equal when they call the same method on the same target.
	public override bool Equals(object obj)
	{
		// Only another EventDelegate can be equal here, and null never is; NGUI's
		// EventDelegate.Equals also compares against a Callback or a MonoBehaviour target, and
		// counts null as equal to an invalid delegate.
		EventDelegate other = obj as EventDelegate;
		if (other == null) return false;
		if (ReferenceEquals(this, other)) return true;
		if (mCallback != null || other.mCallback != null) return mCallback != null && mCallback.Equals(other.mCallback);
		return ReferenceEquals(mTarget, other.mTarget) && string.Equals(mMethodName, other.mMethodName);
	}

	public override int GetHashCode() { return (mMethodName ?? "").GetHashCode(); }
}
