/*
 * Drives the loading screen, which persists across scene loads. Update advances a 0-to-1 counter
 * by frame time, reveals a random tip and the bar once progress starts, and fills the bar. When
 * the counter reaches 1 in the TapToPlay scene, it swaps the bar for the under-age screen and the
 * tap-to-play button and sends analytics. The object lives until a button handler destroys it:
 * OnClickHandlerLoadLevel picks the corridor, the first map or the first level from the
 * FirstTimeStart pref, and OnClickHandlerPlayVideo starts the intro and removes the screen a
 * second later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StartingLoader : MonoBehaviour
{
    Scene _activeScene;
    bool _tapToPlayShown;

    /// <summary>
    /// Scale for CalculateFillWidth; at a counter of 0.5 it gives 336.
    /// </summary>
    float maxFillAmount = 672f;

    private string[] tips;
    /// <summary>
    /// Loading progress; the bar is full at 1, and the counter keeps growing afterwards.
    /// </summary>
    private float loadingCounter = 0;
    private float changeTipsAcumulate = 0;

    public Text loadingTip;
    public GameObject loadingBar;
    public Image loadingFill;
    public GameObject fbButton;
    public GameObject soundButton;
    public Button tapToPlayButton;
    public Button watchIntroButton;
    public GameObject underAgeScreen;

    private RectTransform fillAmountRectTransform;
    /// <summary>
    /// True until the first frame with progress, so a tip is picked only once per loading screen.
    /// </summary>
    private bool showProgressBarAndTips = true;
    private float speedTipsFactor = 0.07f;

    /// <summary>
    /// Seconds needed to fill the bar, since the counter gains deltaTime divided by this value; at
    /// 5 the bar fills in 5 seconds.
    /// </summary>
    private float progressBarSpeedFactor = 5f;
    private bool _analyticsLoadingScreenreported = false;
    
    // Use this for initialization
    void Start()
    {
        fillAmountRectTransform = loadingFill.gameObject.GetComponent<RectTransform>();
        tips = LevelLoader.Tips;

        DontDestroyOnLoad(gameObject);
    }

    float CalculateFillWidth(float loadingCounter)
    {
        return maxFillAmount * loadingCounter;
    }

    // Update is called once per frame
    void Update()
    {
        // The counter is still 0 on the first Update, so the tip and bar appear on the second
        // frame.
        if (showProgressBarAndTips && loadingCounter > 0)
        {
            loadingTip.text = GetRandomTip();
            loadingTip.gameObject.SetActive(true);
            loadingBar.SetActive(true);
            showProgressBarAndTips = false;

            _activeScene = SceneManager.GetActiveScene();
        }

        // When the factor is 10 and TapToPlay is active, it drops to 1, making the rest of the
        // fill ten times faster: a full bar takes 10 seconds at 10 and 1 second at 1.
        if (progressBarSpeedFactor == 10f)
        {
            _activeScene = SceneManager.GetActiveScene();
            if (_activeScene.name == "TapToPlay")
            {
                Debug.Log("+++ TapToPlay fully loaded speed up factor increased *** _activeScene: " + _activeScene.name);
                progressBarSpeedFactor = 1f;
            }
        }

        loadingCounter += Time.deltaTime / progressBarSpeedFactor;

        if (loadingCounter < 1)
        {
            changeTipsAcumulate += Time.deltaTime;
            // Image.fillAmount takes a 0 to 1 range, so the counter is used directly.
            loadingFill.fillAmount = loadingCounter;

            //analytics report for tapToPlay load
            if (LevelLoader.Loader != null && LevelLoader.Loader.analytics != null && !_analyticsLoadingScreenreported)
            {
                LevelLoader.Loader.analytics.TutorialStepCompleteEvent("loading_screen");
                _analyticsLoadingScreenreported = true;
            }
        }
        else 
        {
            _activeScene = SceneManager.GetActiveScene();
            // The counter keeps growing past 1, so this flag is what limits the swap and its
            // analytics to a single run.
            if (_activeScene.name == "TapToPlay" && !_tapToPlayShown)
            {
                Debug.Log("+++ _tapToPlayShown:  *** _activeScene: " + _activeScene.name);

                _tapToPlayShown = true;

                loadingTip.gameObject.SetActive(false);
                loadingBar.SetActive(false);

                underAgeScreen.SetActive(true);

                tapToPlayButton.gameObject.SetActive(true);

                //analytics report for tapToPlay load
                LevelLoader.Loader.analytics.TapToPlayStartEvent();
                LevelLoader.Loader.analytics.TutorialStepCompleteEvent("game_loaded");

                // Whole seconds since startup, truncated by the cast: 12.8 is reported as 12.
                LevelLoader.Loader.analytics.LoadingTimeEvent((int)Time.realtimeSinceStartup);
            }
            // Runs on every frame after loading completes, in any scene.
            fbButton.SetActive(false);
        }
    }

    string GetRandomTip()
    {
        // Random.Range with int arguments excludes the upper bound, so i covers each index of
        // tips; an empty array makes tips[0] throw.
        int i = Random.Range(0, tips.Length);

        return tips[i];
    }

    public void OnClickHandlerLoadLevel(string sceneName)
    {
        LevelLoader.Loader.analytics.TapToPlayCompleteEvent();

        // A missing FirstTimeStart key and a stored 0 both lead to the corridor; any other value
        // asks LevelLoader whether to open the map or to start the first level directly.
        if (PlayerPrefs.HasKey("FirstTimeStart"))
        {
            if (PlayerPrefs.GetInt("FirstTimeStart") == 0)
            {
                //Start vanilla flow
                LevelLoader.LoadCorridor();
            }
            else if (LevelLoader.Loader.LoadMapAfterFirstLevel())
            {
                LevelLoader.Loader.LoadMapFirstTime();
            }
            else
            {
                LevelLoader.Loader.SetFirstDoorConfig();
                LevelLoader.Loader.matchStateModel.StartMatchInLevel(LevelLoader.Loader.firstLevelName);
                LevelLoader.LoadLevel();
            }
        }
        else
        {
            LevelLoader.LoadCorridor();
        }

        // DontDestroyOnLoad in Start keeps this object across the scene just requested, so it has
        // to be destroyed explicitly.
        Destroy(gameObject, 0.01f);
    }

    /// <summary>
    /// Blocks repeated taps: the first tap clears it, and the coroutine sets it again one second
    /// later.
    /// </summary>
    bool _videoAllowed = true;
    public void OnClickHandlerPlayVideo()
    {
        if (!_videoAllowed)
        {
            return;
        }
        _videoAllowed = false;

        LevelLoader.Loader.PlayIntroVideo();
        StartCoroutine(PlayVideoAfterDelay());
    }

    IEnumerator PlayVideoAfterDelay()
    {
        // WaitForSeconds uses scaled time, so a timeScale of 0 holds back the reset and the
        // destroy.
        yield return new WaitForSeconds(1f);
        _videoAllowed = true;
        Destroy(gameObject, 0.01f);
    }
}
