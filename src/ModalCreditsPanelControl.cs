/*
 * Auto-scrolls the credits text upward after a short delay, and dragging pauses the scroll. Update
 * calls one delegate chain, and its members are swapped to move between stages: a delay countdown,
 * then the scroll, then nothing. The credits out signal puts the text back at its starting height
 * and restores the delay.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Sirenix.OdinInspector;
using strange.extensions.injector;
using TabTale;

public class ModalCreditsPanelControl : GameView, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [Inject]
     public ModalCreditsAnimationOUT modalCreditsAnimationOUT { get; set; }
     
     public Transform ScrollableText;
     private float maxUpPos;
     private float startPos;
     
     private float speedOfMoving = 300;

     private float movingStep;

     private float delayTime = 1.25f;

     private delegate void Updater();

     private Updater updater;

     
    protected override void Start()
    {
        base.Start();
        startPos = ScrollableText.transform.localPosition.y ;
        // Scrolling stops once the text's local y reaches this height.
        maxUpPos = -800f;
        
    }

    protected override void OnEnable ()
    {
        base.OnEnable ();
        // IdleVoid keeps the chain non-empty, so Update's call does not hit a null delegate once
        // every other stage has been removed.
        this.updater += this.IdleVoid;
        // Removing before adding keeps a single copy of the delay stage when the object is enabled
        // again.
        this.updater -= this.DelayStartOfMovigText;
        this.updater += this.DelayStartOfMovigText;
        modalCreditsAnimationOUT.AddListener(ResteMe);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        modalCreditsAnimationOUT.RemoveListener(ResteMe);
    }

    private void Update()
    {
        this.updater();
    }


    void ResteMe()
    {
        delayTime = 1.25f;
        movingStep = Time.unscaledDeltaTime*speedOfMoving;
        movingStep = Mathf.RoundToInt(movingStep);
        ScrollableText.localPosition = new Vector3(ScrollableText.transform.localPosition.x, startPos,ScrollableText.localPosition.z);
    }

    void IdleVoid()
    {

    }

    void DelayStartOfMovigText()
    {
        // Unscaled time keeps the delay and the scroll running even when the time scale is zero.
        delayTime-=Time.unscaledDeltaTime;
        if(delayTime < 0)
        {
            this.updater -= DelayStartOfMovigText;
            this.updater -= MovingText;
            this.updater += MovingText;
        }
    }

    void MovingText()
    {
        if(ScrollableText.localPosition.y < maxUpPos)
        {
            // At 300 units per second and 60 frames per second, this is about 5 units per frame.
            movingStep = Time.unscaledDeltaTime*speedOfMoving;
            ScrollableText.localPosition.Normalize();
            ScrollableText.transform.localPosition += Vector3.up * movingStep;
        }
        else
        {
            ScrollableText.localPosition = new Vector3(ScrollableText.transform.localPosition.x, maxUpPos,ScrollableText.localPosition.z);
            this.updater -= MovingText;
        }
    }

    void HideText()
    {

    }

    public void OnBeginDrag(PointerEventData point)
    {
        this.updater -= MovingText;
    }

    public void OnDrag(PointerEventData point)
    {

    }

    public void OnEndDrag(PointerEventData point)
    {
        this.updater += MovingText;
    }
}
