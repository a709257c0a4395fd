/*
 * Drives whole features of the built scene through taps, typed commands and frames, then checks UI
 * objects, printed texts, prefs and Gamification's statics. Play.Restart gives a second launch on
 * the same prefs file, with LastLaunch moved back by the given hours and an optional edit to the
 * prefs made before the scene builds. The tests set up coins, levels and time away that way. Tap
 * selects a button and runs one frame, and each Frame adds a sixtieth of a second. Settle comes
 * before the checks that expect an animation's final state.
 */
using UnityEngine;
using Xunit;

// Upgrades, offline earnings, shop, settings, links, the perfect hit and collisions, from the
// example's scene.
public class FeatureTests {
	[Fact]
	public void EngineUpgradePaysAndFreesTheOtherButtons () {
		// 1000 coins are written before the restart, so the engine upgrade can be paid for.
		using (Play play = Play.Restart (0f, () => PlayerPrefs.SetInt ("Coins", 1000))) {
			Assert.True (play.ui.UPGRADEFORCE.activeSelf);
			Assert.False (play.ui.UPGRADEBTNS[1].activeSelf);
			// The engine costs 200, which leaves 1000 - 200 = 800. The next price is 200 x 1.2 =
			// 240, and the level goes from 10 to 20.
			string output = play.Run ("tap Engine");
			Assert.Contains ("MoneyText: $800", output);
			Assert.Contains ("EngineLevel: strenght [20]", output);
			Assert.Contains ("EnginePrice: $240", output);
			Assert.Equal (300f, Gamification.maxJumpDistance);
			Assert.Equal (450f, Gamification.maxBounceJumpDistance);
			Assert.False (play.ui.UPGRADEFORCE.activeSelf);
			// The first purchase stores 1000 under iseverupgraded and hides the forced hint; the
			// other upgrade buttons show from then on.
			Assert.Equal (1000, PlayerPrefs.GetInt ("iseverupgraded"));
			Assert.True (play.ui.UPGRADEBTNS[1].activeSelf);

			// The button pulses from 1.2 back to 1.
			UnityPlayer.Tap (play.ui.UPGRADEBTNS[3]);
			// One frame after the tap, the background's scale lies between the pulse's 1.2 and 1.
			// Only after Settle is it exactly 1 again.
			UnityPlayer.Frame ();
			float scale = play.ui.UPGRADEBTNBGS[3].transform.localScale.x;
			Assert.True (scale > 1f && scale < 1.2f);
			play.scene.Settle ();
			Assert.Equal (1f, play.ui.UPGRADEBTNBGS[3].transform.localScale.x);
			// Index 3 is the offline upgrade, which raises the offline cap to 130.
			Assert.Equal (130f, Gamification.maxOfflineEarning);

			// Too few coins: nothing changes.
			Gamification.coins = 10;
			// With 10 coins the tire upgrade is refused: the coins stay at 10 and the tire index
			// stays at 0.
			UnityPlayer.Tap (play.ui.UPGRADEBTNS[2]);
			Assert.Equal (10, Gamification.coins);
			Assert.Equal (0, Gamification.UpgradeIndex (UpgradeType.Tire));
		}
	}

	[Fact]
	public void UpgradeTextsFitThePrice () {
		using (Play play = new Play ()) {
			PlayerPrefs.SetInt ("Engine", 26);
			PlayerPrefs.SetInt ("Speed", 35);
			PlayerPrefs.SetInt ("Offline", 9);
			// The prefs are edited after launch, and UpdateUI reads them again. Longer price
			// strings are expected in smaller fonts, and at offline index 9 the label loses the
			// "earning" word seen on first launch.
			play.bridge.UpdateUI ();
			Assert.Equal (23, play.bridge.engineBtnPriceTxt.fontSize);
			Assert.Equal (20, play.bridge.speedBtnPriceTxt.fontSize);
			Assert.Equal (27, play.bridge.tireBtnPriceTxt.fontSize);
			Assert.Equal ("offline [100]", play.bridge.offlineBtnLevelTxt.text);
		}
	}

	[Fact]
	public void OfflineEarningsAreCollectedAfterTimeAway () {
		// Three hours away is more than the two-hour cap. At 40 an hour that gives 80, and the
		// double offer is 160.
		using (Play play = Play.Restart (3f)) {
			string screen = play.scene.Screen ();
			Assert.Contains ("COLLECTBUTTONAMOUNT: collect $80", screen);
			Assert.Contains ("COLLECTDOUBLEBUTTONAMOUNT: double $160", screen);
			Assert.True (play.ui.WHILEOFFLINETEXT.activeSelf);
			Assert.False (play.ui.THISJUMPTEXT.activeSelf);
			Assert.True (play.ui.COLLECTOFFLINEFORCE.activeSelf);
			UnityPlayer.Tap (play.ui.COLLECTBUTTONBTNOFFLINE);
			// The 100 starting coins plus the 80 collected.
			Assert.Equal (180, PlayerPrefs.GetInt ("Coins"));
			// Collected once, the earnings can no longer be doubled.
			Assert.False (play.ui.COLLECTDOUBLEBUTTONBTNOFFLINE.activeSelf);
			// 60 frames is one second. By then the money text is expected to show $180, while the
			// collect popup stays up until Settle.
			for (int i = 0; i < 60; i++) {
				UnityPlayer.Frame ();
			}
			Assert.Equal ("$180", play.ui.MoneyText.text);
			Assert.True (play.ui.COLLECTBUTTON.activeSelf);
			play.scene.Settle ();
			Assert.False (play.ui.COLLECTBUTTON.activeSelf);
			Assert.False (play.ui.COLLECTOFFLINEFORCE.activeSelf);
			Assert.True (play.ui.THISJUMPTEXT.activeSelf);
			// Switching the video offer off and on must not bring the double button back once the
			// earning has been collected.
			play.Run ("video off");
			play.Run ("video on");
			Assert.False (play.ui.COLLECTDOUBLEBUTTONBTNOFFLINE.activeSelf);
		}
	}

