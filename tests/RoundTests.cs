/*
 * Plays rounds of the built scene from first launch through aiming, flight, the end screen and
 * collecting. It checks the texts printed to the console, the UI objects' states and the saved
 * prefs. Some tests change static state such as screen size, network reachability or
 * Gamification's limits, and set it back so later tests start from the defaults. Ball.Go,
 * StopArrow and the arrow's Go are also called directly to check the jump split and the tilt
 * grades frame by frame.
 */
using System.IO;
using UnityEngine;
using Xunit;

// Launch, aim and launch, round end and collect, through the example's scene.
public class RoundTests {
	[Fact]
	public void FirstLaunchShowsTheDefaults () {
		using (Play play = new Play ()) {
			string screen = play.scene.Screen ();
			// A fresh prefs file gives 100 coins, level 1 with a 300 m goal, an engine price of
			// 200 at strength 10, 60 fps and no vsync.
			Assert.Contains ("MoneyText: $100", screen);
			Assert.Contains ("LevelText: LEVEL 1", screen);
			Assert.Contains ("LevelGoalText: 300", screen);
			Assert.Contains ("InfoText: reach 300 meters to unlock new ball", screen);
			Assert.Contains ("RecordText: 0", screen);
			Assert.Equal ("$200", play.bridge.engineBtnPriceTxt.text);
			Assert.Equal ("strenght [10]", play.bridge.engineBtnLevelTxt.text);
			Assert.Equal ("offline earning [10]", play.bridge.offlineBtnLevelTxt.text);
			Assert.Equal ("Log In to GC", Play.Text (play.ui.RESTOREBTNTEXT));
			Assert.True (play.ui.GP_PRIVACY.activeSelf);
			Assert.Equal (60, Application.targetFrameRate);
			Assert.Equal (0, QualitySettings.vSyncCount);
			// At the default 1080 x 1920 screen the canvas matches width (0). At 1536 x 2048 it
			// matches height (1).
			Assert.Equal (0f, play.ui.myCanvas.matchWidthOrHeight);
			// The start clip's event has ended the counter; only the engine can be bought later.
			Assert.False (play.ui.counter.activeSelf);
			Assert.False (play.ui.UPGRADEBTNS[1].activeSelf);
		}
		Screen.width = 1536;
		Screen.height = 2048;
		using (Play play = new Play ()) {
			Assert.Equal (1f, play.ui.myCanvas.matchWidthOrHeight);
		}
		// Screen size is static, so the default portrait size is set back for the tests that
		// follow.
		Screen.width = 1080;
		Screen.height = 1920;
	}

	[Fact]
	public void StartStopsTheArrowAndLaunchesTheBall () {
		using (Play play = new Play ()) {
			// The arrow starts each round at -30 degrees; a frame on, it gives half the distance
			// and no grade.
			play.Run ("tap START");
			// One frame moves the arrow from -30 to -29, which has no grade and gives 125 m, half
			// the 250 m of a launch with no tilt.
			Assert.Equal (-29f, play.ball.arrowRotation);
			Assert.Equal (GearSuccess.None, play.ui.myType);
			Assert.Equal ("hit", play.ui.myAnimator.playing);
			Assert.Equal ("125m", play.ui.JumpDistanceText.text);
			// The bar is 560 wide for the 300 m goal, so 125 m gives 560 / 300 x 125, about
			// 233.33.
			Assert.Equal (560f / 300f * 125f, play.ui.ProgressBar.GetComponent<RectTransform> ().sizeDelta.x, 2);
			Assert.False (play.ui.STARTBUTTON.activeSelf);
		}
	}

	[Fact]
	public void StopArrowGradesTheTilt () {
		using (Play play = new Play ()) {
			// The arrow swings one degree a frame: -30 up to +30, then back.
			int[] frames = { 0, 25, 29, 48, 100 };
			int[] grades = { 0, 4, 5, 2, 3 };
			for (int i = 0; i < frames.Length; i++) {
				play.scene.arrow.Go ();
				for (int f = 0; f < frames[i]; f++) {
					UnityPlayer.Frame ();
				}
				Assert.Equal ((GearSuccess) grades[i], play.ball.StopArrow ());
			}
		}
	}

	[Fact]
	public void GoSplitsTheFramesIntoShrinkingJumps () {
		using (Play play = new Play ()) {
			// 50 m at level 0 is 100 frames: 50, 24, 12, 8 and 4, then rounded to the speeds,
			// and the last jump split into a half and three quarters.
			play.ball.Go (50f);
			Assert.Equal (50, play.ball.flightData.totalFrames);
			Assert.Equal (new[] { 30, 20, 20, 10, 5, 5, 5 }, play.ball.jumpFrames);
			// The z start velocity is 50 m over 98/60 seconds, about 30.61.
			Assert.Equal (50f / (98f / 60f), play.ball.flightData.startVelocity.z, 3);
		}
	}

