using System;
using System.Reflection;
using UnityEngine;

public static class GameObjectExtensions
{
	/// <summary>
	/// Adds a component of source's type and copies over what Unity would serialize for it: its
	/// public and [SerializeField] fields (not private state, statics or delegates) and, for a
	/// built-in component, its settable properties.
	/// </summary>
	public static T AddComponent<T>(this GameObject go, T source) where T : Component
	{
		Type type = source.GetType();
		Component copy = go.AddComponent(type);
		bool script = source is MonoBehaviour;
		Type stop = script ? typeof(MonoBehaviour) : typeof(Component);
		for (Type t = type; t != stop; t = t.BaseType)
		{
			foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				bool serialized = field.IsPublic ? !field.IsDefined(typeof(NonSerializedAttribute), false) : field.IsDefined(typeof(SerializeField), true);
				if (serialized && !field.IsInitOnly && !typeof(Delegate).IsAssignableFrom(field.FieldType))
				{
					field.SetValue(copy, field.GetValue(source));
				}
			}
			if (script)
			{
				continue;
			}
			foreach (PropertyInfo property in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
			{
				if (property.CanRead && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0)
				{
					try
					{
						property.SetValue(copy, property.GetValue(source));
					}
					catch (Exception)
					{
						// Properties Unity refuses to copy on a live component are left as they are.
					}
				}
			}
		}
		return (T)copy;
	}
}