	[Fact]
	public void ShopSlidesOpenAndShutAndSelectsBalls () {
		// FakeLevel is set to 2 before the restart. At that level ball 2 can be chosen, and ball 5
		// is reported as not shown.
		using (Play play = Play.Restart (0f, () => PlayerPrefs.SetInt ("FakeLevel", 2))) {
			play.Run ("tap SHOP");
			// The open shop sits at y -273 and the closed shop at 138, the two ends of its slide.
			Assert.Equal (-273f, play.ui.myShop.transform.localPosition.y);
			Assert.True (play.ui.myShopShell.activeSelf);
			Assert.False (play.ui.myShopButton.activeSelf);
			// Selecting the ball in use keeps it.
			play.Run ("ball 0");
			Assert.True (play.ui.vehicles[0].activeSelf);
			Assert.True (play.ui.shop_vehicle_selected[0].activeSelf);
			play.Run ("ball 2");
			Assert.True (play.ui.vehicles[2].activeSelf);
			Assert.False (play.ui.vehicles[0].activeSelf);
			Assert.True (play.ui.shop_vehicle_selected[2].activeSelf);
			Assert.Equal (2, PlayerPrefs.GetInt ("characterid"));
			Assert.Contains ("ball 5 is not shown", play.Run ("ball 5"));
			play.Run ("tap SHOP");
			Assert.Equal (138f, play.ui.myShop.transform.localPosition.y);
			Assert.False (play.ui.myShopShell.activeSelf);
			// A start tap closes the open shop instead of launching.
			play.Run ("tap SHOP");
			// With the shop open, the start tap only closes it: the ball is not launched and the
			// animator stays idle.
			play.Run ("tap START");
			Assert.False (play.ui.inmyShop);
			Assert.False (play.ball.didGameStart);
			Assert.Equal ("idle", play.ui.myAnimator.playing);
		}
	}

	[Fact]
	public void SettingsOpenWithTheRestoreButton () {
		using (Play play = new Play ()) {
			play.Run ("tap SETTINGS");
			// Settings uses the same -273 and 138 slide as the shop, and the open panel shows the
			// restore button.
			Assert.Equal (-273f, play.ui.mySettings.transform.localPosition.y);
			Assert.True (play.ui.RESTOREBTN.activeInHierarchy);
			play.Run ("tap SETTINGS");
			Assert.Equal (138f, play.ui.mySettings.transform.localPosition.y);
			Assert.False (play.ui.mySettingsShell.activeSelf);
			Assert.True (play.ui.mySettingsButton.activeSelf);
			play.Run ("tap SETTINGS");
			// The start tap is spent on closing the open settings panel, as it is for the shop.
			play.Run ("tap START");
			Assert.False (play.ui.inmySettings);
			Assert.Equal ("idle", play.ui.myAnimator.playing);
		}
	}

	[Fact]
	public void TermsAndPrivacyOpenTheirAddresses () {
		using (Play play = new Play ()) {
			Assert.Contains ("open URL: http://publisher.example/terms_of_use_none_multiview.html", play.Run ("tap TERMS"));
			Assert.Contains ("open URL: http://publisher.example/privacy_policy_none_multiview.html", play.Run ("tap PRIVACY"));
		}
	}

	[Fact]
	public void PerfectHitShowsItsEffects () {
		using (Play play = new Play ()) {
			play.Run ("wait 0.5");
			UnityPlayer.Tap (play.ui.STARTBUTTON);
			// Half a second at one degree a frame brings the arrow from -30 to near zero tilt,
			// which is graded Perfect. That grade shows its banner, the sparkle and the slow hit
			// clip.
			Assert.Equal (GearSuccess.Perfect, play.ui.myType);
			Assert.True (play.ui.PERFECT.activeSelf);
			Assert.True (play.ui.SPARKLE.activeSelf);
			Assert.Equal ("slowhit", play.ui.myAnimator.playing);
			play.ui.startGame ();
			Assert.True (play.ui.PERFECTPARTICLE.activeSelf);
			// After 125 frames of flight the tail particles have shrunk below 0.05. The banner and
			// the sparkle are gone, and the perfect particle stays until Settle.
			for (int i = 0; i < 125; i++) {
				UnityPlayer.Frame ();
			}
			float size = play.ui.BALLTAIL1.GetComponent<ParticleSystem> ().startSize;
			Assert.True (size > 0f && size < 0.05f);
			Assert.False (play.ui.PERFECT.activeSelf);
			Assert.False (play.ui.SPARKLE.activeSelf);
			Assert.True (play.ui.PERFECTPARTICLE.activeSelf);
			play.scene.Settle ();
			Assert.False (play.ui.PERFECTPARTICLE.activeSelf);
			Assert.Equal (0f, play.ui.BALLTAIL2.GetComponent<ParticleSystem> ().startSize);
			// No tilt, the whole distance.
			Assert.Equal ("250m", play.ui.JumpDistanceText.text);
		}
	}
}
