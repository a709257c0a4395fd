using System;
using UnityEngine;
using Stores;

/// <summary>
/// The game's side of the publishing SDK: interstitials, rewarded videos, the distance
/// leaderboard and the remove-ads purchase, with their answers handed on to Bridge.
/// </summary>
public class SdkHandler : MonoBehaviour {
	public Bridge bridge;
	public bool isPsdkReady;

	static readonly LeaderboardId distanceLeaderboard = LeaderboardId.NewPerPlatformId ("ios.distance", "android.distance");

	void Start () {
		// The service starts with the app, so ads can be asked for from the first reset on.
		isPsdkReady = true;
	}

	// onClosed runs once the ad is closed, or at once when there is none to show.
	public void ShowInterstitial (InterstitialLocation location, Action onClosed) {
		PublishingService.Instance.ShowInterstitial (location.ToString (), onClosed);
	}

	public bool IsRewardedVideoAvailable () {
		return PublishingService.Instance.IsRewardedVideoAvailable ();
	}

	public void ShowRewardVideo (RewardVideoType type) {
		PublishingService.Instance.ShowRewardedVideo (watched => bridge.RewardVideoHandler (type, watched));
	}

	public void RewardedVideoDidFail (RewardVideoType type) {
		bridge.ShowAlert ("No video available right now. Please try again later.");
	}

	public void SubmitScore (int score) {
		PublishingService.Instance.SubmitScore (distanceLeaderboard.GetId (), score);
	}

	public void ShowLeaderBoard () {
		PublishingService.Instance.ShowLeaderboard (distanceLeaderboard.GetId ());
	}

	public void RemoveAds () {
		PublishingService.Instance.PurchaseRemoveAds (bridge.RemoveAdsProcessCompleted);
	}
}
