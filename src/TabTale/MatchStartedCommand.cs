/*
 * When executed, loads the scene named Game, replacing the current scene.
 */
using RSG;
using strange.extensions.command.impl;
using TabTale;
using UnityEngine;

namespace TabTale
{
	public class MatchStartedCommand : Command
	{
		[Inject]
		public MatchStateData matchDataParam { get; set; }

		public MatchStartedCommand ()
		{
		}

		override public void Execute ()
		{
			Application.LoadLevel ("Game");
		}
	}
}
