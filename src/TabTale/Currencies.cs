using strange.extensions.solutions.mediation.impl;
using UnityEngine;

#if UNITY_EDITOR || DEBUG
using Slash.Unity.DataBind.Core.Data;
using LiveSpreadSheetImporter;
using UnityEditor;
#endif
using Stores;
using RSG;
using Debug = UnityEngine.Debug;

namespace TabTale
{
	public class Currencies : MonoBehaviour
	{
		public Currencies(){
		}
	}
}
