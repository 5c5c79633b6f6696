/*
 * Debug helper that logs the id of each new window and popup reported by the GUI manager, and can
 * drive a scripted tour of the GUI. TestProcedureStart chains promises so each show, hide or tab
 * change starts only after the previous step and a two-second wait resolve; _testUnderway stays
 * true until the chain finishes. Pressing S opens the SelectHero popup.
 */
using RSG;
using strange.extensions.injector.api;
using TabTale;
using UnityEngine;

public class GUITest : GameView
{
	private bool _testUnderway;

	[Inject]
	public IGUIManager GuiManager { get; set; }

	[Inject]
	public IGameManager GameManager { get; set; }

	private void OnEnable()
	{
		// Handlers are added on enable and removed on disable, so a disabled object stops logging
		// and the manager holds no handler for it.
		GuiManager.OnCurrentPopupChange += OnPopupChange;
		GuiManager.OnCurrentWindowChange += OnWindowChange;
	}

	private void OnDisable()
	{
		GuiManager.OnCurrentPopupChange -= OnPopupChange;
		GuiManager.OnCurrentWindowChange -= OnWindowChange;
	}

	private void OnPopupChange(BaseWindow popup)
	{
		Debug.Log("PopupID: " + popup.Id);
	}

	private void OnWindowChange(BaseWindow window)
	{
		Debug.Log("WindowID: " + window.Id);
	}

	private void TestProcedureStart()
	{
		Debug.Log("Test Procedure Start");
		_testUnderway = true;
		// Each Then returns the next promise, so the chain waits for it; Done ends the chain and
		// clears the flag once the last notification hides.
		GuiManager.ShowNotification("GUI Test Undeway").Then(() => GuiManager.Timer.WaitFor(2f)).Then(() => GuiManager.ShowPopup("Pause"))
			.Then(() => GuiManager.Timer.WaitFor(2f))
			.Then(() => GuiManager.HidePopup("Pause"))
			.Then(() => GuiManager.Timer.WaitFor(2f))
			.Then(() => GuiManager.HideNotification())
			.Then(() => GuiManager.ShowPopup("Shop"))
			.Then(() => GuiManager.Timer.WaitFor(2f))
			.Then(() => GuiManager.ChangeTab("Coins"))
			.Then(() => GuiManager.Timer.WaitFor(2f))
			.Then(() => GuiManager.ChangeTab("Special"))
			.Then(() => GuiManager.Timer.WaitFor(2f))
			.Then(() => GuiManager.ChangeTab("Upgrades"))
			.Then(() => GuiManager.Timer.WaitFor(2f))
			.Then(() => GuiManager.HidePopup("Shop"))
			.Then(() => GuiManager.Timer.WaitFor(2f))
			.Then(() => GuiManager.ShowPopup("Settings"))
			.Then(() => GuiManager.Timer.WaitFor(2f))
			.Then(() => GuiManager.HidePopup("Settings"))
			.Then(() => GuiManager.Timer.WaitFor(2f))
			.Then(() => GuiManager.ShowPopup("SelectHero"))
			.Then(() => GuiManager.Timer.WaitFor(2f))
			.Then(() => GuiManager.HidePopup("SelectHero"))
			.Then(() => GuiManager.Timer.WaitFor(2f))
			.Then(() => GuiManager.ShowPopup("Characters"))
			.Then(() => GuiManager.Timer.WaitFor(2f))
			.Then(() => GuiManager.HidePopup("Characters"))
			.Then(() => GuiManager.Timer.WaitFor(2f))
			.Then(() => GuiManager.ShowNotification("GUI Test Done!"))
			.Then(() => GuiManager.Timer.WaitFor(2f))
			.Then(() => GuiManager.HideNotification())
			.Done(delegate
			{
				Debug.Log("Test over!");
				_testUnderway = false;
			});
	}

	private void TestProcedureStop()
	{
		Debug.Log("Test Procedure Stop");
		_testUnderway = false;
	}

	private void Update()
	{
		if (GuiManager != null && Input.GetKeyDown(KeyCode.S))
		{
			// The current popup id is logged only after the show promise resolves.
			GuiManager.ShowPopup("SelectHero").Done(delegate
			{
				Debug.Log(GuiManager.CurrentPopup.Id);
			});
		}
	}
}
