/*
 * When executed, loads the scene named Map, replacing the current scene.
 */
using RSG;
using strange.extensions.command.impl;
using TabTale;
using UnityEngine;

namespace TabTale
{
	public class MatchEndedCommand : Command
	{

		public MatchEndedCommand ()
		{
		}

		override public void Execute ()
		{
			Application.LoadLevel ("Map");
		}
	}
}
