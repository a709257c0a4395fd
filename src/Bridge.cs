/*
 * Coordinates one run of the game: it forwards start and arrow-stop input to the Ball, fills the
 * coin and upgrade Text fields from the static Gamification store, and on game over fills the
 * collect labels, submits the distance through sdkHandler and shows the end screen after a delay.
 * Reset puts the ball, UI and flags back for the next run and may show an interstitial first.
 * Update keeps the distance display live until the end screen flag is set. Rewarded-video results
 * are routed to the matching uiController collect method.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

// Input: inspector.
// Does the main game logic, boss class.
public class Bridge : MonoBehaviour {
	public Ball ball;
	public UIController uiController;
	public SdkHandler sdkHandler;

	public GameOverType isGameOver;

	public Text coinsTxt;
	public Text engineBtnPriceTxt;
	public Text engineBtnLevelTxt;
	public Text speedBtnPriceTxt;
	public Text speedBtnLevelTxt;
	public Text tireBtnPriceTxt;
	public Text tireBtnLevelTxt;
	public Text offlineBtnPriceTxt;
    public Text offlineBtnLevelTxt;
    
    //Simple Jump state variables
    public bool isJumping;
	public bool isLevelComplete;

    public int earning;
	//Simple Vars
	public float jumpDistance;
	public float totaljumpDistance;


	public float jumpSimpleRatio;             //define jump ratios here
	public float jumpComplexRiseRatio;
	public float jumpComplexMiddleRatio;
	public float jumpComplexFallRatio;
	public float startRampRatio;
	public float endRampRatio;
	public float flightTotalDuration;
	public float flightCurrentTime;			   //store single variable here and use it for animation control
	public float myrotation;

	public float rampRotationStart;
	public float jumpRotationComplexRiseStart;
	public float jumpRotationComplexFallStart;
	
	public float jumpRotationComplexCameraFallStart;
	public float jumpRotationComplexCarFallStart;

	public bool isgameoverscreenactive=false;

	public bool isCarAnimationDeactivated=false;
	public bool isCarLandAnimationDeactivated=false;
	public bool isCarRiseCameraAnimationDeactivated=false;
	public bool isCarLandCameraAnimationDeactivated=false;


	public Camera mycamera;

	System.Collections.Hashtable ht;

	public bool isFlying = false;                                                
	public GameObject POPUP;
	public Text POPUPTEXT;
	/// <summary>
	/// vSync is turned off so that Application.targetFrameRate can take effect.
	/// </summary>
	void Awake () {
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 60;
	}

	#region Interfaces
	private void InitCallback() {
	}
	#endregion

	// MonoBehavior functions
	void OnApplicationPause(bool pauseStatus) {
		// if pauseStatus true => app is on the background; false => app is on the foreground
	}

	// Use this for initialization
	void Start () {
		UpdateUI();
	}

	public void StartGame () {
		ball.StartGame();
		isFlying = true;                       
	}

	public void StopArrow() {
		// The value returned when the ball's arrow stops is stored on uiController as its myType.
		uiController.myType = ball.StopArrow();
	}

	// Update UI based on information that is stored in gamification
	public void UpdateUI () {
		coinsTxt.text = "$" + Gamification.coins;
		int engineUpgradePrice = Gamification.UpgradePrice(UpgradeType.Engine);
		int speedUpgradePrice = Gamification.UpgradePrice(UpgradeType.Speed);
		int tireUpgradePrice = Gamification.UpgradePrice(UpgradeType.Tire);
		int offlineUpgradePrice = Gamification.UpgradePrice(UpgradeType.Offline);


		// Each price picks a font size from its digit count, the same way for all four buttons:
		// 9999 gets 27, 25000 gets 23, and 150000 or more gets 20.
		if (engineUpgradePrice >= 100000) {
			engineBtnPriceTxt.fontSize = 20;
		} else if (engineUpgradePrice >= 10000) {
			engineBtnPriceTxt.fontSize = 23;
		} else {
			engineBtnPriceTxt.fontSize = 27;
		}

		if (speedUpgradePrice >= 100000) {
			speedBtnPriceTxt.fontSize = 20;
		} else if (speedUpgradePrice >= 10000) {
			speedBtnPriceTxt.fontSize = 23;
		} else {
			speedBtnPriceTxt.fontSize = 27;
		}

		if (tireUpgradePrice >= 100000) {
			tireBtnPriceTxt.fontSize = 20;
		} else if (tireUpgradePrice >= 10000) {
			tireBtnPriceTxt.fontSize = 23;
		} else {
			tireBtnPriceTxt.fontSize = 27;
		}

		if (offlineUpgradePrice >= 100000) {
			offlineBtnPriceTxt.fontSize = 20;
		} else if (offlineUpgradePrice >= 10000) {
			offlineBtnPriceTxt.fontSize = 23;
		} else {
			offlineBtnPriceTxt.fontSize = 27;
		}

		engineBtnPriceTxt.text = Gamification.FormattedUpgradePrice(UpgradeType.Engine);
		engineBtnLevelTxt.text = "strenght [" + Gamification.UpgradeLevel(UpgradeType.Engine) + "]";

		speedBtnPriceTxt.text = Gamification.FormattedUpgradePrice(UpgradeType.Speed);
		speedBtnLevelTxt.text = "speed [" + Gamification.UpgradeLevel(UpgradeType.Speed) + "]";

		tireBtnPriceTxt.text = Gamification.FormattedUpgradePrice(UpgradeType.Tire);
		tireBtnLevelTxt.text = "bounce [" + Gamification.UpgradeLevel(UpgradeType.Tire) + "]";

		offlineBtnPriceTxt.text = Gamification.FormattedUpgradePrice(UpgradeType.Offline);
		// From level 100 upward the shorter "offline" label is used; below that the label reads
		// "offline earning".
		if (Gamification.UpgradeLevel(UpgradeType.Offline) >= 100) {
			offlineBtnLevelTxt.text = "offline [" + Gamification.UpgradeLevel(UpgradeType.Offline) + "]";
		} else {
			offlineBtnLevelTxt.text = "offline earning [" + Gamification.UpgradeLevel(UpgradeType.Offline) + "]";
        }
	}
    
    /// <summary>
    /// Whether the purchase goes through is decided inside Gamification; UpdateUI always runs
    /// afterwards so that price, level and coin texts show the new state. The other three upgrade
    /// methods follow the same pattern.
    /// </summary>
    public void UpgradeEngine() {
		Gamification.UpgradeItem(UpgradeType.Engine);
		UpdateUI();
    }

	public void UpgradeSpeed() {
		Gamification.UpgradeItem(UpgradeType.Speed);
		UpdateUI();
    }
    
    public void UpgradeTire() {
		Gamification.UpgradeItem(UpgradeType.Tire);
		UpdateUI();
	}

	public void UpgradeOffline() {
		Gamification.UpgradeItem(UpgradeType.Offline);
		UpdateUI();
	}

    public void GameOver (int _earning, float distance, bool levelComplete) {

		earning = _earning;
		isLevelComplete=levelComplete;

		uiController.COLLECTBUTTONAMOUNT.text = "collect $" + earning;
		// The doubled amount is computed as a float, so an earning of 150 shows as "double $300".
		uiController.COLLECTDOUBLEBUTTONAMOUNT.text = "double $" + (2f * earning);
		uiController.COLLECTAMOUNT.text = "$" + earning;

		// submit score to leaderboard based on distance traveled

		sdkHandler.SubmitScore((int)distance);
		
		// Invoke looks up GameOverScreen by its string name, so renaming that method stops the end
		// screen from appearing without any compile error. A completed level first plays
		// callgameoverLevelcomplete and waits 1.25 s; a failed run waits 1 s.
		if(levelComplete){
			uiController.callgameoverLevelcomplete();
			Invoke("GameOverScreen",1.25f);
		}
		else{
			Invoke("GameOverScreen",1f);
		}


		UpdateUI();
		
    }

	public void GameOverScreen(){
		// Until this delayed call runs, Update keeps refreshing the distance display.
		isgameoverscreenactive=true;
		uiController.activateendscreen();
	}

	public bool isUpgradeAvailable(UpgradeType type) {
		return Gamification.isUpgradeAvailable(type);
	}

	public void Reset () {
		
		// The interstitial is requested only when the SDK reports that it is ready.
		if (sdkHandler.isPsdkReady) {
			//Sdk will show only if it has a loaded ad
			sdkHandler.ShowInterstitial(InterstitialLocation.PRE_LEVEL, null);                               // Reset
		}


		uiController.lockInterface = false;
		isFlying = false;

		ball.Reset();
		uiController.initializeUI();

		myrotation=0;
		isgameoverscreenactive=false;

		// These four animation flags are cleared on every reset so that the next run starts with
		// them all false.
		isCarAnimationDeactivated=false;
		isCarLandAnimationDeactivated=false;
		isCarRiseCameraAnimationDeactivated=false;
		isCarLandCameraAnimationDeactivated=false;
	}

	public void RewardVideoHandler(RewardVideoType type, bool status) {
		if (type == RewardVideoType.Distance) {
			if (status) {
				// The ball is marked as having watched a rewarded video before the doubled collect
				// runs; a failed video falls back to the normal collect.
				ball.didWatchRewardedVideo = true;
				uiController.doublecollectmoney();
			} else {
				uiController.collectmoney();
			}
		} else { // Offline
			if (status) {
				uiController.doublecollectofflinemoney();
			} else {
				uiController.collectofflinemoney();
			}
		}
	}
	
	 public void RemoveAdsProcessCompleted(bool status) {
	 }

	void Update () {
		// The 60 fps target is checked and set again every frame in case something else changes
		// it.
		if (Application.targetFrameRate != 60) {
			Application.targetFrameRate = 60;
		}
		// The display refreshes while the ball is flying or jumping, and stops once the end screen
		// flag is set.
		if (!isgameoverscreenactive && isFlying) {
			uiController.updateUI(jumpDistance);
		}
		
		if (isJumping && !isgameoverscreenactive) {
			//update UI

			uiController.updateUI(jumpDistance);

		}

		// Escape closes the alert only while it is visible.
		if (Input.GetKeyDown(KeyCode.Escape) && POPUP.activeSelf) {
			HideAlert();
		}
	
	}

	// Show / hide alert
	public void ShowAlert (string message) {
		// ShowAlert and HideAlert switch COLLECTOFFLINEFORCE together with the popup, so the two
		// always open and close as a pair.
		uiController.COLLECTOFFLINEFORCE.SetActive(true);                                 // close key input
		POPUPTEXT.text = message;
		POPUP.SetActive(true);
	}

	public void HideAlert () {
		POPUP.SetActive(false);
		uiController.COLLECTOFFLINEFORCE.SetActive(false); 
	}


	// Color function
	public static Color hexToColor(string hex) {
		// After the prefix is stripped, the string needs eight hex digits in the order RRGGBBAA:
		// "#FF000080" gives r 255, g 0, b 0, a 128. A six-digit string makes Substring(6,2) throw
		// an ArgumentOutOfRangeException.
		hex = hex.Replace ("0x", "");//in case the string is formatted 0xFFFFFF
		hex = hex.Replace ("#", "");//in case the string is formatted #FFFFFF
		byte r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring (2,2), System.Globalization.NumberStyles.HexNumber);
		byte b = byte.Parse (hex.Substring (4,2), System.Globalization.NumberStyles.HexNumber);
		byte a = byte.Parse (hex.Substring (6,2), System.Globalization.NumberStyles.HexNumber);
		return new Color32(r,g,b,a);
    }
}
