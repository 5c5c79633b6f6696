/*
 * Animates a GameObject's uniform scale through a multicast delegate that Update invokes every
 * frame, and the public methods change which step methods are chained onto it. StartPulse
 * activates the object and chains FadeIn, which grows the scale by fadeFactor per second until it
 * reaches 1. FadeIn then hands over to Pulse, which oscillates the scale between 0.9 and 1.2.
 * StopPulse replaces whatever is running with FadeOut, which shrinks the scale to 0 and
 * deactivates the object, while KillPulse zeroes the scale at once.
 */
using UnityEngine;

public class Pulsar : MonoBehaviour
{
    private delegate void Updater();

    private float currentScale;
    float scaleDownLimit = 0.9f;
    float scaleUpLimit = 1.2f;

    public float fadeFactor = 10;
    bool directionUp = true;

    Vector3 startScale = Vector3.one;

    bool unscaledTime;

    public bool active;

    /// <summary>
    /// Start chains Empty and no method removes it, so once Start has run the delegate stays
    /// non-null for Update even after every other step is removed.
    /// </summary>
    Updater updater;

    void Start()
    {
        updater += Empty;
        active = false;
    }

    // Update is called once per frame
    void Update()
    {
        updater();
    }

    void Empty()
    {

    }

    public void StartPulse(bool unscaledTime = false)
    {
        active = true;
        
        this.unscaledTime = unscaledTime;
        gameObject.SetActive(true);
        // Removing before adding keeps FadeIn chained once when StartPulse is called repeatedly;
        // removing a method that is not in the chain does nothing.
        updater -= FadeIn;
        updater += FadeIn;
    }

    public void StopPulse()
    {
        updater -= Pulse;
        updater -= FadeIn;
        updater -= FadeOut;
        // Pulse and FadeIn are dropped so that only FadeOut changes the scale, starting from
        // wherever the scale currently is.
        updater += FadeOut;
    }

    float GetScaleAmount()
    {
        float result = 0;
        if (unscaledTime)
            result = Time.unscaledDeltaTime;
        else
        {
            // With timeScale at 0 the step is 0, so scaled-time animations freeze while the game
            // is paused.
            if (Time.timeScale != 0)
            {
                result = Time.deltaTime;
            }
            else
            {
                result = 0;
            }
        }
        return result;
    }

    /// <summary>
    /// makes the object growing and dieing by scale
    /// </summary>
    void Pulse()
    {
        float s = GetScaleAmount();
        // The pulse runs at a third of the fade speed: at 60 fps s is about 0.0056 per frame, so a
        // sweep from 0.9 to 1.2 takes about 54 frames.
        if (s > 0)
            s /= 3;

        if (directionUp)
            currentScale += s;
        else
            currentScale -= s;

        if (currentScale > scaleUpLimit)
        {
            directionUp = false;
        }
        else if (currentScale < scaleDownLimit)
        {
            directionUp = true;
        }

        // A value that overshoots a limit is not applied, so the visible scale stays between 0.9
        // and 1.2 while the direction turns around.
        if (currentScale <= scaleUpLimit && currentScale >= scaleDownLimit)
        {
            Vector3 newScale = new Vector3(currentScale, currentScale, currentScale);
            gameObject.transform.localScale = newScale;
        }

        // A single large step, such as one from a long frame, that jumps past 1.3 resets the scale
        // to the lower limit.
        if (currentScale > scaleUpLimit + 0.1f)
            currentScale = scaleDownLimit;
    }

    /// <summary>
    /// scales the object up in order to have a smooth fade in, then starts pulsing
    /// </summary>
    void FadeIn()
    {
        float s = GetScaleAmount();

        // With the default fadeFactor of 10 at 60 fps, each frame adds about 0.167, so a fade from
        // 0 reaches 1 in about 6 frames.
        currentScale += fadeFactor * s;

        if (currentScale >= 1)
        {
            updater -= FadeIn;
            // Clamping to 1 starts Pulse inside its 0.9 to 1.2 band, moving in whatever direction
            // the last pulse left in directionUp.
            currentScale = 1;
            updater -= Pulse;
            updater += Pulse;
        }

        Vector3 newScale = new Vector3(currentScale, currentScale, currentScale);
        gameObject.transform.localScale = newScale;
    }

    /// <summary>
    /// fades out the object and sets it to inactive
    /// </summary>
    void FadeOut()
    {
        float s = GetScaleAmount();

        currentScale -= fadeFactor * s;

        if (currentScale <= 0)
        {
            updater -= FadeIn;
            updater -= FadeOut;
            currentScale = 0;
            this.active = false;
        }

        gameObject.transform.localScale = new Vector3(currentScale, currentScale, currentScale);
        // The exact comparison works because the branch above assigns 0 whenever the scale reaches
        // or passes it.
        if (currentScale == 0)
            gameObject.SetActive(false);
    }

    public void KillPulse()
    {
        updater -= Pulse;
        updater -= FadeOut;
        updater -= FadeIn;
        // Unlike FadeOut, this skips the animation and leaves the GameObject active at zero scale.
        currentScale = 0;
        
        
        gameObject.transform.localScale = new Vector3(0, 0, 0);
        this.active = false;
        
    }

}
