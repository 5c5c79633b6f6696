// Stand-in for the maker's game framework: the extension helpers the scripts call on collections,
// transforms and vectors.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TabTale
{
	public static class EnumerableExtensions
	{
		/// <summary>Runs the action on each element, in order (arrays, dictionaries and other sequences).</summary>
		public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
		{
			foreach (var item in source.ToList()) action(item);
		}

		/// <summary>The largest value, or 0 when there is none.</summary>
		public static int Max(IEnumerable<int> values)
		{
			return values.DefaultIfEmpty(0).Max();
		}
	}

	public static class TransformExtensions
	{
		/// <summary>The direct children, as a list that stays valid while they are moved or destroyed.</summary>
		public static List<Transform> GetChildren(this Transform transform)
		{
			var children = new List<Transform>();
			for (int i = 0; i < transform.childCount; i++) children.Add(transform.GetChild(i));
			return children;
		}

		public static float GetWidth(this RectTransform rect) { return rect.sizeDelta.x; }

		public static float GetHeight(this RectTransform rect) { return rect.sizeDelta.y; }

		public static void SetWidth(this RectTransform rect, float width) { rect.sizeDelta = new Vector2(width, rect.sizeDelta.y); }

		public static void SetHeight(this RectTransform rect, float height) { rect.sizeDelta = new Vector2(rect.sizeDelta.x, height); }

		public static void SetSize(this RectTransform rect, Vector2 size) { rect.sizeDelta = size; }
	}

	public static class VectorExtensions
	{
		/// <summary>The vector moved by the given amounts along each axis.</summary>
		public static Vector3 Add(this Vector3 v, float x = 0, float y = 0, float z = 0)
		{
			return new Vector3(v.x + x, v.y + y, v.z + z);
		}
	}
}
