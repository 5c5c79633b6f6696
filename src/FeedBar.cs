/*
 * Shows a circular feeding progress bar over a patron's emoticon icon and reacts to feeding
 * signals subscribed in Start and dropped in OnDestroy. FeedingUpdate moves the bar and sets its
 * fill, FeedingStarted resets it, and FeedingEnded either starts a pulse or hides the bar. Update
 * calls the updater delegate every frame. That delegate normally holds only no-op methods;
 * PulseUpdater joins it for one pulse, after which the bar returns to idle and hides unless a new
 * feed has begun. The fill sprite follows the patron's mood unless the Pookie powerup forces pink.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class FeedBar : GameView
{
    public Sprite emoticonGreen;
    public Sprite emoticonOrange;
    public Sprite emoticonRed;
    public Sprite emoticonPink;
    public Sprite emoticonNoFood;

    public Sprite progressGreen;
    public Sprite progressOrange;
    public Sprite progressRed;
    public Sprite progressPink;

    public GameObject halfScore;
    public Image fillCircle;
    public Image x2Image;
    public ParticleSystem glowParticleSystem;
    public Animator pulseAnimator;

    public bool isFeeding;

    public Animator animator;

    [HideInInspector]
    public Patron patron;

    [HideInInspector]
    PulseOnce pulseOnce;

    delegate void Updater();
    /// <summary>
    /// Per-frame callback chain run by Update; starting it with EmptyUpdater keeps it non-null
    /// after PulseUpdater removes itself.
    /// </summary>
    Updater updater;

    [Inject]
    public PatronSwitchMood patronSwitchMood { get; set;}
    [Inject]
    public FeedingUpdate feedingUpdate { get; set; }
    [Inject]
    public FeedingStarted feedingStarted { get; set; }
    [Inject]
    public FeedingEnded feedingEnded { get; set; }
    [Inject]
    public TeleportationSucceeded teleportationSucceeded { get; set; }

    Animation pulseAnimation;

    /// <summary>
    /// Length in seconds of the Animation clip, which is how long one pulse lasts.
    /// </summary>
    float pulseAnimLength;
    bool isBarPulsing = false;
    float pulseTimeCounter = 0f;
    
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        updater = EmptyUpdater;
        updater += EmptyUpdater;

        pulseAnimation = GetComponent<Animation>();
        // Requires an Animation component with a clip on the same object.
        pulseAnimLength = pulseAnimation.clip.length;
        
        patronSwitchMood.AddListener(OnPatronSwitchMood);
        feedingUpdate.AddListener(OnFeedingUpdate);
        feedingStarted.AddListener(OnFeedingStarted);
        feedingEnded.AddListener(OnFeedingEnded);
        teleportationSucceeded.AddListener(OnTeleportationSucceeded);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        patronSwitchMood.RemoveListener(OnPatronSwitchMood);
        feedingUpdate.RemoveListener(OnFeedingUpdate);
        feedingStarted.RemoveListener(OnFeedingStarted);
        feedingEnded.RemoveListener(OnFeedingEnded);
        teleportationSucceeded.RemoveListener(OnTeleportationSucceeded);
    }

    protected override void OnEnable()
    {

    }

    void Update()
    {
        updater();
    }

    Seat getSeatAt(Vector3 position)
    {
        int layerMask = LayerMask.GetMask("TouchAreas");

        RaycastHit2D hit = Physics2D.Raycast(position, Vector2.zero, 100, layerMask);

        if (hit.collider == null)
        {
            return null;
        }

        return hit.collider.gameObject.GetComponent<Seat>();
    }

    public void SetColorBasedOnMoodAndModifiers(PatronConfigData.Mood mood)
    {                 
        // The Pookie powerup overrides mood colouring.
        if(Game.game.powerupManager.isPookieActive())
        {
            fillCircle.sprite = progressPink;
        }
        else
        {
            SetColorBasedOnMood(mood);
        }
    }

    public void SetColorBasedOnMood(PatronConfigData.Mood mood)
    {
        // Moods not listed here leave the current sprite unchanged.
        switch (mood)
        {
            case PatronConfigData.Mood.CALM:
                fillCircle.sprite = progressGreen;
                break;
            case PatronConfigData.Mood.ANNOYED:
                fillCircle.sprite = progressOrange;
                break;
            case PatronConfigData.Mood.ANGRY:
                fillCircle.sprite = progressRed;
                break;
        }
    }

    void OnPatronSwitchMood(PatronConfigData.Mood newMood, Patron patron)
    {
        // Ignores mood changes of other patrons, and of this patron when it is not feeding.
        if(this.patron == patron && patron.isFeeding())
        {
            SetColorBasedOnMoodAndModifiers(newMood);
        }
    }

    void OnFeedingUpdate(float amount, Patron _patron)
    {
        transform.position = _patron.EmoticonIcon.transform.position;       

        // The position follows even while hidden; the fill is set only when active.
        if(gameObject.activeSelf)
            fillCircle.fillAmount = amount;
    }

    void OnFeedingStarted(Patron patron)
    {
        isFeeding = true;
        fillCircle.fillAmount = 0;
    }

    void OnFeedingEnded(Patron patron, bool feedCycleCompleted)
    {
        isFeeding = false;     

        // A completed cycle keeps the bar visible while it pulses; isBarPulsing stops the branch
        // below from hiding it.
        if (feedCycleCompleted)
        {
            isBarPulsing = true;
            animator.SetTrigger("pulse");
            glowParticleSystem.Emit(1);
            glowParticleSystem.startLifetime = glowParticleSystem.startLifetime;
            // Removing before adding keeps at most one PulseUpdater in the chain, so repeated
            // completions during a pulse keep a single timer running.
            updater -= PulseUpdater;
            updater += PulseUpdater;           
        }
        
        if (!feedCycleCompleted && !isBarPulsing)
        {
            animator.SetTrigger("idle");
            transform.gameObject.SetActive(false);
        }
    }

    public void OnAnimFeedBarPulseEnded()
    {

    }

    void OnTeleportationSucceeded(Patron patron, Seat seat)
    {
        transform.position = patron.EmoticonIcon.transform.position;
    }

    void PulseUpdater()
    {
        // Adds Time.fixedDeltaTime once per Update call. For example, with a 0.5 s clip and a 0.02
        // s fixed step, the pulse ends after 25 frames.
        pulseTimeCounter += Time.fixedDeltaTime;

        if (pulseTimeCounter >= pulseAnimLength)
        {
            updater -= PulseUpdater;
            pulseTimeCounter = 0;
            isBarPulsing = false;
            animator.SetTrigger("idle");
            // A feed that began during the pulse keeps the bar shown.
            if (!isFeeding)
            {
                transform.gameObject.SetActive(false);
            }
        }
    }

    void EmptyUpdater()
    {

    }
}
