/*
 * Plays the friend character's slide-in, dance wait and exit that accompany a power-up. Start
 * picks which character's visuals and animator to use, then subscribes to the run-start and
 * dance-end signals. OnRunStart sends the character from the start point toward a spot beside the
 * watcher. OnDanceEnd sends it off toward the end position, and Update moves it there each frame.
 * The shared direction field links them: 1 means arriving, -1 leaving and 0 stopped, and finishing
 * an arrival dispatches the dance-start signal.
 */
using UnityEngine;
using System;
using TabTale;

public class DistractingFriend : GameView {

    public Animator tomAnimator;
    public Animator tammyAnimator;
    public Animator hoverboardAnimator;
    private Animator animator;

    public Transform tomVisuals;
    public Transform tammyVisuals;

    public Transform tomRun;
    public Transform tammyRun;

    private Transform tomDance;
    
    public float runSpeed = 1f;

    private float step;
    /// <summary>
    /// Movement mode read by Update. It is set to 1 or -1 only by the two signal handlers and
    /// cleared to 0 when the character reaches its target.
    /// </summary>
    private float direction;

    private Vector3 offsetOnStart;
    private Vector3 desiredPosition;
  
    /// <summary>
    /// Fixed world positions. The character stops at watcherPosition plus offsetOnStart, which is
    /// (2.3, 14, 90).
    /// </summary>
    private Vector3 startPosition = new Vector3(10, 14, 90);
    private Vector3 watcherPosition = new Vector3(-2.2f, 14, 90);
    private Vector3 endPosition = new Vector3(10, 14, 95.08f);

    private Vector3 leftFlip;
    private Vector3 rightFlip;

    private string danceTrigger;
    private string selectedDanceTrigger = string.Empty;

    [Inject]
    public PowerUpStarted powerUpStarted { get;  set; }
    [Inject]
    public PowerUpFinished powerUpFinished { get; set; }
    [Inject]
    public TomRunStarted tomRunStarted { get; set; }
    [Inject]
    public TomDanceStarted tomDanceStarted { get; set; }
    [Inject]
    public TomDanceEnded tomDanceEnded { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }
    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }
    [Inject]
    public ItemConfigModel itemConfigModel { get; set; }

    protected override void Start() {
        base.Start();
        offsetOnStart = new Vector3(4.5f, 0, 0);
        leftFlip = new Vector3(-1f, 1f, 1f);
        rightFlip = new Vector3(1f, 1f, 1f);

        // The friend shown is the opposite of the selected cheater. Selecting TOM shows Tammy and
        // drives Tammy's animator, and selecting TAMMY does the reverse.
        if (GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TOM) {
            tomVisuals.gameObject.SetActive(false);
            tammyVisuals.gameObject.SetActive(true);
            animator = tammyAnimator;
        } else if (GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TAMMY) {
            tomVisuals.gameObject.SetActive(true);
            tammyVisuals.gameObject.SetActive(false);
            animator = tomAnimator;
        }
        
        tomRunStarted.AddListener(OnRunStart);
        tomDanceEnded.AddListener(OnDanceEnd);
    }

    public static T ParseEnum<T>(string value) {
        return (T)Enum.Parse(typeof(T), value, true);
    }

    /// <summary>
    /// Removing the same handlers added in Start stops the signals from calling into a destroyed
    /// view.
    /// </summary>
    protected override void OnDestroy() {
        base.OnDestroy();
        tomRunStarted.RemoveListener(OnRunStart);
        tomDanceEnded.RemoveListener(OnDanceEnd);
    }

    private void OnRunStart() {
        // Setting the position, facing and target here before direction becomes 1 means the next
        // Update starts a fresh approach from the start point.
        transform.position = startPosition;
        transform.localScale = leftFlip;
        desiredPosition = watcherPosition + offsetOnStart;
        animator.SetTrigger("slide_start");
        if (hoverboardAnimator != null)
        {
            hoverboardAnimator.SetTrigger("slide_start");
        }
        direction = 1f;
        soundManager.PlaySound(CustomSoundMapping.Map.TomAppear, TabTale.SoundLayer.Main, false);

        // powerup music
        soundManager.StopSoundLayer(TabTale.SoundLayer.Music);
        soundManager.PlaySound(CustomSoundMapping.Map.MusicPowerupTom, TabTale.SoundLayer.Music, true);
    }
    
    private void OnDanceEnd() {
        desiredPosition = endPosition;
        // The character jumps to its stopping spot before leaving, so the exit always begins from
        // (2.3, 14, 90) and faces the other way.
        transform.position = watcherPosition + offsetOnStart;
        transform.localScale = rightFlip;

        animator.SetTrigger("run");
        if (hoverboardAnimator != null)
        {
            hoverboardAnimator.SetTrigger("run");
        }

        direction = -1f;
        soundManager.PlaySound(CustomSoundMapping.Map.TomLeave, TabTale.SoundLayer.Main, false);

        // powerup music end
        soundManager.StopSoundLayer(TabTale.SoundLayer.Music);
        soundManager.PlaySound(CustomSoundMapping.Map.GameMusic, TabTale.SoundLayer.Music, true);
    }

    private void Update() {
        if (direction != 0f) {
            // With runSpeed 1 and a 0.02 s frame, step is 0.02. The 7.7 unit run from (10, 14, 90)
            // to (2.3, 14, 90) then takes about 385 frames.
            step = runSpeed * Time.deltaTime;
            transform.position = Vector3.MoveTowards(transform.position, desiredPosition, step);
            // MoveTowards returns the target exactly once it is within one step, so checking for a
            // distance of zero ends the move.
            if (Vector3.Distance(transform.position, desiredPosition) == 0) {
                if (direction == 1f) {
                    tomDanceStarted.Dispatch();
                    animator.SetTrigger("slide_stop");
                    if (hoverboardAnimator != null)
                    {
                        hoverboardAnimator.SetTrigger("slide_stop");
                    }
                }
                if (direction == -1f) {
                    animator.SetTrigger("sit");
                    if (hoverboardAnimator != null)
                    {
                        hoverboardAnimator.SetTrigger("sit");
                    }
                }
                // Clearing direction stops further movement and keeps the arrival triggers from
                // firing again on later frames.
                direction = 0f;
            }
        }
    }
}
