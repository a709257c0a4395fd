/*
 * Drives a game session through the Play harness and asserts on what it changes. Each test builds
 * a Play, sends text commands with Run and reads the output string those commands return. It then
 * checks UI objects, ball flags, Gamification.coins and PublishingService.Instance.
 * Play.Restart(3f) opens with the offline-collect popup showing instead of a fresh round. The last
 * test checks that a disposed Play no longer reacts to service or focus events.
 */
using Stores;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The publishing SDK's jobs through SdkHandler and the service's stand-in, from the example.
public class SdkTests {
	/// <summary>
	/// Reads the tint of the collect-range front image, which tests compare with hexToColor values
	/// to see whether the double option shows as available.
	/// </summary>
	static Color Front (Play play) {
		return play.ui.COLLECTORANGEFRONT.GetComponent<RawImage> ().color;
	}

	[Fact]
	public void DoubleCollectWithAVideoPaysDouble () {
		using (Play play = new Play ()) {
			play.Run ("tap START");
			// Tapping the button directly, not through Run, leaves the video result pending, so
			// input stays locked and the flag stays set until Settle.
			UnityPlayer.Tap (play.ui.COLLECTDOUBLEBUTTONBTN);
			Assert.True (play.ui.lockInterface);
			Assert.True (play.ball.didWatchRewardedVideo);
			play.scene.Settle ();
			// The flight's 125 m count twice at the reset.
			Assert.Equal (100 + 165, Gamification.coins);
			Assert.False (play.ui.lockInterface);
			Assert.False (play.ball.didWatchRewardedVideo);
		}
	}

	[Fact]
	public void WithoutAVideoTheAlertTellsThePlayer () {
		using (Play play = new Play ()) {
			play.Run ("tap START");
			play.Run ("video off");
			string output = play.Run ("tap DoubleCollect");
			Assert.Contains ("POPUPTEXT: No video available right now.", output);
			Assert.True (play.ui.COLLECTOFFLINEFORCE.activeSelf);
			// The alert path pays nothing, so the balance stays at the 100 from the round.
			Assert.Equal (100, Gamification.coins);
			play.Run ("tap Popup");
			Assert.False (play.bridge.POPUP.activeSelf);
			Assert.False (play.ui.COLLECTOFFLINEFORCE.activeSelf);
			play.Run ("tap DoubleCollect");
			// Escape closes the alert and the force overlay just as tapping the popup did.
			play.Run ("escape");
			Assert.False (play.bridge.POPUP.activeSelf);
			Assert.False (play.ui.COLLECTOFFLINEFORCE.activeSelf);
			// A video that ends unwatched pays the single amount.
			play.bridge.RewardVideoHandler (RewardVideoType.Distance, false);
			play.scene.Settle ();
			Assert.Equal (183, Gamification.coins);
		}
	}

	[Fact]
	public void DoubleCollectOfflinePaysDouble () {
		using (Play play = Play.Restart (3f)) {
			string output = play.Run ("tap DoubleCollectOffline");
			Assert.Contains ("rewarded video: watched to the end", output);
			Assert.Contains ("MoneyText: $260", output);
			Assert.Equal (260, Gamification.coins);
			Assert.False (play.ui.COLLECTBUTTON.activeSelf);
		}
	}

	[Fact]
	public void RoundEndsSubmitTheDistanceToTheLeaderboard () {
		using (Play play = new Play ()) {
			play.Run ("tap START");
			Assert.Contains ("leaderboard ios.distance: best 125", play.Run ("tap LEADERBOARD"));
		}
	}

	[Fact]
	public void RestoreLogsInAndOutOfGameCenter () {
		using (Play play = new Play ()) {
			play.Run ("tap SETTINGS");
			// Each RESTORE tap toggles the login, and the button text names the next action rather
			// than the current state.
			Assert.Contains ("RESTOREBTNTEXT: Log Out From GC", play.Run ("tap RESTORE"));
			Assert.True (PublishingService.Instance.IsLoggedInGameServices ());
			Assert.Contains ("RESTOREBTNTEXT: Log In to GC", play.Run ("tap RESTORE"));
		}
	}

	[Fact]
	public void RemoveAdsAnswersUnpaid () {
		using (Play play = new Play ()) {
			Assert.Contains ("remove ads purchase: not paid", play.Run ("tap NOADS"));
		}
	}

	[Fact]
	public void VideoFillAndFocusRefreshTheOpenPopup () {
		using (Play play = Play.Restart (3f)) {
			Assert.True (play.ui.COLLECTDOUBLEBUTTONBTNOFFLINE.activeSelf);
			play.Run ("video off");
			// Turning the video off recolours the front at once, but the button itself only hides
			// after focus.
			Assert.Equal (UIController.hexToColor ("DDDAD7FF"), Front (play));
			play.Run ("focus");
			Assert.False (play.ui.COLLECTDOUBLEBUTTONBTNOFFLINE.activeSelf);
			play.Run ("video on");
			Assert.True (play.ui.COLLECTDOUBLEBUTTONBTNOFFLINE.activeSelf);
			Assert.Equal (UIController.hexToColor ("FF8E00FF"), Front (play));
		}
		using (Play play = new Play ()) {
			play.Run ("tap START");
			// The round's popup is refreshed on focus only; the session-start close frees input.
			play.Run ("video off");
			Assert.True (play.ui.COLLECTDOUBLEBUTTONBTN.activeSelf);
			// The lock is set by hand so the focus step can show that it gets cleared.
			play.ui.lockInterface = true;
			play.Run ("focus");
			Assert.False (play.ui.COLLECTDOUBLEBUTTONBTN.activeSelf);
			Assert.Equal (UIController.hexToColor ("DDDAD7FF"), Front (play));
			Assert.False (play.ui.lockInterface);
		}
	}

	[Fact]
	public void QuitUnsubscribesTheInterface () {
		// Without a using block, the Play is disposed first, so the login and focus that follow
		// reach a UI that no longer listens; the unchanged text and lock prove it.
		Play play = new Play ();
		play.Dispose ();
		PublishingService.Instance.LoginGameServices ();
		Assert.Equal ("Log In to GC", Play.Text (play.ui.RESTOREBTNTEXT));
		play.ui.lockInterface = true;
		UnityPlayer.Focus ();
		Assert.True (play.ui.lockInterface);
	}
}
