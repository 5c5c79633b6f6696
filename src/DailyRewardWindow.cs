/*
 * Daily reward window that logs init, focus and unfocus after calling the base handlers. Its back
 * button hides the "Shop" popup and logs when the hide is done.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class DailyRewardWindow : BaseWindow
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
        // The logging runs only once the hide finishes.
        Gui.HidePopup("Shop").Then(() => 
           {
           		Debug.Log(GetType().Name + " Hidden");
           });
	}

}
