/*
 * Holds inspector references to an Animation and a Patron plus an injected feeding-ended signal;
 * StartPulsing and Update only write yellow-tagged debug log messages.
 */
using TabTale;
using UnityEngine;

public class PulseOnce : MonoBehaviour
{
    public Animation pulseAnimation;
    public Patron patron;

    [Inject]
    public FeedingEnded feedingEnded { get; set; }

    bool pulsing = false;

    void Start()
    {

    }

    public void StartPulsing()
    {
        Debug.Log("<color=yellow>START PULSING</color>");
    }

    // Update is called once per frame
    void Update()
    {
        Debug.Log("<color=yellow>*</color>");
    }
}
