/*
 * Relays the end of each UI in or out animation as an injected signal, so listeners learn when the
 * objective message, end screen, revive, pause panel, story intro, mystery box reward and prize
 * list, tutorial and pre-level booster transitions finish. Each public method takes no arguments
 * and dispatches exactly one injected property, so the class keeps no state of its own beyond
 * those references. Injection has to fill the properties before any method runs, since a null
 * property throws when its method is called.
 */
using UnityEngine;
using TabTale;

public class LevelUIAnimEvents : GameView {

	/// <summary>
	/// One signal per transition and direction; listeners subscribe to these signal instances, so
	/// the method that dispatches each one decides which listeners react.
	/// </summary>
	[Inject]
	public ObjectiveSlideInFinished objectiveSlideInFinished { get; set; }
	
	[Inject]
	public ObjectiveSlideOutFinished objectiveSlideOutFinished { get; set; }

    [Inject]
    public EndScreenAnimationInFinished endScreenAnimationInFinished { get; set; }

	[Inject]
	public EndScreenAnimationOutFinished endScreenAnimationOutFinished { get; set; }

    [Inject]
    public ReviveAnimationInFinished reviveAnimationInFinished { get; set; }

    [Inject]
    public ReviveAnimationOutFinished reviveAnimationOutFinished { get; set; }

    [Inject]
    public PausePanelAnimationInFinished pausePanelAnimationInFinished { get; set; }

    [Inject]
    public PausePanelAnimationOutFinished pausePanelAnimationOutFinished { get; set; }

    [Inject]
    public StoryIntroAnimationInFinished storyIntroAnimationInFinished { get; set; }

    [Inject]
    public StoryIntroAnimationOutFinished storyIntroAnimationOutFinished { get; set; } 

	[Inject]
	public ModalMysteryBoxRewardInFinished modalMysteryBoxRewardInFinished { get; set; }

	[Inject]
	public ModalMysteryBoxRewardOutFinished modalMysteryBoxRewardOutFinished { get; set; }

	[Inject]
	public ModalMysteryBoxPrizeListInFinished modalMysteryBoxPrizeListInFinished { get; set; }

	[Inject]
	public ModalMysteryBoxPrizeListOutFinished modalMysteryBoxPrizeListOutFinished { get; set; }

    [Inject]
    public TutorialLevelAnimInFinised tutorialLevelAnimInFinised { get; set; }

    [Inject]
    public TutorialLevelAnimOutFinised tutorialLevelAnimOutFinised { get; set; }

    [Inject]
    public PrelevelBoosterAnimationOutFinished prelevelBoosterAnimationOutFinished { get; set; } 

    [Inject]
    public PrelevelBoosterAnimationInFinished prelevelBoosterAnimationInFinished { get; set; } 

	/// <summary>
	/// Does nothing, because every dependency arrives through the injected properties.
	/// </summary>
	public LevelUIAnimEvents()
	{

	}
	
	/// <summary>
	/// Callers that name these methods by string, as Unity animation events do, stop reaching them
	/// if a method is renamed, so keep the names as they are.
	/// </summary>
	public void AnimEventObjectiveMsgSlideInFinished()
	{
		this.objectiveSlideInFinished.Dispatch();
	}
	
	public void AnimEventObjectiveMsgSlideOutFinished()
	{
		this.objectiveSlideOutFinished.Dispatch();
	}


    /// <summary>
    /// Dispatches the end screen's in signal, though the method name speaks of a slide.
    /// </summary>
    public void AnimEventEndScreenSlideInFinished() {
        this.endScreenAnimationInFinished.Dispatch();
    }

    public void AnimEventEndScreenAnimationOutFinished() {
        this.endScreenAnimationOutFinished.Dispatch();
    }

    public void AnimEventReviveAnimationInFinished() {
        this.reviveAnimationInFinished.Dispatch();
    }

    public void AnimEventReviveAnimationOutFinished() {
        this.reviveAnimationOutFinished.Dispatch();
    }


    public void AnimEventPausePanelAnimationInFinished() {
        this.pausePanelAnimationInFinished.Dispatch();
    }

    public void AnimEventPausePanelAnimationOutFinished() {
        this.pausePanelAnimationOutFinished.Dispatch();
    }

    public void AnimEventStoryIntroAnimationOutFinished() {
        this.storyIntroAnimationOutFinished.Dispatch();
    }

    public void AnimEventStoryIntroAnimationInFinished() {
        this.storyIntroAnimationInFinished.Dispatch();
    }

	public void AnimEventMysteryBoxRewardViewAnimationInFinished()
	{
		this.modalMysteryBoxRewardInFinished.Dispatch();
	}
	
	public void AnimEventMysteryBoxRewardViewAnimationOutFinished()
	{
		this.modalMysteryBoxRewardOutFinished.Dispatch();
	}

	public void AnimEventMysteryBoxPrizeListViewAnimationInFinished()
	{
		this.modalMysteryBoxPrizeListInFinished.Dispatch();
	}
	
	public void AnimEventMysteryBoxPrizeListViewAnimationOutFinished()
	{
		this.modalMysteryBoxPrizeListOutFinished.Dispatch();
	}

    /// <summary>
    /// Same pattern as above, with the names spelled as they stand.
    /// </summary>
    public void AnimEventTutorialLevelAnimInFinised()
    {
        tutorialLevelAnimInFinised.Dispatch();
    }

    public void AnimEventTutorialLevelAnimOutFinised()
    {
        tutorialLevelAnimOutFinised.Dispatch();
    }

	/// <summary>
	/// Each pre-level booster method dispatches the signal of its own direction, even though the
	/// two properties are declared in the reverse order.
	/// </summary>
	public void AnimEventPreLevelBoosterAnimInFinised() {
		prelevelBoosterAnimationInFinished.Dispatch ();  
	}

	public void AnimEventPreLevelBoosterAnimOutFinised() {
		prelevelBoosterAnimationOutFinished.Dispatch ();  
	}

}