	[Fact]
	public void RoundEndShowsTheEarningAndTheCollectPopup () {
		using (Play play = new Play ()) {
			// The single tap runs the whole round. At level 0 the 125 m earn 0.6 x 1.05^2 x 125 =
			// 82.7, shown as 83 and doubled to 166.
			string output = play.Run ("tap START");
			Assert.Contains ("interstitial POST_LEVEL", output);
			Assert.Contains ("COLLECTBUTTONAMOUNT: collect $83", output);
			Assert.Contains ("COLLECTDOUBLEBUTTONAMOUNT: double $166", output);
			Assert.Contains ("COLLECTAMOUNT: $83", output);
			Assert.False (play.ball.didGameStart);
			Assert.True (play.ui.ENDSCREEN.activeSelf);
			Assert.True (play.ui.COLLECTBUTTON.activeSelf);
			Assert.False (play.ui.gameoverLevelcomplete.activeSelf);
			Assert.True (play.ui.COLLECTDOUBLEBUTTONBTN.activeSelf);
			// Orange while a doubled collect can be offered.
			Assert.Equal (UIController.hexToColor ("FF8E00FF"), play.ui.COLLECTORANGEFRONT.GetComponent<UnityEngine.UI.RawImage> ().color);
		}
		// With no connection the double button is greyed and hidden.
		Application.internetReachability = NetworkReachability.NotReachable;
		try {
			using (Play play = new Play ()) {
				play.Run ("tap START");
				Assert.False (play.ui.COLLECTDOUBLEBUTTONBTN.activeSelf);
				Assert.Equal (UIController.hexToColor ("DDDAD7FF"), play.ui.COLLECTORANGEFRONT.GetComponent<UnityEngine.UI.RawImage> ().color);
			}
		} finally {
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}
	}

	[Fact]
	public void CollectSavesTheCoinsAndResetsTheRound () {
		string prefs;
		using (Play play = new Play ()) {
			play.Run ("tap START");
			string output = play.Run ("tap Collect");
			Assert.Contains ("interstitial PRE_LEVEL", output);
			// 100 + 83 = 183 coins, and 125 m becomes the record.
			Assert.Contains ("MoneyText: $183", output);
			Assert.Contains ("RecordText: 125", output);
			Assert.True (play.ui.STARTBUTTON.activeSelf);
			Assert.False (play.ui.ENDSCREEN.activeSelf);
			Assert.Equal (0, play.bridge.earning);
			prefs = play.prefs;
		}
		// The prefs file holds tab-separated key and value lines, and a new Play on the same file
		// reads them back.
		Assert.Contains ("Coins\t183", File.ReadAllText (prefs));
		using (Play play = new Play (prefs)) {
			Assert.Contains ("MoneyText: $183", play.scene.Screen ());
			Assert.Contains ("RecordText: 125", play.scene.Screen ());
		}
	}

	[Fact]
	public void LevelCompleteUnlocksTheNextBall () {
		using (Play play = new Play ()) {
			// Raising the limit to 400 lets a Perfect launch pass the 300 m goal of level 1.
			Gamification.maxJumpDistance = 400f;
			play.Run ("wait 0.5");
			UnityPlayer.Tap (play.ui.STARTBUTTON);
			play.ui.startGame ();
			// Frames run until the ball has landed and the round is over.
			while (play.ball.didGameStart) {
				UnityPlayer.Frame ();
			}
			// The banner until the end screen's popup.
			Assert.True (play.bridge.isLevelComplete);
			Assert.True (play.ui.gameoverLevelcomplete.activeSelf);
			play.scene.Settle ();
			Assert.False (play.ui.gameoverLevelcomplete.activeSelf);
			Assert.True (play.ui.CONFETTI.activeSelf);
			Assert.True (play.ui.BADGES.activeSelf);
			// Confetti for 3 s after the reset at 1.5 s.
			UnityPlayer.Tap (play.ui.COLLECTBUTTONBTN);
			// 120 frames is two seconds after the collect tap.
			for (int i = 0; i < 120; i++) {
				UnityPlayer.Frame ();
			}
			Assert.True (play.ui.CONFETTITEXT.activeSelf);
			play.scene.Settle ();
			Assert.False (play.ui.CONFETTITEXT.activeSelf);
			Assert.False (play.ui.inCONFETTI);
			// Completing level 1 selects and unlocks ball 1 and moves the goal to 500 m.
			Assert.True (play.ui.vehicles[1].activeSelf);
			Assert.False (play.ui.vehicles[0].activeSelf);
			Assert.Equal (1, PlayerPrefs.GetInt ("characterid"));
			Assert.True (play.ui.shop_vehicle_buttons[1].activeSelf);
			Assert.Contains ("LevelText: LEVEL 2", play.scene.Screen ());
			Assert.Contains ("LevelGoalText: 500", play.scene.Screen ());
		}
	}

	[Fact]
	public void FromTheThirdLevelTheDistanceSetsTheLevel () {
		using (Play play = new Play ()) {
			Gamification.fakeLevel = 2;
			Gamification.maxJumpDistance = 1500f;
			play.ui.initializeUI ();
			// At fakeLevel 2 the goal is 1000 m, the same as rampDistance in RulesTests.
			Assert.Equal (1000, play.ui.LevelGoal);
			play.Run ("wait 0.5");
			play.Run ("tap START");
			play.Run ("tap Collect");
			// The round's distance sets level 1, fakeLevel 3 and a 2000 m goal. In these tests the
			// shown level is always fakeLevel + 1.
			Assert.Equal (1, Gamification.level);
			Assert.Equal (3, Gamification.fakeLevel);
			Assert.Equal (2000, play.ui.LevelGoal);
			Assert.True (play.ui.vehicles[3].activeSelf);
			Assert.Contains ("LevelText: LEVEL 4", play.scene.Screen ());
		}
	}
}
