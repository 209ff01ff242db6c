/*
 * Caches each type's public fields, sorted by metadata token. Before Init runs, Get fills the
 * cache on demand under a lock. Init registers the types in the same namespace and assembly that
 * are named by an enum's members.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

namespace M4NetLib
{
    public static class SortedReflection
    {
        static bool m_bInit = false;
        static Dictionary<Type, FieldInfo[]> m_dicReflection = new Dictionary<Type, FieldInfo[]>();
        public static FieldInfo[] Get(Type t)
        {
            FieldInfo[] value;
            // After Init, Get only reads the cache without locking, so a type that Init did not
            // register yields null.
            if (m_bInit == false)
            {
                Add(t, out value);
            }
            else
            {
                m_dicReflection.TryGetValue(t, out value);
            }
            return value;
        }
        static void Add(Type t, out FieldInfo[] value)
        {
            lock (m_dicReflection)
            {
                if (m_dicReflection.TryGetValue(t, out value) == false)
                {
                    // GetFields does not guarantee an order, so the fields are sorted to make the
                    // result stable.
                    value = t.GetFields();
                    Array.Sort(value, Compare);
                    m_dicReflection.Add(t, value);
                }
            }
        }
        
        static int Compare(FieldInfo x, FieldInfo y)
        {
            ///sort by MetadataToken
            return x.MetadataToken.CompareTo(y.MetadataToken);
        }
        public static void Init(Type e)
        {
            m_bInit = true;

            object p;
            FieldInfo[] value;
            foreach (string s in Enum.GetNames(e))
            {
                // Enum names with no matching type give null here and are skipped.
                Type t = Type.GetType($"{e.Namespace}.{s},{e.Module.Assembly.GetName()}");
                if (t != null)
                {
                    // Each matching type needs a public parameterless constructor, or
                    // CreateInstance throws.
                    p = Activator.CreateInstance(t);
                    Add(p.GetType(), out value);
                }
            }
        }
    }
}
