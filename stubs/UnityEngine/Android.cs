// Stand-in for the Unity engine: AndroidJavaClass / AndroidJavaObject (not Unity's code).
// No Java is reached here. AndroidJavaClass.RegisterStandIn (this stand-in's own API) names a function that
// answers for a Java class: every CallStatic/GetStatic on an object of that class name goes to it
// with the method (or field) name and the arguments; GetStatic<T> converts its answer to T.
// An unregistered class name does nothing and answers default.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal static readonly Dictionary<string, Func<string, object[], object>> s_standIns = new Dictionary<string, Func<string, object[], object>>();
		readonly string m_className;

		public AndroidJavaObject(string className, params object[] args) { m_className = className; }

		object Send(string member, object[] args)
		{
			if (m_className == null || !s_standIns.TryGetValue(m_className, out var call)) return null;
			return call(member, args ?? new object[0]);
		}

		static T As<T>(object v)
		{
			if (v == null) return default;
			if (v is T t) return t;
			Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			try { return (T)Convert.ChangeType(v, target, System.Globalization.CultureInfo.InvariantCulture); }
			catch (Exception) { return default; }
		}

		public void CallStatic(string methodName, params object[] args) => Send(methodName, args);
		public T GetStatic<T>(string fieldName) => As<T>(Send(fieldName, new object[0]));
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }

		/// <summary>Stand-in API: the function that answers for the Java class of this name (method/field name, arguments).</summary>
		public static void RegisterStandIn(string javaClassName, Func<string, object[], object> call) => s_standIns[javaClassName] = call;
	}
}
