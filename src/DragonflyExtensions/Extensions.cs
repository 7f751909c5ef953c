using System.Collections.Generic;
using UnityEngine;

namespace DragonflyExtensions
{
	/// <summary>
	/// Small helpers for vectors, transforms, game objects and lists.
	/// </summary>
	public static class Extensions
	{
		/// <summary>
		/// A 2D vector laid flat on the XZ plane: (x, 0, y).
		/// </summary>
		public static Vector3 xzy(this Vector2 v)
		{
			return new Vector3(v.x, 0f, v.y);
		}

		/// <summary>
		/// Turns about the vertical axis only, so the transform faces the target on the XZ plane.
		/// </summary>
		public static void LookAtXZ(this Transform t, Transform target)
		{
			Vector3 dir = target.position - t.position;
			dir.y = 0f;
			if (dir != Vector3.zero)
			{
				t.rotation = Quaternion.LookRotation(dir, Vector3.up);
			}
		}

		/// <summary>
		/// The object's path in the hierarchy, e.g. "Root/Child/Grandchild".
		/// </summary>
		public static string HierarchyPath(this GameObject go)
		{
			string path = go.name;
			Transform parent = go.transform.parent;
			while (parent != null)
			{
				path = parent.name + "/" + path;
				parent = parent.parent;
			}
			return path;
		}

		/// <summary>
		/// The last element, or the default value when the list is empty.
		/// </summary>
		public static T Last<T>(this List<T> list)
		{
			return list.Count > 0 ? list[list.Count - 1] : default(T);
		}
	}
}
