/*
 * Drives the game's screen layer: it reads taps on tagged UI objects each frame and routes them to
 * the game logic in bridge, the ad and store calls in sdkHandler, and the shop and settings
 * panels. initializeUI resets the HUD for a new jump and sizes the distance and record markers
 * against the level goal. The end-of-jump and offline-earnings popups share one collect panel:
 * moneyPopupType records which one is showing, and the reward-video and focus handlers re-check
 * connectivity to show or hide the double button. Many callbacks are reached by name through
 * Invoke and iTween's onupdate, so renaming one of those methods breaks its call without a compile
 * error.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;

using UnityEngine.Purchasing;
using Stores;

public class UIController : MonoBehaviour {

	public Bridge bridge;
	public SdkHandler sdkHandler;

	public GameObject 			JumpDistance;
	public Text 				JumpDistanceText;

	public GameObject 			JumpMarker;
	public Text 				JumpMarkerText;

	public GameObject 			ProgressBar;
	public Text				 	LevelGoalText;

	public Text 				InfoText;
	public GameObject 			RecordMarker;
	public Text 				RecordText;
	
	/// <summary>
	/// Whole meters needed to clear the level, truncated from Gamification.rampDistance() in
	/// initializeUI; both marker positions divide by it.
	/// </summary>
	public int 					LevelGoal;
	/// <summary>
	/// Pixel offset of the jump marker and width of the progress bar, on a 0 to 560 track.
	/// </summary>
	private float 				progress;

	public GameObject 			myShopShell;
	public GameObject 			myShop;
	public GameObject 			myShopContent;
	public GameObject 			myShopButton;
	/// <summary>
	/// True from openMenu until resetMenu runs at the end of the closing slide; Update checks it to
	/// decide whether a tap toggles or closes the shop.
	/// </summary>
	public bool					inmyShop;

	public GameObject 			mySettingsShell;
	public GameObject 			mySettings;
	public GameObject 			mySettingsContent;
	public GameObject 			mySettingsButton;
	public bool					inmySettings;

	/// <summary>
	/// vehicles and the shop_vehicle arrays are indexed by character id; initializeUI,
	/// selectCharacter and collectmoney index them directly, so each must be longer than the
	/// highest id used.
	/// </summary>
	public GameObject[]			vehicles;
	public GameObject[]			shop_vehicle_covers;
	public GameObject[]			shop_vehicle_texts;
	public GameObject[]			shop_vehicle_buttons;
	public GameObject[]			shop_vehicle_selected;

	public GameObject 			TABTOSTART;
	public GameObject 			STARTBUTTON;
	
	/// <summary>
	/// Loaded from PlayerPrefs in Start before initializeUI, which indexes vehicles with it; it
	/// defaults to 0 when no value is stored.
	/// </summary>
	public int 					characterid;
	public GameObject 			counter;

	/// <summary>
	/// Scratch argument tables for iTween; each animation method builds a fresh table and stores it
	/// here.
	/// </summary>
	private Hashtable 			ht;
	private Hashtable 			ht2;
	private Hashtable 			ht3;
	private Hashtable 			ht4;
	private Hashtable 			ht5;
	private Hashtable 			ht6;
	private Hashtable 			ht7;
	private Hashtable 			ht8;
	private Hashtable 			ht9;
	private Hashtable 			ht10;
	private Hashtable 			ht11;
	private Hashtable 			ht12;

	public GameObject 			gameoverLevelcomplete;
	public Text 				gameoverLevelcompleteText;
	public Text 				gameoverLevelcompleteText2;

	public GameObject 			GOOD;
	public GameObject 			GREAT;
	public GameObject 			AWESOME;
	public GameObject 			PERFECT;

	/// <summary>
	/// Parallel arrays indexed 0 Engine, 1 Speed, 2 Tire, 3 Offline; fixbuttonsUI,
	/// upgradebuttonclick and the tag handlers in Update all use this order.
	/// </summary>
	public GameObject[]			UPGRADEBTNS;
	public GameObject[]			UPGRADEBTNBGS;
	public GameObject[]			UPGRADEBTNARROWS;
	public GameObject[]			UPGRADEBTNUPGRADETXTS;
	public GameObject[]			UPGRADEBTNAMOUNTTXTS;
	/// <summary>
	/// Eight-digit RRGGBBAA hex strings, one per upgrade slot, parsed by hexToColor when a button
	/// is available.
	/// </summary>
	public string[]				UPGRADEBTNBGCOLORS;

	/// <summary>
	/// Upgrade slot whose background animatebutton scales; set by upgradebuttonclick just before
	/// its tween starts.
	/// </summary>
	private int 				whichbutton;
	public GameObject 			UPGRADEBTNSPACKAGE;

	public GameObject 			ENDSCREEN;
	public GameObject 			COLLECTBUTTON;
	public GameObject 			COLLECTBUTTONBTN;
	public GameObject 			COLLECTDOUBLEBUTTONBTN;
	public GameObject 			COINS;
	public GameObject 			BADGES;

	public Text 				COLLECTBUTTONAMOUNT;
	public Text 				COLLECTDOUBLEBUTTONAMOUNT;
	public Text 				COLLECTAMOUNT;

	public int 					earning;
	public int 					coins;

	public Text 				MoneyText;

	public GameObject 			UPGRADEFORCE;
	/// <summary>
	/// While below 5, Update hides the Speed, Tire and Offline buttons every frame; the first
	/// Engine upgrade stores 1000, which ends that check for good.
	/// </summary>
	public int 					iseverupgraded;

	public GameObject 			COLLECTOFFLINEFORCE;
	public GameObject 			WHILEOFFLINETEXT;
	public GameObject 			THISJUMPTEXT;

	public GameObject 			COLLECTBUTTONBTNOFFLINE;
	public GameObject 			COLLECTDOUBLEBUTTONBTNOFFLINE;

	public int 					OfflineEarning;
	/// <summary>
	/// Coin balance read in Start before the offline earnings are saved, so the offline count-up
	/// starts from the old balance.
	/// </summary>
	public int 					beforeOfflineEarning;

	public GameObject 			COLLECTORANGEFRONT;
	public GameObject 			COLLECTORANGEBACK;

	public GameObject 			HEADER;
	public GameObject 			GAMEALERTSUP;
	public Animator 			myAnimator;

	public GameObject 			myCharacter;
	public GameObject 			SPARKLE;
	public GameObject 			PERFECTPARTICLE;
	public GearSuccess 			myType;

	public GameObject			CONFETTI;
	public GameObject			CONFETTICAMERA;
	public GameObject 			CONFETTITEXT;
	/// <summary>
	/// Set when a completed level is collected; initializeUI then shows the confetti for 3 seconds,
	/// and Update ignores the start tap until closeCONFETTI clears it.
	/// </summary>
	public bool					inCONFETTI;

	public GameObject 			BALLTAIL1;
	public GameObject 			BALLTAIL2;
	public bool					is_particleon;

	public CanvasScaler 		myCanvas;
	/// <summary>
	/// While true, Update ignores every tap; set before a rewarded video plays and cleared by
	/// OnSessionStartClosed or closeofflinewindow.
	/// </summary>
	public bool 				lockInterface;

	public GameObject 			RESTOREBTNFRONT;
	public GameObject 			RESTOREBTNBACK;
	public GameObject 			RESTOREBTN;
	public GameObject 			RESTOREBTNTEXT;

	public GameObject 			FOOTER;
	public GameObject 			GP_PRIVACY;

	public bool 				isiPhoneX = false;

	/// <summary>
	/// Which popup the shared collect panel is showing, so focus and video events refresh the right
	/// double button.
	/// </summary>
	private MoneyPopupType 		moneyPopupType;

	#region Events
	void Awake(){
		GP_PRIVACY.SetActive(true);

		// Example: 1080x1920 gives 0.5625 and keeps the scaler as it is; 1536x2048 gives 0.75 and
		// switches the canvas to match height.
		var asp = (float)Screen.width / Screen.height;

		if(asp >= 0.6f)
			myCanvas.matchWidthOrHeight = 1f;

	}


	void OnDestroy(){
		// Detaches the same four handlers Start attaches, so the singleton keeps no reference to
		// this destroyed object.
		PublishingService.Instance.OnSessionStartHidden -= OnSessionStartClosed;
		PublishingService.Instance.OnGameServicesLoginSucceeded -= SwitchRestoreBtn;
		PublishingService.Instance.OnGameServicesLogout -= SwitchRestoreBtn;
		PublishingService.Instance.OnRewardedVideoAvailabilityChanged -= OnRewardedVideoAvailabilityChanged;
	}

	// Use this for initialization
	void Start () {	

		PublishingService.Instance.OnSessionStartHidden += OnSessionStartClosed;
		PublishingService.Instance.OnGameServicesLoginSucceeded += SwitchRestoreBtn;
		PublishingService.Instance.OnGameServicesLogout += SwitchRestoreBtn;
		PublishingService.Instance.OnRewardedVideoAvailabilityChanged += OnRewardedVideoAvailabilityChanged;

		Gamification.Init();
		// characterid must be loaded here, before initializeUI indexes vehicles and
		// shop_vehicle_selected with it.
		characterid = 				PlayerPrefs.GetInt ("characterid");
		iseverupgraded = 			PlayerPrefs.GetInt ("iseverupgraded");

		// Runs before the offline check because it hides COLLECTBUTTON; the popup shown below
		// would otherwise be hidden again.
		initializeUI ();

		// beforeOfflineEarning is read in the same step, before collectofflinemoney saves
		// anything, so the count-up starts from the pre-offline balance.
		OfflineEarning = 			Gamification.OfflineEarning();
		beforeOfflineEarning = 		Gamification.coins;

		if (OfflineEarning > 0) {
			COLLECTBUTTONAMOUNT.text = 		"collect $" + OfflineEarning.ToString();
			// The float product prints as a whole number for whole inputs, e.g. 50 shows "double
			// $100".
			COLLECTDOUBLEBUTTONAMOUNT.text = "double $" + 2f * OfflineEarning;
			COLLECTAMOUNT.text = 			"$" + OfflineEarning.ToString();
			COLLECTOFFLINEFORCE.SetActive (true);
			WHILEOFFLINETEXT.SetActive (true);
			COLLECTBUTTONBTNOFFLINE.SetActive (true);
			// The panel defaults to its end-of-jump layout; these swaps turn it into the offline
			// layout until closeofflinewindow swaps it back.
			THISJUMPTEXT.SetActive (false);
			COLLECTBUTTONBTN.SetActive (false);
			COLLECTDOUBLEBUTTONBTN.SetActive (false);

			// The double button needs both a connection and a loaded video; otherwise the button
			// is tinted with the second colour pair and left in its scene state.
			if (Utilities.isConnected () && sdkHandler.IsRewardedVideoAvailable ()) {
				COLLECTORANGEFRONT.GetComponent<RawImage>().color = 	hexToColor("FF8E00FF");
				COLLECTORANGEBACK.GetComponent<RawImage>().color = 		hexToColor("B66600FF");
				COLLECTDOUBLEBUTTONBTNOFFLINE.SetActive(true);
			} else {
				COLLECTORANGEFRONT.GetComponent<RawImage>().color = 	hexToColor("DDDAD7FF");
				COLLECTORANGEBACK.GetComponent<RawImage>().color = 		hexToColor("ECECECFF");
			}

			moneyPopupType = MoneyPopupType.Offline;
			COLLECTBUTTON.SetActive (true);
		}

		// Set after initializeUI, so the first reset leaves PERFECTPARTICLE in its scene state;
		// later resets hide it.
		is_particleon = true;

		// Sets the initial login label, since the login events only fire on later changes.
		SwitchRestoreBtn();
	}

	/// <summary>
	/// The event argument is ignored; availability and connectivity are queried again. Only the
	/// offline popup is refreshed here, while its earnings wait to be collected.
	/// </summary>
	private void OnRewardedVideoAvailabilityChanged(bool aval)
	{
		
		// activeSelf on the offline collect button means its earnings have not been taken yet;
		// after a collect tap the button is hidden and this handler does nothing.
		if (COLLECTBUTTONBTNOFFLINE.activeSelf && moneyPopupType == MoneyPopupType.Offline) {
			if (Utilities.isConnected () && sdkHandler.IsRewardedVideoAvailable ()) {
				COLLECTORANGEFRONT.GetComponent<RawImage> ().color = hexToColor ("FF8E00FF");
				COLLECTORANGEBACK.GetComponent<RawImage> ().color = hexToColor ("B66600FF");
				COLLECTDOUBLEBUTTONBTNOFFLINE.SetActive (true);
			} else {
				COLLECTORANGEFRONT.GetComponent<RawImage> ().color = hexToColor ("DDDAD7FF");
				COLLECTORANGEBACK.GetComponent<RawImage> ().color = hexToColor ("ECECECFF");
				COLLECTDOUBLEBUTTONBTNOFFLINE.SetActive (false);
			}
		}
	}

	private void OnApplicationFocus(bool hasFocus)
	{
		// Regaining focus, e.g. after leaving the app, can change connectivity or video
		// availability, so the open popup's double button is re-evaluated for its type.
		if (COLLECTBUTTON.activeSelf && hasFocus) {
			if (moneyPopupType == MoneyPopupType.GameOver) {
				if (Utilities.isConnected() && sdkHandler.IsRewardedVideoAvailable ()) {
					COLLECTORANGEFRONT.GetComponent<RawImage> ().color = hexToColor ("FF8E00FF");
					COLLECTORANGEBACK.GetComponent<RawImage> ().color = hexToColor ("B66600FF");
					COLLECTDOUBLEBUTTONBTN.SetActive (true);
				} else {
					COLLECTORANGEFRONT.GetComponent<RawImage> ().color = hexToColor ("DDDAD7FF");
					COLLECTORANGEBACK.GetComponent<RawImage> ().color = hexToColor ("ECECECFF");
					COLLECTDOUBLEBUTTONBTN.SetActive (false);
				}
			} else if (moneyPopupType == MoneyPopupType.Offline) {
				if (Utilities.isConnected () && sdkHandler.IsRewardedVideoAvailable ()) {
					COLLECTORANGEFRONT.GetComponent<RawImage> ().color = hexToColor ("FF8E00FF");
					COLLECTORANGEBACK.GetComponent<RawImage> ().color = hexToColor ("B66600FF");
					COLLECTDOUBLEBUTTONBTNOFFLINE.SetActive (true);
				} else {
					COLLECTORANGEFRONT.GetComponent<RawImage> ().color = hexToColor ("DDDAD7FF");
					COLLECTORANGEBACK.GetComponent<RawImage> ().color = hexToColor ("ECECECFF");
					COLLECTDOUBLEBUTTONBTNOFFLINE.SetActive (false);
				}
			}
		}
	}

	private void SwitchRestoreBtn()
	{
		// The label is chosen from the current login state, so the same handler serves both the
		// login and logout events.
		Text restoreText = RESTOREBTNTEXT.GetComponent<Text> ();
		if (PublishingService.Instance.IsLoggedInGameServices()) {
			restoreText.text = "Log Out From GC";
		} else {
			restoreText.text = "Log In to GC";
		}
	}

	/// <summary>
	/// Clears the tap lock set by the double-collect taps once the publishing service reports its
	/// session screen hidden.
	/// </summary>
	private void OnSessionStartClosed(){
		lockInterface = false;
	}

	//--------------------------------------------------------------------------
	// UPDATE LOOP
	//--------------------------------------------------------------------------

	void Update () {
		// Runs every frame ahead of the tap lock, so the hint and the hidden buttons hold even
		// while taps are blocked.
		if (iseverupgraded < 5) {
			if (bridge.isUpgradeAvailable (UpgradeType.Engine)) {
				UPGRADEFORCE.SetActive (true);
			}
			UPGRADEBTNS [1].SetActive (false);
			UPGRADEBTNS [2].SetActive (false);
			UPGRADEBTNS [3].SetActive (false);
		}
		// Routing uses the EventSystem's selected object at mouse-down, so only UI objects that
		// take selection trigger a branch; each branch compares its tag.
		if (Input.GetMouseButtonDown (0)) {
			
			if (lockInterface) {
				return;
			}
			GameObject buttonpress = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

			if (buttonpress != null) {
				if (buttonpress.tag == "START") {
					// An open panel takes the tap first: settings closes before the shop, and the
					// jump starts only when neither is open.
					if (inmySettings) {
						closeSettingsMenu();
					} else if (inmyShop) {
						closeMenu ();
					} else {
						if (inCONFETTI)
							return;
						TABTOSTART.SetActive (false);
						myShopButton.SetActive (false);
						mySettingsButton.SetActive (false);
						STARTBUTTON.SetActive (false);
						bridge.StopArrow ();

						// myType is reset to None by initializeUI; a Perfect value plays the slow
						// hit animation and shows its banner for 2 seconds.
						if (myType == GearSuccess.Perfect) {
							SPARKLE.SetActive (true);
							PERFECT.SetActive (true);
							Invoke ("closegearsucess", 2f);

							myCharacter.GetComponent<Animator> ().Play ("slowhit", 0, 0f);
							// initializeUI froze the animator at speed 0 on idle; speed 1 lets the
							// hit clip play.
							myCharacter.GetComponent<Animator> ().speed = 1f;
						} else {
							myCharacter.GetComponent<Animator> ().Play ("hit", 0, 0f);
							myCharacter.GetComponent<Animator> ().speed = 1f;
						}
					}
				}

				if (buttonpress.tag == "SHOP") {
					if (inmyShop)
						closeMenu ();
					else
						openMenu ();
				}	

				if (buttonpress.tag == "SETTINGS") {
					if (inmySettings)
						closeSettingsMenu ();
					else
						openSettingsMenu ();
				}	

				if (buttonpress.tag == "LEADERBOARD") {
					sdkHandler.ShowLeaderBoard();
				}	

				if (buttonpress.tag == "NOADS") {
					sdkHandler.RemoveAds();
				}	

				if (buttonpress.tag == "TERMS") {
					Application.OpenURL("http://publisher.example/terms_of_use_none_multiview.html");
				}	

				if (buttonpress.tag == "PRIVACY") {
					Application.OpenURL("http://publisher.example/privacy_policy_none_multiview.html");
				}	

				if (buttonpress.tag == "RESTORE") {
					if (PublishingService.Instance.IsLoggedInGameServices ()) {
						PublishingService.Instance.LogoutGameServices ();
					} else {
						PublishingService.Instance.LoginGameServices ();
					}
				}	

				if (buttonpress.tag == "Popup") {
					bridge.HideAlert();
				}	
				
				if (buttonpress.tag == "Engine") {
					// Each upgrade tap checks availability first, then refreshes all four buttons
					// and pulses the tapped slot's background.
					if (bridge.isUpgradeAvailable (UpgradeType.Engine)) {
						bridge.UpgradeEngine();
						fixbuttonsUI();
						upgradebuttonclick(0);
						// The first Engine upgrade ends the tutorial mode: the flag is saved and
						// the hint hidden, and from the next frame Update stops hiding the other
						// three buttons.
						if (iseverupgraded < 5) {
							iseverupgraded = 1000;
							PlayerPrefs.SetInt ("iseverupgraded", iseverupgraded);
							UPGRADEFORCE.SetActive(false);
						}
					}
				}	

				if (buttonpress.tag == "Speed") {
					if (bridge.isUpgradeAvailable (UpgradeType.Speed)) {
						bridge.UpgradeSpeed();
						fixbuttonsUI();
						upgradebuttonclick(1);
					}
				}	

				if (buttonpress.tag == "Tire") {
					if (bridge.isUpgradeAvailable (UpgradeType.Tire)) {
						bridge.UpgradeTire();
						fixbuttonsUI();
						upgradebuttonclick(2);
					}
				}	

				if (buttonpress.tag == "Offline") {
					if (bridge.isUpgradeAvailable (UpgradeType.Offline)) {
						bridge.UpgradeOffline();
						fixbuttonsUI();
						upgradebuttonclick(3);
					}
				}	

				if (buttonpress.tag == "Collect") {
					collectmoney();
				}	

				if (buttonpress.tag == "DoubleCollect") {
					// The tap lock is set before the video opens and cleared by
					// OnSessionStartClosed; without a video the failure path runs and the lock
					// stays off.
					if (sdkHandler.IsRewardedVideoAvailable()) {
						lockInterface = true;
						sdkHandler.ShowRewardVideo (RewardVideoType.Distance);
					} else {
						sdkHandler.RewardedVideoDidFail (RewardVideoType.Distance);
					}
				}	

				if (buttonpress.tag == "DoubleCollectOffline") {
					if (sdkHandler.IsRewardedVideoAvailable()) {
						lockInterface = true;
						sdkHandler.ShowRewardVideo (RewardVideoType.Offline);
					} else {
						sdkHandler.RewardedVideoDidFail (RewardVideoType.Offline);
					}
				}	

				if (buttonpress.tag == "CollectOffline") {
					collectofflinemoney();
				}	


			}
		}
	}

	//--------------------------------------------------------------------------
	//    UIFUNCTIONS
	//--------------------------------------------------------------------------

	public void reset(){
		bridge.Reset ();
	}

	/// <summary>
	/// Runs 1.5 seconds after an offline collect; it restores the end-of-jump layout that Start
	/// swapped out and releases the tap lock.
	/// </summary>
	public void closeofflinewindow(){
		lockInterface = false;
		COLLECTBUTTON.SetActive (false);
		THISJUMPTEXT.SetActive (true);
		COLLECTBUTTONBTN.SetActive (true);
		COLLECTDOUBLEBUTTONBTN.SetActive (true);
		COINS.SetActive (false);
		COLLECTBUTTONBTNOFFLINE.SetActive (false);
		COLLECTDOUBLEBUTTONBTNOFFLINE.SetActive (false);
		WHILEOFFLINETEXT.SetActive (false);
		COLLECTOFFLINEFORCE.SetActive (false);

	}

	/// <summary>
	/// Example: LevelGoal 200 and a 100 m jump give progress 280, half the 560-pixel track; the
	/// label truncates 12.9 to "12m".
	/// </summary>
	public void updateUI(float jumpDistance)
	{
		JumpDistance.SetActive 	(true);
		JumpDistanceText.text 		= (int)jumpDistance +"m";

		progress = 560f / LevelGoal * jumpDistance;
		// The marker stops moving once progress reaches the track end, but the bar width below
		// takes progress as is.
		if (progress < 560f) {
			JumpMarker.GetComponent<RectTransform> ().localPosition = 	new Vector3 (progress, 0f, 0f);
		}
		JumpMarkerText.text 	= (int)jumpDistance + "m";

		ProgressBar.GetComponent<RectTransform>().sizeDelta = new Vector2(progress, 36.9f);
	}
	/// <summary>
	/// Resets the HUD for the next attempt; it runs from Start and is left public for callers
	/// elsewhere.
	/// </summary>
	public void initializeUI(){



		if (inCONFETTI) {
			CONFETTICAMERA.SetActive (true);
			CONFETTITEXT.SetActive (true);
			Invoke ("closeCONFETTI", 3f);
		}
		if (is_particleon) {
			PERFECTPARTICLE.SetActive (false);
		}

		// Frozen on the first idle frame; the start tap in Update restarts it at speed 1.
		myCharacter.GetComponent<Animator>().Play("idle", 0, 0f);
		myCharacter.GetComponent<Animator> ().speed = 0f;
		ENDSCREEN.SetActive (false);
		COLLECTBUTTON.SetActive (false);
		COLLECTBUTTONBTN.SetActive (true);
		COLLECTDOUBLEBUTTONBTN.SetActive (true);
		COINS.SetActive (false);
		BADGES.SetActive (false);
		UPGRADEBTNSPACKAGE.SetActive (true);

		// selectedlevel drives the unlock loop and the level label below.
		int selectedlevel = Gamification.fakeLevel;

		LevelGoal = 				(int) Gamification.rampDistance();
		myType = GearSuccess.None;

		alertsreset();

		vehicles[characterid].SetActive (true);
		shop_vehicle_selected[characterid].SetActive (true);
		STARTBUTTON.SetActive (true);
		myShopButton.SetActive (true);
		mySettingsButton.SetActive (true);

		// Unlocks shop entries 1 through selectedlevel; entry 0 is never covered here, so
		// fakeLevel 3 reveals entries 1, 2 and 3.
		for (int i = 1; i <= selectedlevel; i++) {
			shop_vehicle_covers[i].SetActive (false);
			shop_vehicle_texts[i].SetActive (false);
			shop_vehicle_buttons[i].SetActive (true);
		}


		JumpDistance.SetActive 	(false);
		JumpDistanceText.text = 0 +"m";

		JumpMarker.transform.localPosition = 		new Vector3(0f 	, 0f, 0f);
		JumpMarkerText.text = 0 +"m";

		ProgressBar.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 36.9f);

		LevelGoalText.text = LevelGoal.ToString();
		InfoText.text = 	"reach " + LevelGoal + " meters to unlock new ball";

		JumpMarker.transform.localPosition = new Vector3(0f, 0f, 0f);
		JumpMarkerText.text 				= "0";

		ProgressBar.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 36.9f);

		// Same 560-pixel scale as updateUI, e.g. record 150 against goal 300 puts the record
		// marker at 280; this one is not clamped to the track.
		float progresstotemp = 560f / LevelGoal * Gamification.record;
		RecordMarker.GetComponent<RectTransform>().localPosition  = new Vector3(progresstotemp, 0f, 0f);
		RecordText.text = Gamification.record.ToString();

		// The label is one-based: fakeLevel 0 shows "LEVEL 1".
		gameoverLevelcompleteText.text = "LEVEL " + (selectedlevel+1).ToString();
		gameoverLevelcompleteText2.text = "LEVEL " + (selectedlevel+1).ToString();

		// Refreshes the upgrade buttons for the new run; Update may still hide slots 1 to 3 while
		// iseverupgraded is below 5.
		fixbuttonsUI ();
	}
	public void closeCONFETTI(){
		CONFETTI.SetActive (false);
		CONFETTICAMERA.SetActive (false);
		CONFETTITEXT.SetActive (false);
		inCONFETTI = false;
	}
	/// <summary>
	/// Each slot is hidden and greyed when its upgrade is unavailable, or shown with its configured
	/// colour and white arrow and text otherwise; the same block repeats for indices 0 to 3.
	/// </summary>
	public void fixbuttonsUI(){
		
		if (!bridge.isUpgradeAvailable(UpgradeType.Engine)) {
			UPGRADEBTNS [0].SetActive(false);
			UPGRADEBTNBGS [0].GetComponent<RawImage> ().color = 			hexToColor("C9C9C9FF");
		} else {
			UPGRADEBTNS [0].SetActive(true);
			UPGRADEBTNBGS [0].GetComponent<RawImage> ().color = 			hexToColor (UPGRADEBTNBGCOLORS[0]);
			UPGRADEBTNARROWS [0].GetComponent<RawImage> ().color = 			hexToColor ("FFFFFFFF");
			UPGRADEBTNUPGRADETXTS [0].GetComponent<Text> ().color = 		hexToColor ("FFFFFFFF");
			UPGRADEBTNAMOUNTTXTS [0].GetComponent<Text> ().color = 			hexToColor ("FFFFFFFF");
		}

		if (!bridge.isUpgradeAvailable( UpgradeType.Speed )) {
			UPGRADEBTNS[1].SetActive(false);
			UPGRADEBTNBGS [1].GetComponent<RawImage> ().color = hexToColor("C9C9C9FF");
		} else {
			UPGRADEBTNS[1].SetActive(true);
			UPGRADEBTNBGS [1].GetComponent<RawImage> ().color = hexToColor(UPGRADEBTNBGCOLORS [1]);
			UPGRADEBTNARROWS [1].GetComponent<RawImage> ().color = hexToColor ("FFFFFFFF");
			UPGRADEBTNUPGRADETXTS [1].GetComponent<Text> ().color = hexToColor ("FFFFFFFF");
			UPGRADEBTNAMOUNTTXTS [1].GetComponent<Text> ().color = hexToColor ("FFFFFFFF");
		}

		if (!bridge.isUpgradeAvailable( UpgradeType.Tire )) {
			UPGRADEBTNS[2].SetActive(false);
			UPGRADEBTNBGS [2].GetComponent<RawImage> ().color = hexToColor("C9C9C9FF");
		} else {
			UPGRADEBTNS[2].SetActive(true);
			UPGRADEBTNBGS [2].GetComponent<RawImage> ().color = hexToColor(UPGRADEBTNBGCOLORS [2]);
			UPGRADEBTNARROWS [2].GetComponent<RawImage> ().color = hexToColor ("FFFFFFFF");
			UPGRADEBTNUPGRADETXTS [2].GetComponent<Text> ().color = hexToColor ("FFFFFFFF");
			UPGRADEBTNAMOUNTTXTS [2].GetComponent<Text> ().color = hexToColor ("FFFFFFFF");
		}

		if (!bridge.isUpgradeAvailable( UpgradeType.Offline )) {
			UPGRADEBTNS[3].SetActive(false);
			UPGRADEBTNBGS [3].GetComponent<RawImage> ().color = hexToColor("C9C9C9FF");
		} else {
			UPGRADEBTNS[3].SetActive(true);
			UPGRADEBTNBGS [3].GetComponent<RawImage> ().color = hexToColor(UPGRADEBTNBGCOLORS [3]);
			UPGRADEBTNARROWS [3].GetComponent<RawImage> ().color = hexToColor ("FFFFFFFF");
			UPGRADEBTNUPGRADETXTS [3].GetComponent<Text> ().color = hexToColor ("FFFFFFFF");
			UPGRADEBTNAMOUNTTXTS [3].GetComponent<Text> ().color = hexToColor ("FFFFFFFF");
		}

	}
	/// <summary>
	/// Pulses the tapped background from 1.2 down to 1 over 0.18 seconds; iTween calls
	/// animatebutton by name with each value.
	/// </summary>
	private void upgradebuttonclick (int _whichbutton) {
		whichbutton = _whichbutton;
		ht8 = new Hashtable ();
		ht8.Add ("id", "upgradebuttonclick");
		ht8.Add ("from", 1.2f);
		ht8.Add ("to", 1f);
		ht8.Add ("time", 0.18f);
		ht8.Add ("onupdate", "animatebutton");
		iTween.ValueTo (this.gameObject, ht8);
	}
	public void animatebutton (float newValue) {
		UPGRADEBTNBGS [whichbutton].transform.localScale = new Vector3(newValue, newValue, 1f);
	}

	/// <summary>
	/// Turns the old choice off before the new one on, so picking the current id leaves it on; the
	/// choice is saved to PlayerPrefs.
	/// </summary>
	public void selectCharacter(int selected){
		shop_vehicle_selected [characterid].SetActive (false);
		shop_vehicle_selected [selected].SetActive (true);

		vehicles [characterid].SetActive (false);
		vehicles [selected].SetActive (true);
		characterid = selected;
		PlayerPrefs.SetInt ("characterid", characterid);
	}
		
	#region MainMenu
	public void openMenu(){

		inmyShop = true;
		myShopShell.SetActive(true);
		myShopButton.SetActive (false);

		ht = new Hashtable ();
		ht.Add ("id", "menu");
		ht.Add("islocal", true);
		ht.Add("y", -273f);
		ht.Add ("time", 0.25f);
		ht.Add ("easetype", iTween.EaseType.linear);
		// Slides the shop to local y -273 over 0.25 seconds; the id "menu" is shared with
		// closeMenu's tween.
		iTween.MoveTo(myShop, ht);
	}
	public void closeMenu(){
		ht = new Hashtable ();
		ht.Add ("id", "menu");
		ht.Add("islocal", true);
		ht.Add("y", 138f);
		ht.Add ("time", 0.2f);
		ht.Add ("easetype", iTween.EaseType.linear);
		iTween.MoveTo(myShop, ht);
		// The 0.2 second delay matches the slide-out, so the shell is disabled only after the
		// panel has left the screen.
		Invoke ("resetMenu",0.2f);
	}
	public void resetMenu(){

		inmyShop = false;
		myShopShell.SetActive(false);
		myShopButton.SetActive (true);
	}

	//settings
	public void openSettingsMenu(){

		inmySettings = true;
		mySettingsShell.SetActive(true);
		mySettingsButton.SetActive (false);

		// The restore button's colours are reapplied each time settings opens.
		RESTOREBTNFRONT.GetComponent<RawImage> ().color = hexToColor ("DF74DCFF");
		RESTOREBTNBACK.GetComponent<RawImage> ().color = hexToColor ("AB3B9EFF");

		RESTOREBTN.SetActive (true);

		ht10 = new Hashtable ();
		ht10.Add ("id", "menusettings");
		ht10.Add("islocal", true);
		ht10.Add("y", -273f);
		ht10.Add ("time", 0.25f);
		ht10.Add ("easetype", iTween.EaseType.linear);
		iTween.MoveTo(mySettings, ht10);
	}
	/// <summary>
	/// Mirrors closeMenu for the settings panel, with resetSettingsMenu timed to the 0.2 second
	/// slide.
	/// </summary>
	public void closeSettingsMenu(){
		ht10 = new Hashtable ();
		ht10.Add ("id", "menusettings");
		ht10.Add("islocal", true);
		ht10.Add("y", 138f);
		ht10.Add ("time", 0.2f);
		ht10.Add ("easetype", iTween.EaseType.linear);
		iTween.MoveTo(mySettings, ht10);
		Invoke ("resetSettingsMenu",0.2f);
	}
	public void resetSettingsMenu(){

		inmySettings = false;
		mySettingsShell.SetActive(false);
		mySettingsButton.SetActive (true);
	}
	#endregion

	#region Initialize
	private void endofStartAnimations(){
		counter.SetActive (false);
	}
	#endregion

	public void callgameoverLevelcomplete(){
		gameoverLevelcomplete.SetActive (true);
	}
	public void alertsreset(){
		gameoverLevelcomplete.SetActive(false);
	}

	private void closegearsucess(){
		PERFECT.SetActive(false);
		SPARKLE.SetActive(false);
	}

	/// <summary>
	/// The end screen appears only in the interstitial's completion callback, and the collect panel
	/// follows 0.1 seconds later.
	/// </summary>
	public void activateendscreen(){		
		sdkHandler.ShowInterstitial (InterstitialLocation.POST_LEVEL, () => {		

			ENDSCREEN.SetActive (true);			
			Invoke ("activatecollectbutton", 0.1f);
		});
	}

	public void activatecollectbutton(){
		// A completed level adds confetti and badges and hides the distance readout and level
		// banner.
		if (bridge.isLevelComplete) {
			CONFETTI.SetActive (true);
			BADGES.SetActive (true);
			JumpDistance.SetActive 	(false);
			gameoverLevelcomplete.SetActive(false);
		}

		if (Utilities.isConnected() && sdkHandler.IsRewardedVideoAvailable ()) {
			COLLECTORANGEFRONT.GetComponent<RawImage> ().color = 	hexToColor("FF8E00FF");
			COLLECTORANGEBACK.GetComponent<RawImage> ().color = 	hexToColor("B66600FF");
			COLLECTDOUBLEBUTTONBTN.SetActive(true);
		} else {
			COLLECTORANGEFRONT.GetComponent<RawImage> ().color = 	hexToColor("DDDAD7FF");
			COLLECTORANGEBACK.GetComponent<RawImage> ().color = 	hexToColor("ECECECFF");
			COLLECTDOUBLEBUTTONBTN.SetActive(false);
		}

		// Set before the panel is shown so focus events refresh the end-of-jump double button
		// instead of the offline one.
		moneyPopupType = MoneyPopupType.GameOver;
		COLLECTBUTTON.SetActive (true);
	}
	public void collectmoney(){
		COLLECTBUTTONBTN.SetActive (false);
		COLLECTDOUBLEBUTTONBTN.SetActive (false);
		COINS.SetActive (true);
		UPGRADEBTNSPACKAGE.SetActive (false);
		// On a completed level the next character is auto-selected while fakeLevel + 1 is below
		// 51, and the confetti flag is set for the next initializeUI.
		if (bridge.isLevelComplete) {
			int next = Gamification.fakeLevel + 1;
			if (next < 51) {
				selectCharacter (next);
			}
			inCONFETTI = true;
		}

		// Counts the money label from the current balance to balance plus bridge.earning over 0.75
		// seconds; this method only animates the label, and bridge.Reset runs 1.5 seconds later.
		ht7 = new Hashtable ();
		ht7.Add ("id", "collectmoney");
		ht7.Add ("from", Gamification.coins);
		ht7.Add ("to", Gamification.coins + bridge.earning);
		ht7.Add ("time", 0.75f);
		ht7.Add ("onupdate", "collectmoneytext");
		iTween.ValueTo (this.gameObject, ht7);
		Invoke ("reset", 1.5f);
	}

	/// <summary>
	/// Same flow as collectmoney, except the label counts up by twice bridge.earning.
	/// </summary>
	public void doublecollectmoney(){
		COLLECTBUTTONBTN.SetActive (false);
		COLLECTDOUBLEBUTTONBTN.SetActive (false);
		COINS.SetActive (true);
		UPGRADEBTNSPACKAGE.SetActive (false);
		if (bridge.isLevelComplete) {
			int next = Gamification.fakeLevel + 1;
			if (next < 51) {
				selectCharacter (next);
			}
			inCONFETTI = true;
		}

		ht7 = new Hashtable ();
		ht7.Add ("id", "collectmoney");
		ht7.Add ("from", Gamification.coins);
		ht7.Add ("to", Gamification.coins + 2 * bridge.earning);
		ht7.Add ("time", 0.75f);
		ht7.Add ("onupdate", "collectmoneytext");
		iTween.ValueTo (this.gameObject, ht7);
		Invoke ("reset", 1.5f);
	}

	/// <summary>
	/// onupdate target for both collect count-ups; renaming it stops the label from updating.
	/// </summary>
	public void collectmoneytext(int newValue){
		MoneyText.text = "$" + newValue.ToString ();
	}

	public void collectofflinemoney(){

		// Saved before the count-up starts, so the amount is stored even if the window closes
		// early.
		Gamification.SaveOfflineEarning (OfflineEarning);

		COLLECTBUTTONBTNOFFLINE.SetActive (false);
		COLLECTDOUBLEBUTTONBTNOFFLINE.SetActive (false);
		COINS.SetActive (true);

		ht9 = new Hashtable ();
		ht9.Add ("id", "collectofflinemoney");
		ht9.Add ("from", beforeOfflineEarning);
		ht9.Add ("to", beforeOfflineEarning + OfflineEarning);
		ht9.Add ("time", 0.75f);
		ht9.Add ("onupdate", "collectmoneytext");
		iTween.ValueTo (this.gameObject, ht9);
		Invoke ("closeofflinewindow", 1.5f);
	}
	/// <summary>
	/// Same as collectofflinemoney but saves and shows twice OfflineEarning, e.g. 40 becomes 80.
	/// </summary>
	public void doublecollectofflinemoney(){

		Gamification.SaveOfflineEarning (OfflineEarning * 2);

		COLLECTBUTTONBTNOFFLINE.SetActive (false);
		COLLECTDOUBLEBUTTONBTNOFFLINE.SetActive (false);
		COINS.SetActive (true);

		ht9 = new Hashtable ();
		ht9.Add ("id", "collectofflinemoney");
		ht9.Add ("from", beforeOfflineEarning);
		ht9.Add ("to", beforeOfflineEarning + 2 * OfflineEarning);
		ht9.Add ("time", 0.75f);
		ht9.Add ("onupdate", "collectmoneytext");
		iTween.ValueTo (this.gameObject, ht9);
		Invoke ("closeofflinewindow", 1.5f);
	}

	/// <summary>
	/// Both tweens share the id "taildestroy" and call taildestroy, shrinking the tail start size
	/// from 0.05 and 0.06 to 0 over 3 seconds; each call writes both particle systems.
	/// </summary>
	public void perfecttail (){
		ht11 = new Hashtable ();
		ht11.Add ("id", "taildestroy");
		ht11.Add ("from", 0.05f);
		ht11.Add ("to", 0f);
		ht11.Add ("time", 3f);
		ht11.Add ("onupdate", "taildestroy");
		iTween.ValueTo (this.gameObject, ht11);

		ht12 = new Hashtable ();
		ht12.Add ("id", "taildestroy");
		ht12.Add ("from", 0.06f);
		ht12.Add ("to", 0f);
		ht12.Add ("time", 3f);
		ht12.Add ("onupdate", "taildestroy");
		iTween.ValueTo (this.gameObject, ht12);
	}
	public void taildestroy (float newValue) {
		BALLTAIL1.GetComponent<ParticleSystem> ().startSize = newValue;
		BALLTAIL2.GetComponent<ParticleSystem> ().startSize = newValue;
	}

	private void closeperfectparticle(){
		PERFECTPARTICLE.SetActive(false);
	}

	public void startGame(){
		// The perfect burst plays only for a Perfect hit while particles are on; it hides itself
		// after 3 seconds.
		if (myType == GearSuccess.Perfect && is_particleon) {
			PERFECTPARTICLE.SetActive (true);
			Invoke ("closeperfectparticle", 3f);
			perfecttail();
		}
		bridge.StartGame();
	}

	/// <summary>
	/// Expects eight hex digits in RRGGBBAA order after any "0x" or "#" is removed, e.g.
	/// "#10203040" gives r 16, g 32, b 48, a 64; a shorter string makes Substring throw, and
	/// non-hex digits make byte.Parse throw.
	/// </summary>
	public static Color hexToColor(string hex){
		hex = hex.Replace ("0x", "");
		hex = hex.Replace ("#", "");
		byte r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
		byte a = byte.Parse(hex.Substring(6,2), System.Globalization.NumberStyles.HexNumber);
		return new Color32 (r, g, b, a);
	}
	#endregion
}
