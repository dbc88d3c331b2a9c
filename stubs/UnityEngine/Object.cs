// Stands in for the engine's Object: the base of every engine object and asset; a destroyed object equals null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId = 1;

		internal string m_Name = "";
		internal bool m_Destroyed;
		readonly int m_InstanceId = s_NextId++;

		public HideFlags hideFlags;

		public string name
		{
			get
			{
				Component c = this as Component;
				if (c != null && c.m_GameObject != null) return c.m_GameObject.m_Name;
				return m_Name;
			}
			set
			{
				Component c = this as Component;
				if (c != null && c.m_GameObject != null) c.m_GameObject.m_Name = value;
				else m_Name = value;
			}
		}

		public int GetInstanceID() { return m_InstanceId; }

		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null) return false;
			return this == o;
		}
		public override int GetHashCode() { return m_InstanceId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			World.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			// allowDestroyingAssets is ignored, so anything is destroyed at once; Unity refuses to
			// destroy assets unless it is true.
			if (IsNull(obj)) return;
			World.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target)) return;
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}

		// Components (and GameObjects) on active scene objects, as an array of the asked type.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = World.FindAll(type);
			Array a = Array.CreateInstance(type.IsSubclassOf(typeof(Object)) || type == typeof(Object) ? type : typeof(Object), found.Count);
			for (int i = 0; i < found.Count; i++) a.SetValue(found[i], i);
			return (Object[])a;
		}

		public static Object FindObjectOfType(Type type)
		{
			List<Object> found = World.FindAll(type);
			return found.Count > 0 ? found[0] : null;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return World.Instantiate(original, true, position, rotation);
		}
		public static Object Instantiate(Object original)
		{
			return World.Instantiate(original, false, Vector3.zero, Quaternion.identity);
		}
	}
}
