/*
 * Main menu window that logs init, focus and unfocus after calling the base class. Its shop button
 * only writes a log line.
 */
using UnityEngine;
using TabTale;

public class MenuWindow : BaseWindow
{
    

	public override void OnInit()
	{
		base.OnInit();
		
		Debug.Log(this.Id + " OnInit");
	}
	
	public override void OnFocused()
	{
		base.OnFocused();
		
		Debug.Log(this.Id + " OnFocused");
	}
	
	public override void OnUnfocused()
	{
		base.OnUnfocused();
		
		Debug.Log(this.Id + " OnUnfocused");
	}

    public void OnShopButton()
    {
        Debug.Log("OnShopButton Clicked!");
    }
}
