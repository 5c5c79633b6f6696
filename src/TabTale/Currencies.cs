using UnityEngine;

#if UNITY_EDITOR || DEBUG
using UnityEditor;
#endif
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
