/*
 * Animator state behaviour that fires a configured trigger on entering its state.
 */
using UnityEngine;


public class TomStateMachine : StateMachineBehaviour {
	public int numberOfVariations;
	public string theDanceTrigger = string.Empty;

	public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// An empty trigger name means nothing is fired.
		if(theDanceTrigger != string.Empty)
		{
			animator.SetTrigger(theDanceTrigger);
		}
	}
	
	override public void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		
	}
	
	override public void OnStateMachineEnter (Animator animator, int stateMachinePathHash)
	{
		
	}
}
