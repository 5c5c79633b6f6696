/*
 * When a 2D collider enters the trigger, the entering object's name is dispatched through the
 * injected CharacterSelectionNewElementInCenter signal.
 */
using UnityEngine;
using TabTale;

public class CenterTriger : GameView 
{
	public CenterTriger()
	{

	}

	[Inject]
	public CharacterSelectionNewElementInCenter characterSelectionNewElementInCenter { get; set;}

	void OnTriggerEnter2D(Collider2D other)
	{
		characterSelectionNewElementInCenter.Dispatch (other.gameObject.name);
	}
}
