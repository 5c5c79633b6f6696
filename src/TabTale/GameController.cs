/*
 * Game view whose Win credits one Tests currency to the match and then ends it as Won, while Lose
 * ends it as Lost. Play and Update do nothing.
 */
using UnityEngine;
using TabTale;

namespace TabTale
{
public class GameController : GameView
{	
	
	[HideInInspector]
	public SpriteRenderer Background;
	[Inject]
	public CurrencyStateModel currenyStateModel {get;set;} 
	[Inject]
	public MatchStateModel matchStateModel {get;set;}  

	protected override void Awake()
	{
		base.Awake ();
	}
	
	protected override void Start ()
	{
		base.Start ();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	public void Play()
	{
	}
	
	public void Win()
	{
		matchStateModel.IncreaseCurrencyEarned(Currency.Tests, 1); 			
		matchStateModel.EndMatch(TabTale.MatchStatus.Won);
	}
	
	public void Lose()
	{
		matchStateModel.EndMatch(TabTale.MatchStatus.Lost);
	}
	
	private void OnDestroy ()
    {
        // Frees assets that are no longer referenced once this view is destroyed.
        Resources.UnloadUnusedAssets();
    }
}
}
