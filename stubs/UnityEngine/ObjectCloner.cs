// Stand-in for the engine's Object.Instantiate copying (UnityEngine), written for this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	// Copies a GameObject hierarchy the way the engine's serialisation does: public and [SerializeField]
	// fields of every component (all fields of engine components), with references into the copied
	// hierarchy pointed at the copies; arrays and lists are new collections, [Serializable] classes are copied.
	internal static class ObjectCloner
	{
		private const int MaxDepth = 8;
		private static readonly object Skip = new object();

		internal static Object Instantiate(Object original)
		{
			GameObject sourceGo = original as GameObject;
			Component sourceComponent = original as Component;
			if (sourceComponent != null)
			{
				sourceGo = sourceComponent.gameObject;
			}
			if (sourceGo == null)
			{
				Object copy = original.HostShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<object, Object> map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			int savedAsset = EngineHost.s_buildingAsset;
			EngineHost.s_buildingAsset = 0;
			EngineHost.s_suppressAwake++;
			GameObject root;
			try
			{
				root = CloneTree(sourceGo, null, map, pairs);
				foreach (KeyValuePair<Component, Component> pair in pairs)
				{
					CopyFields(pair.Key, pair.Value, map);
				}
				// An asset's copy starts active even if the asset is inactive; Unity keeps the
				// prefab root's own active flag, so an inactive prefab gives an inactive clone.
				root.m_activeSelf = sourceGo.m_isAsset || sourceGo.m_activeSelf;
				root.m_name = sourceGo.m_name + "(Clone)";
				root.m_transform.m_localPosition = sourceGo.m_transform.position;
				root.m_transform.m_localRotation = sourceGo.m_transform.rotation;
				foreach (KeyValuePair<Component, Component> pair in pairs)
				{
					pair.Value.HostOnAttached();
				}
			}
			finally
			{
				EngineHost.s_suppressAwake--;
				EngineHost.s_buildingAsset = savedAsset;
			}

			List<KeyValuePair<GameObject, bool>> before = EngineHost.ActiveStates(root);
			for (int i = 0; i < before.Count; i++)
			{
				before[i] = new KeyValuePair<GameObject, bool>(before[i].Key, false);
			}
			EngineHost.ApplyActivationChanges(before);

			if (sourceComponent != null)
			{
				Object mapped;
				return map.TryGetValue(sourceComponent, out mapped) ? mapped : null;
			}
			return root;
		}

		private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject copy = new GameObject(source.m_name);
			copy.m_activeSelf = source.m_activeSelf;
			copy.layer = source.layer;
			copy.tag = source.tag;
			copy.isStatic = source.isStatic;
			copy.hideFlags = source.hideFlags;
			map[source] = copy;
			map[source.m_transform] = copy.m_transform;

			Transform t = copy.m_transform;
			t.m_localPosition = source.m_transform.m_localPosition;
			t.m_localRotation = source.m_transform.m_localRotation;
			t.m_localScale = source.m_transform.m_localScale;
			if (parent != null)
			{
				t.m_parent = parent;
				parent.m_children.Add(t);
			}

			foreach (Component c in source.m_components.ToArray())
			{
				if (c is Transform || c.m_destroyed)
				{
					continue;
				}
				Component cc = EngineHost.CreateComponent(c.GetType(), copy);
				copy.m_components.Add(cc);
				map[c] = cc;
				pairs.Add(new KeyValuePair<Component, Component>(c, cc));
				Behaviour b = c as Behaviour;
				if (b != null)
				{
					((Behaviour)cc).m_enabled = b.m_enabled;
				}
				EngineHost.RegisterClonedBehaviour(cc as MonoBehaviour);
			}
			foreach (Transform child in source.m_transform.m_children.ToArray())
			{
				if (!child.m_destroyed)
				{
					CloneTree(child.m_gameObject, t, map, pairs);
				}
			}
			return copy;
		}

		private static bool IsEngineType(Type t)
		{
			return t.Assembly == typeof(Object).Assembly;
		}

		private static void CopyFields(Component source, Component target, Dictionary<object, Object> map)
		{
			for (Type t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool engine = IsEngineType(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!engine && !IsSerialized(f))
					{
						continue;
					}
					object value = CloneValue(f.GetValue(source), f.FieldType, map, 0, engine);
					if (value != Skip)
					{
						f.SetValue(target, value);
					}
				}
			}
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
			{
				return false;
			}
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		private static object CloneValue(object value, Type declared, Dictionary<object, Object> map, int depth, bool engine)
		{
			// A null array, list or [Serializable] class stays null in the copy; Unity's
			// serialiser turns such a field into an empty array or list or a new instance.
			if (value == null)
			{
				return null;
			}
			Object uo = value as Object;
			if (uo != null)
			{
				Object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : uo;
			}
			Type type = value.GetType();
			if (type.IsValueType || value is string)
			{
				return value;
			}
			if (value is Delegate)
			{
				return Skip;
			}
			if (depth >= MaxDepth)
			{
				return Skip;
			}
			Array array = value as Array;
			if (array != null)
			{
				if (array.Rank != 1)
				{
					// A multidimensional array is copied shallowly here; Unity does not serialise
					// such arrays, so its copy gets nothing from the original.
					return array.Clone();
				}
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					object element = CloneValue(array.GetValue(i), type.GetElementType(), map, depth + 1, engine);
					copy.SetValue(element == Skip ? null : element, i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)value;
				IList copy = (IList)Activator.CreateInstance(type);
				Type elementType = type.GetGenericArguments()[0];
				foreach (object element in list)
				{
					object e = CloneValue(element, elementType, map, depth + 1, engine);
					copy.Add(e == Skip ? null : e);
				}
				return copy;
			}
			if (engine)
			{
				return value;
			}
			if (type.IsSerializable && (type.Namespace == null || !type.Namespace.StartsWith("System")) && !type.IsAbstract)
			{
				object copy = NewInstance(type);
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!IsSerialized(f))
						{
							continue;
						}
						object v = CloneValue(f.GetValue(value), f.FieldType, map, depth + 1, false);
						if (v != Skip)
						{
							f.SetValue(copy, v);
						}
					}
				}
				return copy;
			}
			return Skip;
		}

		private static object NewInstance(Type type)
		{
			try
			{
				return Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
				return RuntimeHelpers.GetUninitializedObject(type);
			}
		}
	}
}
