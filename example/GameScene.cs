/*
 * Build makes an empty GameScene and fills it: the three controllers are created and pointed at
 * each other first, then the world and interface nodes are made and stored in fields of
 * UIController, Bridge, Ball and the other scripts. Every node is made through Node, so the
 * objects list holds the whole scene in creation order; Tap searches that list by tag and Screen
 * prints it. Launch must follow Build once. After that, each Run turns one command into input,
 * Settle runs frames until nothing is pending or the frame cap is reached, and the screen is
 * printed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Stores;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part: builds the game's scene in code with every object and reference that the
/// scripts read, runs the frame loop, turns typed commands into taps and prints the screen.
/// </summary>
public class GameScene {
	// Longest run of frames after one command: ten minutes of game time.
	const int maxFrames = 60 * 600;

	public Bridge bridge;
	public UIController ui;
	public Ball ball;
	public SdkHandler sdk;
	public Arrow arrow;
	public ContactSimulator contactSimulator;

	/// <summary>
	/// Every node made by Node, in creation order, which is the order Tap searches and Screen
	/// prints.
	/// </summary>
	readonly List<GameObject> objects = new List<GameObject> ();

	/// <summary>
	/// Passing typeof (RectTransform) in types gives the node a RectTransform as its transform. The
	/// tag is set only when one is given, so other nodes keep the default tag and no tap finds
	/// them.
	/// </summary>
	GameObject Node (string name, GameObject parent, bool shown = true, string tag = null, params Type[] types) {
		GameObject node = new GameObject (name, types);
		if (parent != null) {
			// False keeps the new node's zero local position, so it sits at its parent's origin.
			node.transform.SetParent (parent.transform, false);
		}
		// Sets only this node's own flag; a hidden parent still hides it through
		// activeInHierarchy.
		node.SetActive (shown);
		if (tag != null) {
			node.tag = tag;
		}
		objects.Add (node);
		return node;
	}

	Text Label (string name, GameObject parent, bool shown = true) {
		return Node (name, parent, shown).AddComponent<Text> ();
	}

	GameObject Image (string name, GameObject parent) {
		GameObject image = Node (name, parent);
		image.AddComponent<RawImage> ();
		return image;
	}

	/// <summary>
	/// Names end in their index: a count of 51 gives name0 to name50, so array slot i is the node
	/// named with i.
	/// </summary>
	GameObject[] Row (string name, GameObject parent, int count, bool shown) {
		return Enumerable.Range (0, count).Select (i => Node (name + i, parent, shown)).ToArray ();
	}

	/// <summary>
	/// The constructor does nothing; all wiring happens in BuildScene, so a scene is usable only
	/// from here.
	/// </summary>
	public static GameScene Build () {
		GameScene scene = new GameScene ();
		scene.BuildScene ();
		return scene;
	}

	void BuildScene () {
		// The controllers first: UIController's Start loads the saved game for the others.
		ui = Node ("UIController", null).AddComponent<UIController> ();
		bridge = Node ("Bridge", null).AddComponent<Bridge> ();
		sdk = Node ("SdkHandler", null).AddComponent<SdkHandler> ();
		// The controllers are linked before any world or interface node is made, because the later
		// builders store into fields of ui, bridge and ball.
		ui.bridge = bridge;
		ui.sdkHandler = sdk;
		bridge.uiController = ui;
		bridge.sdkHandler = sdk;
		sdk.bridge = bridge;

		BuildWorld ();
		BuildInterface ();
	}

	void BuildWorld () {
		GameObject camContainer = Node ("CameraContainer", null);
		Camera camera = Node ("Camera", camContainer).AddComponent<Camera> ();
		bridge.mycamera = camera;

		GameObject ballObject = Node ("Ball", null);
		ballObject.transform.position = new Vector3 (0f, 966.64f, 0f);
		ballObject.AddComponent<Rigidbody> ();
		ball = ballObject.AddComponent<Ball> ();
		bridge.ball = ball;
		ball.bridge = bridge;
		ball.camContainer = camContainer.transform;
		ball.camera = camera;
		GameObject inside = Node ("Inside", ballObject);
		ball.inside = inside.transform;
		ball.contacter = Node ("Contacter", ballObject).transform;
		GameObject particleEffect = Node ("ParticleEffect", ballObject);
		ball.particleEffect = particleEffect.transform;
		ui.PERFECTPARTICLE = Node ("PERFECTPARTICLE", particleEffect, false);
		ui.BALLTAIL1 = Node ("BALLTAIL1", inside);
		ui.BALLTAIL1.AddComponent<ParticleSystem> ().startSize = 0.05f;
		ui.BALLTAIL2 = Node ("BALLTAIL2", inside);
		ui.BALLTAIL2.AddComponent<ParticleSystem> ().startSize = 0.06f;
		// 51 balls, one shown by the saved choice.
		ui.vehicles = Row ("Vehicle", inside, 51, false);
		ball.bounceEffect = Node ("BounceEffect", ballObject, false);
		ball.ballPM = new PhysicMaterial ();
		ball.light = Node ("Light", null).transform;

		GameObject platform = Node ("Platform", null);
		ball.platform = platform.transform;
		arrow = Node ("Arrow", platform).AddComponent<Arrow> ();
		ball.arrow = arrow;

		GameObject simulator = Node ("ContactSimulator", null);
		contactSimulator = simulator.AddComponent<ContactSimulator> ();
		// The simulator's ball is the simulator's own transform, not the Ball object; cP is the
		// simulator's child.
		contactSimulator.ball = simulator.transform;
		contactSimulator.cP = Node ("cP", simulator).transform;
		ball.contactSimulator = contactSimulator;

		ui.myCharacter = Node ("Character", null);
		ui.myAnimator = ui.myCharacter.AddComponent<Animator> ();
		ui.CONFETTI = Node ("CONFETTI", null, false);
		ui.CONFETTICAMERA = Node ("CONFETTICAMERA", null, false);
	}

	void BuildInterface () {
		GameObject canvas = Node ("Canvas", null);
		// myCanvas holds the Canvas node's CanvasScaler component, not the node itself.
		ui.myCanvas = canvas.AddComponent<CanvasScaler> ();

		ui.HEADER = Node ("HEADER", canvas);
		ui.MoneyText = Label ("MoneyText", ui.HEADER);
		bridge.coinsTxt = ui.MoneyText;
		ui.gameoverLevelcompleteText2 = Label ("LevelText", ui.HEADER);
		ui.ProgressBar = Node ("ProgressBar", ui.HEADER, true, null, typeof (RectTransform));
		ui.LevelGoalText = Label ("LevelGoalText", ui.HEADER);
		ui.JumpMarker = Node ("JumpMarker", ui.HEADER, true, null, typeof (RectTransform));
		ui.JumpMarkerText = Label ("JumpMarkerText", ui.JumpMarker);
		ui.RecordMarker = Node ("RecordMarker", ui.HEADER, true, null, typeof (RectTransform));
		ui.RecordText = Label ("RecordText", ui.RecordMarker);
		ui.InfoText = Label ("InfoText", ui.HEADER);
		ui.JumpDistance = Node ("JumpDistance", canvas, false);
		ui.JumpDistanceText = Label ("JumpDistanceText", ui.JumpDistance);

		ui.GAMEALERTSUP = Node ("GAMEALERTSUP", canvas);
		ui.GOOD = Node ("GOOD", ui.GAMEALERTSUP, false);
		ui.GREAT = Node ("GREAT", ui.GAMEALERTSUP, false);
		ui.AWESOME = Node ("AWESOME", ui.GAMEALERTSUP, false);
		ui.PERFECT = Node ("PERFECT", ui.GAMEALERTSUP, false);
		ui.SPARKLE = Node ("SPARKLE", canvas, false);
		ui.counter = Node ("Counter", canvas);
		ui.TABTOSTART = Node ("TABTOSTART", canvas);
		// Tagged "START", which is what the command "tap START" looks for.
		ui.STARTBUTTON = Node ("STARTBUTTON", canvas, true, "START");

		BuildUpgrades (canvas);
		BuildPanels (canvas);
		BuildPopups (canvas);

		ui.FOOTER = Node ("FOOTER", canvas);
		// These buttons are not stored in any field; only a tap by tag reaches them.
		Node ("LeaderboardButton", ui.FOOTER, true, "LEADERBOARD");
		Node ("NoAdsButton", ui.FOOTER, true, "NOADS");
		ui.GP_PRIVACY = Node ("GP_PRIVACY", canvas, false);
		Node ("TermsButton", ui.GP_PRIVACY, true, "TERMS");
		Node ("PrivacyButton", ui.GP_PRIVACY, true, "PRIVACY");
	}

	void BuildUpgrades (GameObject canvas) {
		ui.UPGRADEBTNSPACKAGE = Node ("UPGRADEBTNSPACKAGE", canvas);
		string[] tags = { "Engine", "Speed", "Tire", "Offline" };
		ui.UPGRADEBTNS = new GameObject[4];
		ui.UPGRADEBTNBGS = new GameObject[4];
		ui.UPGRADEBTNARROWS = new GameObject[4];
		ui.UPGRADEBTNUPGRADETXTS = new GameObject[4];
		ui.UPGRADEBTNAMOUNTTXTS = new GameObject[4];
		ui.UPGRADEBTNBGCOLORS = new string[] { "E8413CFF", "3C8CE8FF", "3CC46AFF", "F2A72EFF" };
		Text[] levels = new Text[4];
		Text[] prices = new Text[4];
		for (int i = 0; i < 4; i++) {
			// Each button starts hidden and is tagged with its upgrade name, so "tap Speed" taps
			// slot 1.
			GameObject button = Node (tags[i] + "Button", ui.UPGRADEBTNSPACKAGE, false, tags[i]);
			ui.UPGRADEBTNS[i] = button;
			ui.UPGRADEBTNBGS[i] = Image (tags[i] + "Background", button);
			ui.UPGRADEBTNARROWS[i] = Image (tags[i] + "Arrow", button);
			levels[i] = Label (tags[i] + "Level", button);
			prices[i] = Label (tags[i] + "Price", button);
			// ui gets the label nodes and bridge gets their Text components, so both controllers
			// write to the same labels.
			ui.UPGRADEBTNUPGRADETXTS[i] = levels[i].gameObject;
			ui.UPGRADEBTNAMOUNTTXTS[i] = prices[i].gameObject;
		}
		bridge.engineBtnLevelTxt = levels[0];
		bridge.engineBtnPriceTxt = prices[0];
		bridge.speedBtnLevelTxt = levels[1];
		bridge.speedBtnPriceTxt = prices[1];
		bridge.tireBtnLevelTxt = levels[2];
		bridge.tireBtnPriceTxt = prices[2];
		bridge.offlineBtnLevelTxt = levels[3];
		bridge.offlineBtnPriceTxt = prices[3];
		ui.UPGRADEFORCE = Node ("UPGRADEFORCE", canvas, false);
	}

	void BuildPanels (GameObject canvas) {
		ui.myShopButton = Node ("ShopButton", canvas, true, "SHOP");
		ui.myShopShell = Node ("ShopShell", canvas, false);
		ui.myShop = Node ("Shop", ui.myShopShell);
		ui.myShop.transform.localPosition = new Vector3 (0f, 138f, 0f);
		// Shares the tag "SHOP" with ShopButton. Tap takes the first shown match in creation
		// order, so "tap SHOP" hits ShopButton while it is shown and reaches ShopClose only when
		// ShopButton is hidden and the shell is open.
		Node ("ShopClose", ui.myShop, true, "SHOP");
		ui.myShopContent = Node ("ShopContent", ui.myShop);
		// Ball 0 is never covered; the others are locked until their level.
		ui.shop_vehicle_covers = Row ("Cover", ui.myShopContent, 51, true);
		ui.shop_vehicle_texts = Row ("Lock", ui.myShopContent, 51, true);
		ui.shop_vehicle_buttons = Row ("BallButton", ui.myShopContent, 51, false);
		ui.shop_vehicle_selected = Row ("Selected", ui.myShopContent, 51, false);
		ui.shop_vehicle_covers[0].SetActive (false);
		ui.shop_vehicle_texts[0].SetActive (false);
		ui.shop_vehicle_buttons[0].SetActive (true);

		ui.mySettingsButton = Node ("SettingsButton", canvas, true, "SETTINGS");
		ui.mySettingsShell = Node ("SettingsShell", canvas, false);
		ui.mySettings = Node ("Settings", ui.mySettingsShell);
		ui.mySettings.transform.localPosition = new Vector3 (0f, 138f, 0f);
		// Same tag rule as the shop: "tap SETTINGS" reaches this close button only while
		// SettingsButton is hidden.
		Node ("SettingsClose", ui.mySettings, true, "SETTINGS");
		ui.mySettingsContent = Node ("SettingsContent", ui.mySettings);
		ui.RESTOREBTN = Node ("RESTOREBTN", ui.mySettingsContent, false, "RESTORE");
		ui.RESTOREBTNFRONT = Image ("RESTOREBTNFRONT", ui.RESTOREBTN);
		ui.RESTOREBTNBACK = Image ("RESTOREBTNBACK", ui.RESTOREBTN);
		ui.RESTOREBTNTEXT = Label ("RESTOREBTNTEXT", ui.RESTOREBTN).gameObject;
	}

	void BuildPopups (GameObject canvas) {
		ui.gameoverLevelcomplete = Node ("LevelCompleteBanner", canvas, false);
		ui.gameoverLevelcompleteText = Label ("LevelCompleteText", ui.gameoverLevelcomplete);
		ui.ENDSCREEN = Node ("ENDSCREEN", canvas, false);
		ui.BADGES = Node ("BADGES", ui.ENDSCREEN, false);

		ui.COLLECTBUTTON = Node ("COLLECTBUTTON", canvas, false);
		ui.THISJUMPTEXT = Node ("THISJUMPTEXT", ui.COLLECTBUTTON);
		ui.WHILEOFFLINETEXT = Node ("WHILEOFFLINETEXT", ui.COLLECTBUTTON, false);
		ui.COLLECTAMOUNT = Label ("COLLECTAMOUNT", ui.COLLECTBUTTON);
		ui.COLLECTBUTTONAMOUNT = Label ("COLLECTBUTTONAMOUNT", ui.COLLECTBUTTON);
		ui.COLLECTDOUBLEBUTTONAMOUNT = Label ("COLLECTDOUBLEBUTTONAMOUNT", ui.COLLECTBUTTON);
		ui.COLLECTBUTTONBTN = Node ("COLLECTBUTTONBTN", ui.COLLECTBUTTON, true, "Collect");
		ui.COLLECTDOUBLEBUTTONBTN = Node ("COLLECTDOUBLEBUTTONBTN", ui.COLLECTBUTTON, true, "DoubleCollect");
		ui.COLLECTBUTTONBTNOFFLINE = Node ("COLLECTBUTTONBTNOFFLINE", ui.COLLECTBUTTON, false, "CollectOffline");
		ui.COLLECTDOUBLEBUTTONBTNOFFLINE = Node ("COLLECTDOUBLEBUTTONBTNOFFLINE", ui.COLLECTBUTTON, false, "DoubleCollectOffline");
		ui.COLLECTORANGEFRONT = Image ("COLLECTORANGEFRONT", ui.COLLECTBUTTON);
		ui.COLLECTORANGEBACK = Image ("COLLECTORANGEBACK", ui.COLLECTBUTTON);
		ui.COINS = Node ("COINS", canvas, false);
		ui.CONFETTITEXT = Node ("CONFETTITEXT", canvas, false);

		// The input blocker under the offline popup and the alert.
		ui.COLLECTOFFLINEFORCE = Node ("COLLECTOFFLINEFORCE", canvas, false);
		bridge.POPUP = Node ("POPUP", canvas, false, "Popup");
		bridge.POPUPTEXT = Label ("POPUPTEXT", bridge.POPUP);
	}

	// Loads the scene and plays the start clip, whose animation event ends the counter.
	public void Launch () {
		UnityPlayer.Start ();
		// Fires the start clip's animation event directly on the UIController node, since no clip
		// is played here.
		ui.gameObject.SendMessage ("endofStartAnimations");
		Settle ();
		Console.Write (Screen ());
	}

	/// <summary>
	/// Runs one command: tap TAG, ball N, escape, wait SECONDS, focus, video on|off or quit; then
	/// runs frames until nothing is pending and prints the screen. False after quit.
	/// </summary>
	public bool Run (string line) {
		// Runs of spaces are dropped and any words after the second are ignored; "tap" alone gives
		// an empty tag, which no node carries.
		string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		string command = words.Length > 0 ? words[0] : "";
		string argument = words.Length > 1 ? words[1] : "";
		int number;
		float seconds;
		// A blank line runs no frames and prints nothing.
		if (command == "") {
			return true;
		} else if (command == "quit") {
			Quit ();
			return false;
		} else if (command == "tap") {
			Tap (argument);
		} else if (command == "ball" && int.TryParse (argument, out number) && number >= 0 && number < ui.shop_vehicle_buttons.Length) {
			// The shop's ball button, where it is shown.
			if (ui.shop_vehicle_buttons[number].activeInHierarchy) {
				ui.selectCharacter (number);
			} else {
				Console.WriteLine ("ball " + number + " is not shown");
			}
		} else if (command == "escape") {
			UnityPlayer.PressKey (KeyCode.Escape);
		} else if (command == "wait" && float.TryParse (argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds >= 0f) {
			for (int i = 0; i < Math.Min ((int) Math.Round (seconds * 60f), maxFrames); i++) {
				UnityPlayer.Frame ();
			}
		} else if (command == "focus") {
			UnityPlayer.Focus ();
		} else if (command == "video" && (argument == "on" || argument == "off")) {
			PublishingService.Instance.SetRewardedVideoAvailable (argument == "on");
		} else {
			// Returns before Settle, so a bad command runs no frames and prints no screen.
			Console.WriteLine ("unknown command: " + line.Trim () + " (tap TAG, ball N, escape, wait SECONDS, focus, video on|off, quit)");
			return true;
		}
		// Every accepted command settles and prints, including a ball command whose button is
		// hidden.
		Settle ();
		Console.Write (Screen ());
		return true;
	}

	// A tap on the first shown object with the tag.
	void Tap (string tag) {
		// Creation order decides between nodes that share a tag.
		GameObject button = objects.FirstOrDefault (o => o.tag == tag && o.activeInHierarchy);
		if (button == null) {
			Console.WriteLine ("no shown button tagged " + tag);
			return;
		}
		UnityPlayer.Tap (button);
		// A taken START tap plays the hit clip, whose animation event launches the ball.
		string clip = ui.myAnimator.playing;
		if (tag == "START" && (clip == "hit" || clip == "slowhit") && !ball.didGameStart) {
			ui.startGame ();
		}
	}

	// Runs frames until no Invoke, tween or flight is pending, then one more so that the screen
	// shows what the next Update leaves.
	public void Settle () {
		// ball.didGameStart keeps frames running through a whole flight. The maxFrames cap stops a
		// state that never ends after ten minutes of game time.
		for (int i = 0; i < maxFrames && (UnityPlayer.Pending || iTween.Count () > 0 || ball.didGameStart); i++) {
			UnityPlayer.Frame ();
		}
		// This final frame runs even when nothing was pending.
		UnityPlayer.Frame ();
	}

	// One line for each Text on a shown object, then the names of the shown objects.
	public string Screen () {
		StringBuilder screen = new StringBuilder ();
		// Visibility is read once, so the Text lines and the shown list describe the same moment.
		// Each Text prints as "name: text", for example "MoneyText: 120".
		List<GameObject> shown = objects.Where (o => o.activeInHierarchy).ToList ();
		foreach (GameObject o in shown) {
			Text text = o.GetComponent<Text> ();
			if (text != null) {
				screen.AppendLine (o.name + ": " + text.text);
			}
		}
		screen.AppendLine ("shown: " + string.Join (", ", shown.Select (o => o.name)));
		return screen.ToString ();
	}

	public void Quit () {
		UnityPlayer.Quit ();
	}
}
