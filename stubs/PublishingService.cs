// Stand-in for the publishing SDK's service (ads, Game Center sign-in, leaderboards and the
// remove-ads purchase): a plain local replacement with no network. It has no interstitial to show,
// its rewarded video ends watched when one is available, sign-in is held locally, each board keeps
// its best score, and the purchase always answers unpaid. What it does is printed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Stores {
	public class PublishingService {
		static PublishingService instance;

		public event Action OnSessionStartHidden;
		public event Action OnGameServicesLoginSucceeded;
		public event Action OnGameServicesLogout;
		public event Action<bool> OnRewardedVideoAvailabilityChanged;

		bool loggedIn;
		bool rewardedVideoAvailable = true;
		readonly Dictionary<string, long> bestScores = new Dictionary<string, long> ();

		public static PublishingService Instance {
			get {
				if (instance == null) {
					instance = new PublishingService ();
				}
				return instance;
			}
		}

		PublishingService () {
			// The session-start screen shows when the app returns to the foreground; with nothing
			// to show it hides at once.
			Application.focusChanged += hasFocus => {
				if (hasFocus && OnSessionStartHidden != null) {
					OnSessionStartHidden ();
				}
			};
		}

		public bool IsLoggedInGameServices () {
			return loggedIn;
		}

		public void LoginGameServices () {
			loggedIn = true;
			Console.WriteLine ("Game Center: logged in");
			if (OnGameServicesLoginSucceeded != null) {
				OnGameServicesLoginSucceeded ();
			}
		}

		public void LogoutGameServices () {
			loggedIn = false;
			Console.WriteLine ("Game Center: logged out");
			if (OnGameServicesLogout != null) {
				OnGameServicesLogout ();
			}
		}

		public void ShowInterstitial (string location, Action onClosed) {
			Console.WriteLine ("interstitial " + location + ": none to show");
			if (onClosed != null) {
				onClosed ();
			}
		}

		public bool IsRewardedVideoAvailable () {
			return rewardedVideoAvailable;
		}

		// The ad network's fill changed.
		public void SetRewardedVideoAvailable (bool available) {
			rewardedVideoAvailable = available;
			if (OnRewardedVideoAvailabilityChanged != null) {
				OnRewardedVideoAvailabilityChanged (available);
			}
		}

		public void ShowRewardedVideo (Action<bool> onEnded) {
			Console.WriteLine ("rewarded video: watched to the end");
			onEnded (true);
		}

		public void SubmitScore (string leaderboardId, long score) {
			long best;
			if (!bestScores.TryGetValue (leaderboardId, out best) || score > best) {
				bestScores[leaderboardId] = score;
			}
		}

		public void ShowLeaderboard (string leaderboardId) {
			long best;
			bestScores.TryGetValue (leaderboardId, out best);
			Console.WriteLine ("leaderboard " + leaderboardId + ": best " + best);
		}

		public void PurchaseRemoveAds (Action<bool> onCompleted) {
			Console.WriteLine ("remove ads purchase: not paid");
			onCompleted (false);
		}
	}
}
