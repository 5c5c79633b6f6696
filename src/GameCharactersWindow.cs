/*
 * Game characters window that logs each lifecycle event after the base implementation runs. Its
 * back button hides the popup registered as "Shop", then logs.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class GameCharactersWindow : BaseWindow
{
    [Inject]
    public IShopManager ShopManager{ get; set;}
	
	public override void OnInit()
	{
		base.OnInit();
		
		Debug.Log(this.Id + " OnInit");
	}
	
	public override void OnFocused ()
	{
		base.OnFocused();

		Debug.Log(this.Id + " OnFocused");
	}

	public override void OnUnfocused()
	{
		base.OnUnfocused();

		Debug.Log(this.Id + " OnUnfocused");
	}

	public void OnBackButton()
	{
		Debug.Log("OnBackButton Clicked");
        // The log line runs after the "Shop" popup has finished hiding.
        Gui.HidePopup("Shop").Then(() => 
           {
           		Debug.Log(GetType().Name + " Hidden");
           });
	}

}
