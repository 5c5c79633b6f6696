/*
 * Calls to Log, including the building of their arguments, are compiled out unless the DEBUG_TEST
 * symbol is defined.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class DebugTest
{
	[System.Diagnostics.Conditional("DEBUG_TEST")]
	public static void Log(string message, string type = "")
	{
		Debug.Log("msg: " + message + " type: " + type);
	}
}
