/*
 * Tracks the current ad phase in adState by subscribing, after injection, to interstitial and
 * rewarded-video signals. It also records the level carried by the latest first-win signal.
 * Rewarded videos drive sound as well: every layer is muted when a video is about to show and
 * unmuted when it closes. Every handler overwrites adState except OnInterstitialDone, which moves
 * to INTERSTITIAL_CLOSED only from INTERSTITIAL_OPENED.
 */
using TabTale;
using UnityEngine;

public class SignalBoard
{
    public enum AdState
    {
        NONE,
        INTERSTITIAL_OPENED,
        INTERSTITIAL_CLOSED,
        VIDEO_REQUESTED,
        VIDEO_OPENED,
        VIDEO_CLOSED
    }

    public AdState adState;

    private int lastLevelWin;

    [Inject]
    public RequestInterstitialSignal requestInterstitialSignal { get; set; }

    [Inject]
    public InterstitialDoneSignal interstitialDoneSignal { get; set; }

    [Inject]
    public ModelSyncCompletedSignal modelSyncCompletedSignal { get; set; }

    [Inject]
    public RequestAppShelfSignal requestAppShelfSignal { get; set; }

    [Inject]
    public RequestRewardedAdsSignal requestRewardedAdsSignal { get; set; }

    [Inject]
    public RewardedAdWillShowSignal rewardedAdWillShowSignal { get; set; }

    [Inject]
    public RewardedAdClosedSignal rewardedAdClosedSignal { get; set; }

    [Inject]
    public FirstWinInLevelSignal FirstWinInLevelSignal { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    [PostConstruct]
    public void Iniitialize()
    {
        adState = AdState.NONE;

        requestInterstitialSignal.AddListener(OnInterstitialRequested);
        interstitialDoneSignal.AddListener(OnInterstitialDone);
        requestRewardedAdsSignal.AddListener(OnRequestRewardedAds);
        rewardedAdWillShowSignal.AddListener(OnRewardedAdWillShow);
        rewardedAdClosedSignal.AddListener(OnRewardedAdClosed);
        FirstWinInLevelSignal.AddListener(OnFirstLevelWin);
    }

    public void OnInterstitialRequested()
    {
        adState = AdState.INTERSTITIAL_OPENED;
    }

    public void OnInterstitialDone(TabTale.Publishing.LocationResult result)
    {
        // A done signal that arrives in any other state, such as after a video request, leaves
        // that state in place.
        if (adState == AdState.INTERSTITIAL_OPENED)
        {
            adState = AdState.INTERSTITIAL_CLOSED;
        }
    }

    public void OnRequestRewardedAds(TabTale.GameElementData data)
    {
        adState = AdState.VIDEO_REQUESTED;
    }

    public void OnRewardedAdWillShow()
    {
        soundManager.MuteAllLayers();
        adState = AdState.VIDEO_OPENED;
    }

    public void OnRewardedAdClosed(bool result)
    {
        // Unmuting happens on every close, whatever the result flag says.
        soundManager.UnMuteAllLayers(true);
        adState = AdState.VIDEO_CLOSED;
    }

    public void OnFirstLevelWin(int level)
    {
        lastLevelWin = level;
    }
}
