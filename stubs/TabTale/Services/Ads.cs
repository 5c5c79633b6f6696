// Stand-in for the ad plug-in: no ad is ever ready. A rewarded video request is answered at once,
// after the request's own listeners, with "not watched" through RewardedAdResultSignal; an
// interstitial request is answered at once with "done, not shown" through InterstitialDoneSignal.
// Nothing is shown, loaded or sent. A test answers a video as watched by dispatching
// RewardedAdResultSignal(true, reward) itself; only a test may set RewardedAdsService.Ready, and
// then a request is left for the test to answer, as a video playing would be.
using strange.extensions.signal.impl;
using TabTale.Publishing;
using UnityEngine;

namespace TabTale.Publishing
{
	public interface IRewardedAds
	{
		bool IsAdReady();
	}

	/// <summary>The ad plug-in's answer for one ad placement; success is false when nothing was shown.</summary>
	public class LocationResult
	{
		public bool success;
	}

	/// <summary>Ad placements; the scripts only inject it.</summary>
	public interface ILocationManager { }

	/// <summary>Dispatched when a placement's content is loaded; with no ads, never.</summary>
	public class LocationLoadedSignal : Signal<LocationResult> { }

	public class RewardedAdsService : IRewardedAds
	{
		[Inject] public RewardedAdReadySignal readySignal { get; set; }

		bool _ready;

		/// <summary>Test switch: false (no ad ready) by default; setting it tells whether an ad became ready.</summary>
		public bool Ready
		{
			get { return _ready; }
			set { _ready = value; readySignal.Dispatch(value); }
		}

		public bool IsAdReady() { return Ready; }
	}

	public class LocationManager : ILocationManager { }
}

namespace TabTale
{
	/// <summary>Asks for a rewarded video for the given reward; answered at once with "not watched".</summary>
	public class RequestRewardedAdsSignal : Signal<GameElementData>
	{
		[Inject] public RewardedAdResultSignal resultSignal { get; set; }
		[Inject] public RewardedAdWillShowSignal willShowSignal { get; set; }
		[Inject] public RewardedAdClosedSignal closedSignal { get; set; }
		[Inject] public IRewardedAds rewardedAds { get; set; }

		public new void Dispatch(GameElementData reward)
		{
			base.Dispatch(reward);
			if (rewardedAds != null && rewardedAds.IsAdReady())
			{
				// A ready ad shows; it closes when its result (a test's answer) comes.
				resultSignal.AddOnce((watched, r) => closedSignal.Dispatch(watched));
				willShowSignal.Dispatch();
				return;
			}
			Debug.Log("Rewarded video requested: no ad is ready, not watched");
			if (resultSignal != null) resultSignal.Dispatch(false, reward);
		}
	}

	/// <summary>Watched or not, and the reward the video was requested for.</summary>
	public class RewardedAdResultSignal : Signal<bool, GameElementData> { }

	/// <summary>Whether a rewarded video became ready; only when a test sets an ad ready.</summary>
	public class RewardedAdReadySignal : Signal<bool> { }

	public class RewardedAdWillShowSignal : Signal { }

	/// <summary>A shown video closed, watched or not; only after a test set an ad ready.</summary>
	public class RewardedAdClosedSignal : Signal<bool> { }

	/// <summary>Asks for an interstitial; answered at once with "done, not shown".</summary>
	public class RequestInterstitialSignal : Signal
	{
		[Inject] public InterstitialDoneSignal doneSignal { get; set; }

		public new void Dispatch()
		{
			base.Dispatch();
			Debug.Log("Interstitial requested: no ad is ready, not shown");
			if (doneSignal != null) doneSignal.Dispatch(new LocationResult { success = false });
		}
	}

	public class InterstitialDoneSignal : Signal<LocationResult> { }

	public class RequestAppShelfSignal : Signal { }
}
