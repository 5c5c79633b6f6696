/*
 * Credits window that logs its lifecycle callbacks after the base class handles them. Its back
 * button hides the popup with id "Shop" and logs once that hide completes.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class CreditsWindow : BaseWindow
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
        // The Then callback runs after the "Shop" popup has finished hiding.
        Gui.HidePopup("Shop").Then(() => 
           {
           		Debug.Log(GetType().Name + " Hidden");
           });
	}

}
