using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DevDebug : MonoBehaviour {
    public static void Log (string logString) {
#if UNITY_EDITOR
        Debug.Log(logString);
#endif
    }
    public static void LogError (string logString) {
#if UNITY_EDITOR
        Debug.LogError(logString);
#endif
    }
    
    public static void LogErrorDralara (string logString) {
#if DEBUG_DRALARA
        Debug.LogError(logString);
#endif
    }
    
    public static void LogDralara (string logString) {
#if DEBUG_DRALARA
        Debug.Log(logString);
#endif
    }

    public static void LogMardevmil (string logString) {
#if DEBUG_MARDEVMIL
        Debug.Log(logString);
#endif
    }

	public static void LogDeltaDNA (string eventName, IDictionary<string, object> eventParams = null) {
#if UNITY_EDITOR
		string logFormat = "DebugEvent Name = {0}";
		if (eventParams != null)
		{
			foreach(string param in eventParams.Keys)
			{
				logFormat += String.Format(", {0} = {1}", param, eventParams[param]);
			}
		}

		DevDebug.Log(string.Format(logFormat,eventName));
#endif
	}
}
