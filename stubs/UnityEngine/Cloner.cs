// Stand-in for the Unity engine: Instantiate clones a hierarchy; references inside it point at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Clones a GameObject hierarchy, then rewrites each copied component's fields so that
	/// references into the copied tree point at the copies. Behaviours are registered with
	/// PlayerLoop only after all remapping, then woken together if the copy is active.
	/// </summary>
	internal static class Cloner
	{
		internal static Object Clone(Object original, Transform parent)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
				return original.ShallowCopy();
			var map = new Dictionary<Object, Object>();
			GameObject copy = copyTree(source, map);
			copy.name = source.name + "(Clone)";
			foreach (var pair in map.ToArray())
				if (pair.Value is Component c && !(c is Transform)) remapFields(c, map);
			if (parent != null) copy.transform.SetParent(parent, false);
			foreach (var pair in map)
				if (pair.Value is MonoBehaviour mb) PlayerLoop.ComponentAdded(mb, false);
			if (copy.activeInHierarchy) PlayerLoop.ActivationChanged(copy, true);
			return map[original];
		}

		static GameObject copyTree(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name);
			go.activeSelfValue = source.activeSelf;
			go.layer = source.layer;
			go.tag = source.tag;
			map[source] = go;
			Transform st = source.transform, t = go.transform;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			map[st] = t;
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				var clone = (Component)c.ShallowCopy();
				if (clone is MonoBehaviour mb) { mb.awoken = mb.started = mb.startQueued = false; }
				resetLists(clone);
				go.AddCopiedComponent(clone);
				map[c] = clone;
			}
			foreach (Transform child in st.children)
			{
				GameObject childCopy = copyTree(child.gameObject, map);
				childCopy.transform.SetParent(t, false);
			}
			return go;
		}

		// MonoBehaviour's own bookkeeping lists must not be shared with the original.
		static void resetLists(Component clone)
		{
			if (!(clone is MonoBehaviour)) return;
			foreach (FieldInfo f in typeof(MonoBehaviour).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
				if (f.FieldType.IsGenericType) f.SetValue(clone, Activator.CreateInstance(f.FieldType));
		}

		internal static IEnumerable<FieldInfo> userFields(Type type)
		{
			for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		static void remapFields(Component c, Dictionary<Object, Object> map)
		{
			var copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			foreach (FieldInfo f in userFields(c.GetType()))
				f.SetValue(c, remap(f.GetValue(c), map, copies));
		}

		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		// Serialized data is copied by value, as Unity does; references to objects of the cloned hierarchy point at the clones.
		static object remap(object value, Dictionary<Object, Object> map, Dictionary<object, object> copies)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : value;
			// Within one component, an object reached through two fields gets one shared copy
			// here, whereas Unity's serialization of plain serializable classes gives each
			// reference its own copy.
			if (copies.TryGetValue(value, out object done)) return done;
			if (value is Delegate d)
				return d.Target is Object t && map.TryGetValue(t, out Object target) && d.GetInvocationList().Length == 1 ? Delegate.CreateDelegate(d.GetType(), target, d.Method) : value;
			if (value is Array array)
			{
				// Byte arrays are shared with the original here rather than copied as Unity does.
				if (value is byte[]) return value;
				var copy = (Array)array.Clone();
				copies[value] = copy;
				for (int i = 0; i < copy.Length; i++) copy.SetValue(remap(copy.GetValue(i), map, copies), i);
				return copy;
			}
			Type type = value.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(type);
				copies[value] = copy;
				foreach (object e in (IList)value) copy.Add(remap(e, map, copies));
				return copy;
			}
			if (type.IsClass && type.IsSerializable)
			{
				object copy = memberwiseClone.Invoke(value, null);
				copies[value] = copy;
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(copy, remap(f.GetValue(copy), map, copies));
				return copy;
			}
			return value;
		}
	}
}
