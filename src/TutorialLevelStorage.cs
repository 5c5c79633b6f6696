/*
 * Keeps a text for each tutorial step and fills it from GameDefinitions.tutorialLevelSteps for
 * steps that have no entry yet. Get returns an empty string for steps without an entry.
 */
using UnityEngine;
using System.Collections.Generic;
using RSG;
using Vexe.Runtime.Types;

[CreateAssetMenu(menuName = "Vexe/TutorialLevelStorage")]
public class TutorialLevelStorage : BaseScriptableObject 
{
	#region INSPECTABLE PROPERTIES
	[Show]
	public Dictionary<TutorialLevel.TutorialStep, string> TutorialSteps = new Dictionary<TutorialLevel.TutorialStep, string>();
	#endregion

	#region FUNCTIONS

	[Show]
	void FillStepList()
	{
		foreach(var step in System.Enum.GetValues(typeof(TutorialLevel.TutorialStep)))
		{
			// Existing entries are kept, so a text already set in the asset is not replaced; NONE
			// is never added.
			if(!TutorialSteps.ContainsKey((TutorialLevel.TutorialStep) step) && ((TutorialLevel.TutorialStep)step) != TutorialLevel.TutorialStep.NONE)
			{
				// Steps missing from the defaults still get an entry, holding an empty string.
				TutorialSteps.Add((TutorialLevel.TutorialStep) step, GameDefinitions.tutorialLevelSteps.ContainsKey((TutorialLevel.TutorialStep) step) ? GameDefinitions.tutorialLevelSteps[(TutorialLevel.TutorialStep) step] : string.Empty);
			}	
		}
	}

	[Show]
	void ClearAllTutorialSteps()
	{
		// After clearing, the next Initialize refills every step from the defaults.
		TutorialSteps.Clear();
	}

	#endregion

	#region INTERFACE METHODS
	public IPromise Initialize()
	{
		Debug.Log("TutorialLevelStorage [Initialize]");
		Promise promise = new Promise();

		FillStepList();

		promise.Resolve();
		return promise;
	}

	public string Get(TutorialLevel.TutorialStep step)
	{
		return TutorialSteps.ContainsKey(step)? TutorialSteps[step]: string.Empty; 
	}

	public void Focus(GameObject selection)
	{
		if(selection == null) return;
	}
	#endregion
}
