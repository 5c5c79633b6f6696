/*
 * Starts a match by passing a level config id to the injected match state model.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace TabTale
{
	public class UIStartMatch : GameView
	{
		[Inject] public MatchStateModel matchModel {get;set;}

		public UIStartMatch ()
		{
		}

		public void StartMatch (string levelConfigId)
		{
			matchModel.StartMatchInLevel (levelConfigId);
		}
	}
}
