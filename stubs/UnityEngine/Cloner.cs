// Stand-in for the Unity engine: Instantiate clones a hierarchy; references inside it point at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Clone(Object original, Transform parent)
		{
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
				if (clone is MonoBehaviour mb) { mb.awoken = mb.started = mb.startQueued = false; mb.coroutines.Clear(); mb.invokes.Clear(); }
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
			foreach (FieldInfo f in userFields(c.GetType()))
			{
				object value = f.GetValue(c);
				if (value is Object o) { if (map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped); }
				else if (value is Array array && !(value is byte[]))
				{
					var copy = (Array)array.Clone();
					for (int i = 0; i < copy.Length; i++)
						if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object mapped)) copy.SetValue(mapped, i);
					f.SetValue(c, copy);
				}
				else if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
				{
					var copy = (IList)Activator.CreateInstance(value.GetType());
					foreach (object e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out Object mapped) ? mapped : e);
					f.SetValue(c, copy);
				}
			}
		}
	}
}
