/*
 * Runs an alarm overlay. While the object is active it plays its AudioSource and runs a coroutine
 * that flashes two wave objects. It hides itself when the ShowEndScreen signal fires. Hiding goes
 * through OnDisable, which stops the sound and kills the animation job, so deactivating the object
 * is the single step that shuts everything down. MoveLeft and Center shift the overlay sideways
 * and toggle the LeftSide images.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TabTale;


public class AlarmControllers : GameView
{
    /// <summary>
    /// Handle to the running flash coroutine; it is replaced on each enable and killed on disable.
    /// </summary>
    Job _animationJob;
    [Inject]
	public ShowEndScreen ShowEndScreen { set; get; }

    public AudioSource AudioSource;
    public GameObject Wave1;
    public GameObject Wave2;
    public float Delay = 0.1f;


    protected override void AddListeners()
    {
        base.AddListeners();

         this.ShowEndScreen.AddListener(this.OnShowEndScreen);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        {
            this.ShowEndScreen.RemoveListener(this.OnShowEndScreen);
        }
    }

    protected override void OnEnable()
    {
        if (this.AudioSource != null)
        {
            this.AudioSource.Play();
        }
        // The job is built from the coroutine here and is started explicitly on the next line.
        this._animationJob = Job.Make(this.StartAnimation(), false);
        this._animationJob.Start();
    }

    protected override void OnDisable()
    {
        if (this.AudioSource != null)
        {
            this.AudioSource.Stop();
        }
        if (this._animationJob != null)
        {
            this._animationJob.Kill();
        }
    }


        private void OnShowEndScreen(Game.LevelEndCause endCause)
    {
        Debug.Log("Stop Endscreen");
        // Deactivating the object runs OnDisable, which stops the audio and the job.
        gameObject.SetActive(false);
    }

    private IEnumerator StartAnimation()
    {
        yield return new WaitForSeconds(0.3f);
        // Cycles through three states and stops once the object is inactive. Starting with both
        // waves hidden, the steps go Wave1 only, then both, then none, then Wave1 only again.
        while (gameObject.activeSelf)
        {
            if (!this.Wave1.activeSelf)
            {
                this.Wave1.SetActive(true);
                this.Wave2.SetActive(false);
            }
            else if (this.Wave1.activeSelf && this.Wave2.activeSelf)
            {
                this.Wave1.SetActive(false);
                this.Wave2.SetActive(false);
            }
            else
            {
                this.Wave1.SetActive(true);
                this.Wave2.SetActive(true);
            }
            // Each step waits 0.1 seconds and then one more frame.
            yield return new WaitForSeconds(0.1f);
            yield return null;
        }
    }

    //public image array
    public Image[] LeftSide;

    public void MoveLeft()
    {
        foreach (Image i in this.LeftSide)
        {
            i.enabled = false;
        }
        //transform x to -125
        var pos = this.transform.localPosition;
        pos.x = -125f;
        // Local x of -125 with the left images hidden; Center restores x = 0 and re-enables them.
        this.transform.localPosition = pos;
    }

    public void Center()
    {
        foreach (Image i in this.LeftSide)
        {
            i.enabled = true;
        }
        //transform x to 0
        var pos = this.transform.localPosition;
        pos.x = 0;
        this.transform.localPosition = pos;
    }

}
