/*
 * Extension methods that return a GameObject's name and a string's upper-case form.
 */
using UnityEngine;

public static class ExtensionMethodTest
{
	public static string GetGameObjectName(this GameObject go)
	{
		return go.name;
	}

	public static string GetUpperCase(this string s)
	{
		return s.ToUpper();
	}
}
