/*
 * Window whose lifecycle overrides call the base behaviour and log the window Id. The back button
 * asks the GUI to hide the popup registered as "Shop" and logs this window's type name once the
 * hide promise resolves.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using RSG;

public class UnlockMapWindow : BaseWindow
{
    [Inject] public IShopManager ShopManager { get; set; }

    public override void OnInit()
    {
        base.OnInit();
        Debug.Log(Id + " OnInit");
    }

    public override void OnFocused()
    {
        base.OnFocused();
        Debug.Log(Id + " OnFocused");
    }

    public override void OnUnfocused()
    {
        base.OnUnfocused();
        Debug.Log(Id + " OnUnfocused");
    }

    public void OnBackButton()
    {
        Debug.Log("OnBackButton Clicked");

        Gui.HidePopup("Shop").Then(() =>
        {
            Debug.Log(GetType().Name + " Hidden");
        });
    }

    public void OnPlayButton()
    {
    }

    public void OnBuyButton()
    {
    }
}
