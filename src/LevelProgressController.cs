/*
 * Drives a radial progress bar with three star checkpoints. Initialize stores the three star
 * thresholds, uses the third as the total, rotates each checkpoint around the bar in proportion to
 * its threshold, and resets the stars, marker and text before calling SetLevelProgress(0).
 * SetLevelProgress tweens the fill to the completed count divided by that total, scaled by
 * ProgresFactor. When the tween ends it fills at most one newly reached star with a bounce.
 * Initialize must run first, because SetLevelProgress reads the thresholds, star images and tween
 * configs it sets.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelProgressController : MonoBehaviour {


    public Image LevelProgressImage;
    public Image LevelProgressImageBackground;
    public Text LevelProgressText;
    public GameObject CompletedMarker;
    public Color _originalLevelProgressTextColor;

    public Image LevelProgressStartImage;
    GoTweenConfig _completedTweenConfig;

    public Sprite Star_Full;
    public Sprite Star_Empty;
    public RectTransform FirstCheckpoint;
    Image _firstStar;
    public RectTransform SecondCheckpoint;
    Image _secondStar;
    public RectTransform ThirdCheckpoint;
    Image _thirdStar;


    /// <summary>
    /// Scales both the fill and the checkpoint angles, so the bar covers only this fraction of a
    /// circle. With 0.75, a total of 20 and a first threshold of 10, the first checkpoint sits at
    /// 135 degrees.
    /// </summary>
    [Range(0,1)]
    public float ProgresFactor;

    int _total;
    int _completed;
    int _star1;
    int _star2;
    int _star3;


    GoTweenConfig _starEffectConfig;

    bool _initialized;

    public void SetLevelProgress(int completed, int total = -1)
    {
        LevelProgressStartImage.gameObject.SetActive(completed > 0);

        // The divisor is _total from Initialize. For example, 15 completed of 20 with a factor of
        // 0.75 gives a fill of 0.5625.
        var progress = (float)completed / (float)_total * ProgresFactor;

        Go.to(LevelProgressImage, 0.3f, new GoTweenConfig()
            .floatProp("fillAmount", progress))
            .setOnCompleteHandler(t =>
            {
                // The ranges make at most one branch run per call, and the sprite checks stop a
                // full star from replaying its effect. Reaching the first star also shows
                // CompletedMarker, pulses the counter text and hides it.
                if(_star1 <= completed && completed < _star2 && _firstStar.sprite != Star_Full)
                {
                    _firstStar.sprite = Star_Full;
                    // Starting at 0.1 scale lets _starEffectConfig bounce the star up to full
                    // size.
                    _firstStar.rectTransform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                    
                    Go.to(_firstStar.rectTransform, 0.5f, _starEffectConfig);
                    LevelProgressText.color = Color.white;
                    LevelProgressText.gameObject.GetComponent<Outline>().enabled = false;

                    Go.to(LevelProgressText.rectTransform, 0.25f, _completedTweenConfig)
                        .setOnCompleteHandler(t1 =>
                        {
                            LevelProgressText.color = _originalLevelProgressTextColor;
                            LevelProgressText.gameObject.GetComponent<Outline>().enabled = true;
                        });
                    CompletedMarker.SetActive(true);

                    LevelProgressText.enabled = false;
                }else if(_star2 <= completed && completed < _star3 && _secondStar.sprite != Star_Full)
                {
                    // The previous star is set full as well, without its effect, so jumping past a
                    // threshold still leaves it filled.
                    _firstStar.sprite = Star_Full;
                    _secondStar.sprite = Star_Full;
                    _secondStar.rectTransform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                    
                    Go.to(_secondStar.rectTransform, 0.5f, _starEffectConfig);
                }else if(_star3 <= completed && _thirdStar.sprite != Star_Full)
                {
                    _secondStar.sprite = Star_Full;
                    _thirdStar.sprite = Star_Full;
                    _thirdStar.rectTransform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                    
                    Go.to(_thirdStar.rectTransform, 0.5f, _starEffectConfig);
                    // Records 3 as the current star index in the shared level data.
                    Game.game.levelData.currentStarIndex = 3;
                }
            });

        // The counter shows progress against the first threshold, such as 4/10, not against the
        // total.
        LevelProgressText.text = completed + "/" + _star1;
    }

    public void Initialize(int star1, int star2, int star3)
    {
        CompletedMarker.SetActive(false);
        LevelProgressText.enabled = true;
        _originalLevelProgressTextColor = LevelProgressText.color;
        // The text pulse scales to 1.5 and back over eight ping-pong iterations of 0.25 seconds.
        _completedTweenConfig = new GoTweenConfig().scale(new Vector3(1.5f, 1.5f, 1.5f)).setEaseType(GoEaseType.QuadInOut).setIterations(8, GoLoopType.PingPong) ;
        _starEffectConfig = new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.BounceInOut);
        LevelProgressStartImage.gameObject.SetActive(false);

        _star1 = star1;
        _star2 = star2;
        _star3 = star3;
        // The third threshold stands for a full bar, so star3 must be above zero for the divisions
        // below.
        _total = _star3;
        FirstCheckpoint.transform.rotation = Quaternion.Euler(0f, 0f, 360f * (float)((float)_star1 / (float)_total) * ProgresFactor);
        _firstStar = FirstCheckpoint.transform.GetComponentInChildren<Image>();
        _firstStar.sprite = Star_Empty;
        // Resetting the star's world rotation keeps it upright while its checkpoint parent is
        // rotated.
        _firstStar.transform.rotation = Quaternion.identity;

        SecondCheckpoint.transform.rotation = Quaternion.Euler(0f, 0f, 360f * (float)((float)_star2 / (float)_total) * ProgresFactor);
        _secondStar = SecondCheckpoint.transform.GetComponentInChildren<Image>();
        _secondStar.sprite = Star_Empty;
        _secondStar.transform.rotation = Quaternion.identity;

        ThirdCheckpoint.transform.rotation = Quaternion.Euler(0f, 0f, 360f * (float)((float)_star3 / (float)_total) * ProgresFactor);
        _thirdStar = ThirdCheckpoint.transform.GetComponentInChildren<Image>();
        _thirdStar.sprite = Star_Empty;
        _thirdStar.transform.rotation = Quaternion.identity;

        // Matches the largest fill the progress bar can reach.
        LevelProgressImageBackground.fillAmount = 1f * ProgresFactor;

        SetLevelProgress(0);
    }
        
}
