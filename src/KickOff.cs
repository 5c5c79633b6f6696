/*
 * Runs at scene start: spawns the back-button listener, hands it the age-gate popup if one is
 * found, then, unless the game manager is already initialized, initializes the injected services
 * one after another through a promise chain. Each step starts only after the previous promise
 * resolves, so later services can rely on earlier ones.
 */
using strange.extensions.mediation.impl;
using TabTale;
using UnityEngine;
using UnityEngine.SceneManagement;
using RSG;

public class KickOff : GameView 
{
	public GameObject BackButtonListener;


	[Inject]
	public IGameManager GameManager { get; set; }

	[Inject]
	public IGUIManager GuiManager { get; set; }
	
	[Inject]
	public IShopManager ShopManager { get; set; }
	
	[Inject]
	public IItemManager ItemManager { get; set; }

	[Inject]
	public IGraffitiManager GraffitiManager{ get; set;}
	
	[Inject]
	public GameStorage GameStorage { get; set; }
	
	[Inject]
	public GraffitiStorage GraffitiStorage { get; set; }    
	
	[Inject]
	public SpriteStorage SpriteStorage { get; set; }
	
	[Inject]
	public TutorialLevelStorage TutorialLevelStorage { get; set; }

    [Inject]
    public MapStateModel MapStateModel { get; set; }

    protected override void Start()
    {
		base.Start ();

		GameObject spawnedButtonListener = Instantiate(BackButtonListener) as GameObject;
		TapToPlayNativeBackHandler backHnadler = spawnedButtonListener.GetComponent<TapToPlayNativeBackHandler>();
		
		if (backHnadler != null)
		{
			// GameObject.Find returns only active objects, while the true argument below also
			// searches inactive children, so a hidden dialog is still found.
			GameObject canvasTapToPlay = GameObject.Find("CanvasTapToPlay");
			if (canvasTapToPlay != null)
			{
				ModalUnderAgeScreenPopup ageGateDialog = canvasTapToPlay.transform.GetComponentInChildren<ModalUnderAgeScreenPopup>(true);
				if (ageGateDialog != null)
				{
					backHnadler.AgeGateGameObject = ageGateDialog.gameObject;
				}
			}
		}

        // A failure in any step skips the remaining steps and goes to Catch, which only logs the
        // message; Done ends the chain.
        if(!GameManager.IsInitialized)
		    GameManager.Initialize()
				.Then(() => GameStorage.Initialize())
                .Then(() => GraffitiStorage.Initialize())
				.Then(() => SpriteStorage.Initialize())
				.Then(() => GuiManager.Initialize())
                .Then(() => GraffitiManager.Initialize())
				.Then(() => ShopManager.Initialize())
				.Then(() => ItemManager.Initialize())
				.Then(() => TutorialLevelStorage.Initialize())
		        .Then(() =>
					Debug.Log("Managers Initialized")
		        )
		        .Catch((ex) =>
		        {
					Debug.Log ("[KickOff] Not properly Initialized! " + ex.Message + " ");
		        })
		        .Done();
    }
}
