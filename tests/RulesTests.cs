/*
 * Calls Gamification's rules, the Flight curve, the two hex colour parsers and small helpers
 * directly, with no scene, and checks the worked numbers. Each Gamification test first makes a
 * first start on its own prefs file. Flight tests reset the player loop and run one second of
 * frames before creating the flight, then step PositionForFrame until a chosen frame is reached.
 * Offline tests write LastLaunch as seconds relative to Now to simulate time away.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// Gamification's rules, Flight, the colour parsers and the public helpers, called directly.
public class RulesTests {
	// A first start of Gamification on a prefs file of its own.
	static void FreshGame () {
		PlayerPrefs.Open (Path.Combine (Path.GetTempPath (), Guid.NewGuid () + ".prefs"));
		// Clearing isInited makes Init behave as a first start on the new file.
		typeof (Gamification).GetField ("isInited", BindingFlags.NonPublic | BindingFlags.Static).SetValue (null, false);
		Gamification.Init ();
	}

	static float Now () {
		// Seconds from a fixed UTC start, the scale that LastLaunch is written in here. One hour
		// ago is Now() - 3600.
		return (float) (DateTime.Now - new DateTime (2018, 4, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
	}

	[Fact]
	public void UpgradesCostTwentyPercentMoreEachAndNeedTheCoins () {
		FreshGame ();
		Assert.Equal (100, Gamification.coins);
		Assert.Equal (200, Gamification.UpgradePrice (UpgradeType.Engine));
		// 100 coins cannot pay 200, so both the index and the coins stay unchanged.
		Gamification.UpgradeItem (UpgradeType.Engine);
		Assert.Equal (0, Gamification.UpgradeIndex (UpgradeType.Engine));
		Assert.Equal (100, Gamification.coins);

		Gamification.coins = 1000;
		Gamification.UpgradeItem (UpgradeType.Engine);
		Gamification.UpgradeItem (UpgradeType.Engine);
		// The two upgrades cost 200 and 240, so 1000 - 440 = 560 is left. The next price is 240 x
		// 1.2 = 288, and the level is 10 + 2 x 10 = 30.
		Assert.Equal (560, Gamification.coins);
		Assert.Equal (288, Gamification.UpgradePrice (UpgradeType.Engine));
		Assert.Equal (30, Gamification.UpgradeLevel (UpgradeType.Engine));
		Assert.Equal (200, Gamification.UpgradePrice (UpgradeType.Speed));
		Assert.Equal ("$288", Gamification.FormattedUpgradePrice (UpgradeType.Engine));
		PlayerPrefs.SetInt ("Speed", 47);
		// 200 x 1.2^47 is about 1,053,000, which is shown in millions with three decimals.
		Assert.Equal ("$1.053M", Gamification.FormattedUpgradePrice (UpgradeType.Speed));
	}

	[Fact]
	public void JumpLimitsGrowByUpgradeAndLevel () {
		FreshGame ();
		Gamification.coins = 100000;
		// Level 0: the effect is added as it is.
		Gamification.UpgradeItem (UpgradeType.Engine);
		Assert.Equal (300f, Gamification.maxJumpDistance);
		Assert.Equal (450f, Gamification.maxBounceJumpDistance);
		// Through level 4 a new level adds 5 percent.
		Gamification.level = 1;
		// 300 x 1.05 = 315, and 450 x 1.05 = 472.5 is read back as 472.
		Assert.Equal (315f, Gamification.maxJumpDistance);
		Assert.Equal (472f, Gamification.maxBounceJumpDistance);
		// Levels 1 to 9 scale the effect by 1.2^(level+2): 30 x 1.728 = 52.
		Gamification.UpgradeItem (UpgradeType.Speed);
		// 315 + 52 = 367.
		Assert.Equal (367f, Gamification.maxJumpDistance);
		// Past level 4 a level adds 250; a lower level changes nothing.
		Gamification.level = 5;
		// 367 + 250 = 617. Setting level 3 afterwards keeps both the limit and the stored Level at
		// 5.
		Assert.Equal (617f, Gamification.maxJumpDistance);
		Gamification.level = 3;
		Assert.Equal (617f, Gamification.maxJumpDistance);
		Assert.Equal (5, PlayerPrefs.GetInt ("Level"));
		// From level 10 the exponent stays 11: 20 x 7.43 = 149.
		Gamification.level = 12;
		Gamification.UpgradeItem (UpgradeType.Tire);
		Assert.Equal (1016f, Gamification.maxJumpDistance);
		// Offline raises only the offline cap, with no exponent cap: 50 x 1.2^14 = 642.
		Gamification.UpgradeItem (UpgradeType.Offline);
		// The cap of 80 plus 642 gives 722, and the jump limit stays where it was.
		Assert.Equal (722f, Gamification.maxOfflineEarning);
		Assert.Equal (1016f, Gamification.maxJumpDistance);
	}

	[Fact]
	public void OfflineEarningIsClampedToTwoHours () {
		FreshGame ();
		PlayerPrefs.SetFloat ("LastLaunch", Now () - 3600f);
		// 40 an hour: one hour pays 40, five hours are capped at 80, and a LastLaunch in the
		// future pays 0.
		Assert.Equal (40, Gamification.OfflineEarning ());
		PlayerPrefs.SetFloat ("LastLaunch", Now () - 5f * 3600f);
		Assert.Equal (80, Gamification.OfflineEarning ());
		PlayerPrefs.SetFloat ("LastLaunch", Now () + 3600f);
		Assert.Equal (0, Gamification.OfflineEarning ());
		// Saving adds the 80 to the 100 coins, and afterwards nothing is owed.
		Gamification.SaveOfflineEarning (80);
		Assert.Equal (180, Gamification.coins);
		Assert.Equal (0, Gamification.OfflineEarning ());
	}

	[Fact]
	public void RampDistanceAndEarnings () {
		FreshGame ();
		// The ramp grows with fakeLevel: 300, then 500, then 1000, and 4000 at fakeLevel 5 with
		// level 3.
		Assert.Equal (300f, Gamification.rampDistance ());
		Gamification.fakeLevel = 1;
		Assert.Equal (500f, Gamification.rampDistance ());
		Gamification.fakeLevel = 2;
		Assert.Equal (1000f, Gamification.rampDistance ());
		Gamification.level = 3;
		Gamification.fakeLevel = 5;
		Assert.Equal (4000f, Gamification.rampDistance ());
		Assert.Equal (1, Gamification.LevelForDistance (1999f));

		// 0.6 x 1.05^(level+2) a metre: 250 m at level 3 pays 191.
		Assert.Equal (191, Gamification.EarningForFlight (250f));
		Gamification.FlightOver (250f);
		Gamification.FlightOver (100f);
		Assert.Equal (100 + 191 + 77, Gamification.coins);
		Assert.Equal (250f, Gamification.record);

		// The start velocity steps by distance: 200 at 1000 m, 300 at 2500 m and 500 past 5000 m.
		Assert.Equal (200f, Gamification.VelocityForJumpDistance (1000f));
		Assert.Equal (300f, Gamification.VelocityForJumpDistance (2500f));
		Assert.Equal (500f, Gamification.VelocityForJumpDistance (5001f));
	}

	// A flight made after one second at 60 fps.
	static Flight NewFlight (float velocity, float distance, bool levelComplete = false) {
		// Quit sets the frame count back to zero, so the 60 frames put the clock at one second
		// when the flight is created.
		UnityPlayer.Quit ();
		for (int i = 0; i < 60; i++) {
			UnityPlayer.Frame ();
		}
		return new Flight (velocity, distance, distance, levelComplete);
	}

	static float At (Flight flight, int frame) {
		float position = 0f;
		// Each PositionForFrame call advances currentFrame, and the position from the last call is
		// returned.
		while (flight.currentFrame < frame) {
			position = flight.PositionForFrame ();
		}
		return position;
	}

	[Fact]
	public void FlightMovesByItsDistanceBand () {
		// Up to 1000: linear.
		Flight flight = NewFlight (200f, 800f);
		// 240 frames is 4 s. At frame 120, half the 800 m has been covered, and the height is at
		// its middle.
		Assert.Equal (240, flight.flightFrameCount);
		Assert.Equal (400f, At (flight, 120), 2);
		Assert.Equal (0.5f, flight.heightTime, 3);

		// Up to 6000: speeding up to the middle, then slowing down.
		flight = NewFlight (300f, 4500f);
		// 480 frames is 8 s. The quarter mark is at 862.5 m and the three-quarter mark at 4500 -
		// 862.5 = 3637.5 m, which is symmetric.
		Assert.Equal (480, flight.flightFrameCount);
		Assert.Equal (862.5f, At (flight, 120), 1);
		Assert.Equal (3637.5f, At (flight, 360), 1);
		Assert.Equal (4500f, At (flight, 480), 1);

		// Beyond: a 4 s rise ramp to 3000, the middle, and a 4 s fall ramp.
		flight = NewFlight (500f, 8000f);
		// 540 frames is 9 s. After 2 s the ball is at 1250 m, halfway up the rise ramp, and the
		// middle frame 270 is at 4000 m, half of 8000.
		Assert.Equal (540, flight.flightFrameCount);
		Assert.Equal (1250f, At (flight, 120), 1);
		Assert.Equal (1250f / 6000f, flight.heightTime, 3);
		Assert.Equal (4000f, At (flight, 270), 1);
		Assert.Equal (0.5f, flight.heightTime, 3);
		Assert.Equal (8000f, At (flight, 540), 1);
		Assert.Equal (1f, flight.jumpComplexFallRatio, 3);
	}

	[Fact]
	public void FlightDurationByDistance () {
		// Durations: 4 s for 800 m, 8 s for 4500 m, 8.5 s for 6500 m, 9 s for 8000 m, 20 s for
		// 40000 m and 60 s for 1000000 m.
		Assert.Equal (4f, NewFlight (200f, 800f).flightTotalDuration);
		Assert.Equal (8f, NewFlight (300f, 4500f).flightTotalDuration);
		Assert.Equal (8.5f, NewFlight (500f, 6500f).flightTotalDuration);
		Assert.Equal (9f, NewFlight (500f, 8000f).flightTotalDuration);
		Assert.Equal (20f, NewFlight (500f, 40000f).flightTotalDuration);
		Assert.Equal (60f, NewFlight (500f, 1000000f).flightTotalDuration);
	}

	[Fact]
	public void HexToColorReadsRgbaWithOrWithoutPrefix () {
		Color color = UIController.hexToColor ("#10203040");
		// Each pair of hex digits is one channel out of 255, in RGBA order. A leading # or 0x is
		// skipped.
		Assert.Equal (new Color (16 / 255f, 32 / 255f, 48 / 255f, 64 / 255f), color);
		Assert.Equal (new Color (1f, 0f, 0f, 128 / 255f), Bridge.hexToColor ("0xFF000080"));
		Assert.Equal (Bridge.hexToColor ("FF8E00FF"), UIController.hexToColor ("0xFF8E00FF"));
		// Three digits are too few for four channels and throw out of range, and G is not a hex
		// digit.
		Assert.Throws<ArgumentOutOfRangeException> (() => Bridge.hexToColor ("#FFF"));
		Assert.Throws<FormatException> (() => UIController.hexToColor ("GG000000"));
	}

	[Fact]
	public void LeaderboardIdAnswersTheIosId () {
		Assert.Equal ("board", LeaderboardId.NewCommonId ("board").GetId ());
		// A per-platform id answers its first, iOS, string.
		Assert.Equal ("ios.board", LeaderboardId.NewPerPlatformId ("ios.board", "android.board").GetId ());
	}

	[Fact]
	public void RegisterLoggerHooksLogToiOS () {
		IosLogger.RegisterLogger ();
		// The private static field behind logMessageReceived is read by reflection, and its
		// invocation list must include LogToiOS.
		Delegate hooks = (Delegate) typeof (Application).GetField ("logMessageReceived", BindingFlags.NonPublic | BindingFlags.Static).GetValue (null);
		Assert.Contains (hooks.GetInvocationList (), d => d.Method.Name == "LogToiOS");
	}
}
