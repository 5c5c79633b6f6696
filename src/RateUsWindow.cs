/*
 * A popup window that logs its init and focus events and, on back, hides the popup registered as
 * "Shop" rather than itself.
 */
using UnityEngine;

public class RateUsWindow : BaseWindow
{

	#region Injected

	[Inject]
	public IShopManager ShopManager { get; set; }

	#endregion

	public override void OnInit()
	{
		base.OnInit();

		UnityEngine.Debug.Log(Id + " OnInit");
	}

	public override void OnFocused()
	{
		base.OnFocused();

		UnityEngine.Debug.Log(Id + " OnFocused");
	}

	public override void OnUnfocused()
	{
		base.OnUnfocused();

		UnityEngine.Debug.Log(Id + " OnUnfocused");
	}

	public void OnBackButton()
	{
		UnityEngine.Debug.Log("OnBackButton Clicked");

		Gui.HidePopup("Shop").Then(() => 
		{
			UnityEngine.Debug.Log(GetType().Name + " Hidden");
		});
	}

	public void OnLaterButton()
	{

	}

	public void OnRateNowButton()
	{

	}
}
