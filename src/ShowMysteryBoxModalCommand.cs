/*
 * Adds the mystery box reward view, loaded from its prefab path, as a modal that carries the
 * injected box data, through the modality manager.
 */
using RSG;
using strange.extensions.command.impl;
using TabTale;
using UnityEngine;

public class ShowMysteryBoxModalCommand : GameCommand
{

	[Inject]
	public MysteryBoxData mbData { get; set; }

	[Inject]
	public IModalityManager modalityManager { get; set; }

	public ShowMysteryBoxModalCommand ()
	{
	}

	public override void Execute ()
	{
		logger.Log (Tag, "Attempting to display mystery box modal");
		modalityManager.Add (new AppModalHandle<MysteryBoxData> ("Prefabs/MysteryBox/MysteryBoxRewardView", mbData), true, true);
	}
}
