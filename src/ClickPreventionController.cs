/*
 * Toggles a panel that covers the UI to stop clicks; Initialize leaves it hidden.
 */
using strange.extensions.injector.api;
using TabTale;
using UnityEngine;

public class ClickPreventionController : GameView
{
	public GameObject Panel;

	public void Initialize()
	{
		Deactivate();
	}

	public void Activate()
	{
		Panel.SetActive(true);
	}

	public void Deactivate()
	{
		Panel.SetActive(false);
	}
}
