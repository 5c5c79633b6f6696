/*
 * Loads a Unity scene by name or by build index, passing the argument to Application.LoadLevel.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace TabTale
{
	public class UIChangeScene : MonoBehaviour
	{
		[Inject]public MatchStateModel match { get; set; }

		public void LoadLevel (string level)
		{
			Application.LoadLevel (level);
		}

		public void LoadLevel (int levelIndex)
		{
			Application.LoadLevel (levelIndex);
		}
	}
}
