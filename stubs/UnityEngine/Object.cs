// Stand-in for the Unity 3.x engine: UnityEngine.Object (Unity-null after Destroy, Instantiate that
// copies a hierarchy and points inner references at the copy, Find*OfType, DontDestroyOnLoad).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private static int nextId = 1;
		private int instanceId = nextId++;
		internal bool destroyed;
		internal bool dontDestroyOnLoad;
		private string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public int GetInstanceID() { return instanceId; }

		private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
		public override int GetHashCode() { return instanceId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			EngineHost.ScheduleDestroy(obj, Time.time + t);
		}
		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			obj.DestroyNow();
		}
		internal virtual void DestroyNow() { destroyed = true; }
		internal void ResetIdentity() { instanceId = nextId++; destroyed = false; dontDestroyOnLoad = false; }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
			else if (target != null) target.dontDestroyOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			return Clone(original, false, Vector3.zero, Quaternion.identity);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, true, position, rotation);
		}

		private static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
			if (source == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.ResetIdentity();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> made = new List<Component>();
			GameObject root = CopyObject(source, map, made);
			root.name = source.name + "(Clone)";
			root.transform.localPosition = source.transform.position;
			root.transform.localRotation = source.transform.rotation;
			root.transform.localScale = source.transform.lossyScale;
			if (place)
			{
				root.transform.localPosition = position;
				root.transform.localRotation = rotation;
			}
			foreach (Component c in made) RemapFields(c, map);
			foreach (Component c in made) c.gameObject.AwakeComponent(c);
			return map[original];
		}

		private static GameObject CopyObject(GameObject src, Dictionary<Object, Object> map, List<Component> made)
		{
			GameObject copy = new GameObject(src.name);
			copy.layer = src.layer;
			copy.tag = src.tag;
			copy.SetActiveFlag(src.active);
			map[src] = copy;
			map[src.transform] = copy.transform;
			copy.transform.localPosition = src.transform.localPosition;
			copy.transform.localRotation = src.transform.localRotation;
			copy.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				Component n = c.CloneComponent();
				copy.AttachComponent(n);
				map[c] = n;
				made.Add(n);
			}
			foreach (Transform child in src.transform.ChildList())
			{
				GameObject cc = CopyObject(child.gameObject, map, made);
				cc.transform.SetParentLocal(copy.transform);
			}
			return copy;
		}

		// Unity serializes the public fields of a script: the copy gets its own arrays and lists,
		// and a reference that leads inside the original hierarchy leads inside the copy.
		internal static void CopyFields(Component from, Component to)
		{
			for (Type t = from.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool serialized = (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false)) || f.IsDefined(typeof(SerializeField), false);
					if (serialized) f.SetValue(to, f.GetValue(from));
				}
			}
		}

		private static void RemapFields(Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) continue;
					object v = f.GetValue(c);
					if (v == null || f.IsInitOnly) continue;
					object n = Remap(v, map);
					if (!ReferenceEquals(n, v)) f.SetValue(c, n);
				}
			}
		}

		private static object Remap(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			if (!ReferenceEquals(o, null))
			{
				Object m;
				return map.TryGetValue(o, out m) ? m : v;
			}
			Array a = v as Array;
			if (a != null && a.Rank == 1)
			{
				Array copy = (Array)a.Clone();
				if (typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
					for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (v is IList && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in (IList)v) list.Add(e == null ? null : Remap(e, map));
				return list;
			}
			return v;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				if (!go.active) continue;
				// For a type that GameObject can be assigned to, such as Object, this stub returns
				// only the active GameObjects and none of their components; Unity's
				// FindObjectsOfType(typeof(Object)) also returns components and other loaded
				// objects.
				if (type.IsAssignableFrom(typeof(GameObject))) { found.Add(go); continue; }
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c)) found.Add(c);
			}
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}

		public static Object[] FindSceneObjectsOfType(Type type) { return FindObjectsOfType(type); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
