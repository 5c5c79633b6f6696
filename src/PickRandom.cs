/*
 * On entering its state, writes an index into the animator's next_idle_state_index parameter and
 * fires pick_next_state. In the scene named Game the index comes from the game's per-frame random
 * value over numberOfVariations; in any other scene it is fixed at 1.
 */
using UnityEngine;
using RSG;

public class PickRandom : StateMachineBehaviour {
	
	public int numberOfVariations;
	int _nextIdleState = 0;

	override public void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{	
		if(Application.loadedLevelName == "Game")
		{
		
		_nextIdleState = Game.game.randomForThisFrame (numberOfVariations);

		animator.SetInteger ("next_idle_state_index", _nextIdleState);
		} else {
			animator.SetInteger ("next_idle_state_index", 1);
			}
		animator.SetTrigger ("pick_next_state");
	}
	
	override public void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}
	
    override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
	{
	}

}
