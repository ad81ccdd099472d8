using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using FlipWebApps.BeautifulTransitions.Scripts.Transitions;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour {

	/// <summary>
	/// Single shared instance. Awake keeps the first one and destroys any later copy, so init and
	/// the coroutines always run on the survivor.
	/// </summary>
	public static TutorialManager instance = null;

	//game objects
	public GameObject howToPlayCanvas;
	public GameObject emptyBall;
	internal GameObject howToPlayPanel;
	GameObject ballHolder;
	GameObject introObjects;
	GameObject speechBubble;
	GameObject livesText;
	GameObject initialText;
	GameObject outOfLivesText;
	internal GameObject[] colliders;

	internal List <Vector3> deletedCoords;

	private List <GameObject> balls;

	//analytics
	internal int emptyTouched = 0;
	internal int specialTouched = 0;
	internal int initialTouched = 0;
	private float startTime;
	internal float firstSpecialTime = 0;
	internal float secondSpecialTime = 0;

	//fsck it, global reference
	internal Toggle soundToggle;

	void Awake() {
		Debug.Log ("FTUEM awake");
		//set instance
		if (instance == null) instance = this;
		else if (instance != this) Destroy (gameObject);

		// The manager outlives scene loads, so its fields (colliders, analytics counters) carry
		// over until init resets them.
		DontDestroyOnLoad (gameObject);
	}

	public void init () {

		//can't turn off screen
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		GM.tutorial = true;

		// Input stays paused until initHelper runs after the intro transition.
		GM.instance.paused = true;

		//deactivate colliders
		colliders = GameObject.FindGameObjectsWithTag ("Level");

		// FindGameObjectsWithTag only returns active objects, so the array is captured before
		// hiding. gameOver and levelCleared reactivate exactly these objects, which lets the next
		// init find them again.
		for (int i = 0; i < colliders.Length; i++) {
			if (colliders [i].activeInHierarchy) {
				colliders [i].SetActive (false);
			}
		}

		howToPlayPanel = Instantiate (howToPlayCanvas);

		howToPlayPanel.GetComponent<Canvas> ().worldCamera = GM.instance.mainCamera.GetComponent<Camera> ();

		// On a restart the old references point into the destroyed panel. Clearing them first
		// means a failed Find leaves null rather than a stale object.
		resetReferences ();

		//set references

		soundToggle = howToPlayPanel.transform.Find ("FTUE_SoundToggle").gameObject.GetComponent<Toggle>();

		ballHolder = howToPlayPanel.transform.Find ("FTUE_BallHolder").gameObject;

		introObjects = howToPlayPanel.transform.Find ("IntroObjects").gameObject;

		speechBubble = howToPlayPanel.transform.Find ("SpeechBubble").gameObject;	

		livesText = howToPlayPanel.transform.Find ("FTUE_LivesText").gameObject;

		initialText = speechBubble.transform.Find ("InitialText").gameObject;

		outOfLivesText = speechBubble.transform.Find ("OutOfLivesText").gameObject;	

		// Lives act as the move counter shown as "Moves: 5"; level 0 marks the tutorial.
		GM.instance.lives = 5;
		GM.instance.level = 0;

		setLivesText ();

		balls = new List<GameObject> (GameObject.FindGameObjectsWithTag ("Ball"));

		deletedCoords = new List <Vector3>();

		ballHolder.SetActive (false);

		speechBubble.SetActive (false);

		livesText.SetActive (false);

		soundToggle.gameObject.SetActive (false);

		VFXManager.instance.moveCatTutorial ();

		VFXManager.instance.disableSpotlights ();

		//transition in and introduce the game objects
		TransitionHelper.TransitionOut (introObjects, initHelper);

		//enable music
		SoundManager.instance.playMusics ();

		//reset analytics
		specialTouched = 0;
		emptyTouched = 0;
		initialTouched = 0;
		firstSpecialTime = 0;
	}

	void resetReferences () {

		ballHolder = null;
		introObjects = null;
		speechBubble = null;
		livesText = null;
		initialText = null;
		outOfLivesText = null;
	}

	/// <summary>
	/// Runs as the callback when the intro transition ends. Input stays paused and the bubble,
	/// moves text and toggle stay hidden until then.
	/// </summary>
	void initHelper () {

		//activate needed objects
		ballHolder.SetActive (true);

		speechBubble.SetActive (true);

		livesText.SetActive (true);

		soundToggle.gameObject.SetActive (true);

		//set correct state for the sound toggle in the html canvas
		soundToggle.isOn = !(SoundManager.instance.sfxSource.mute);

		GM.instance.paused = false;

		//-----ANALYTICS
		startTime = Time.time;

		//glow initial balls
		GameObject.Find ("Ball_blue_initial").GetComponent<TutorialBall> ().glow (true);

		GameObject.Find ("Ball_green_initial").GetComponent<TutorialBall> ().glow (false);
	}

	public void lifeLost () {
		GM.instance.lives -= 1;

		setLivesText ();

		flashBalls ();
	}
	void setLivesText () {
		livesText.GetComponent<Text> ().text = "Moves: " + GM.instance.lives;
	}

	public void turnOver () {

		SoundManager.instance.resetBallPitches();

		SoundManager.instance.playInitialBGMusic();

		GM.instance.turnover = true;

		// turnover stays true for 0.1 s after each turn.
		Invoke("turnoverHelper", 0.1f);

		// The clear check comes before the moves check. Removing the last special ball on the
		// final move counts as a clear, not a restart.
		if (!getSpecialBalls ()) {
			
			VFXManager.instance.catIdling = true;

			StartCoroutine (VFXManager.instance.screenTransition ());

			//end VFX cat/level end scene
			Invoke ("levelCleared", 0.9f);

			//input back on, sleep timeout reset
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}

		//game over condition
		else if (GM.instance.lives == 0) {

			GM.instance.setBallMovement (false);

			// Clearing the positions stops balls removed on the last move from being refilled
			// during the restart.
			deletedCoords.Clear ();

			initialText.SetActive (false);

			outOfLivesText.SetActive (true);

			StartCoroutine (gameOver ());
		}

		//proceed turn as is
		else {

			//deactive ball forced movement
			GM.instance.setBallMovement (false);

			//enable colliders
			enableBallColliders ();

			//replace deleted empty balls and...
			dropNewBalls ();

			//display warning if needed
			if (GM.instance.lives == 1) {
				// Shown when exactly one move remains.
				VFXManager.instance.displayLastMoveWarning();
			}

			//...if the green ball is still on the left of the map...
			if (GameObject.Find ("Ball_green_Special_left") && !(GameObject.Find ("Ball_blue_Special_right"))) {

				//...prompt user tip: remind user that the blue ball can push the green one via idle glowing
				StartCoroutine (giveTip ());
			} 
		}

		//so that the effect can be repeated if needed (besides, looks cooler aye)
		VFXManager.instance.VFXincrementer = 0f;
	}

	IEnumerator gameOver () {

		yield return new WaitForSeconds (1.5f);

		StartCoroutine (VFXManager.instance.screenTransition ());

		yield return new WaitForSeconds (0.6f);

		//referenced by GM
		Destroy (howToPlayPanel);

		//reactivate level colliders so init can find them again
		for (int i = 0; i < colliders.Length; i++) {
			colliders [i].SetActive (true);
		}

		// Restarts the whole tutorial: new panel, 5 moves, fresh references and counters. The
		// previous panel was destroyed just above.
		instance.init ();
	}

	IEnumerator giveTip () {

		// The tip appears 2.5 s after the turn, and is skipped if the player has already started
		// moving a ball or has launched the green one.
		yield return new WaitForSeconds (2.5f);

		//if the user is moving a ball by this time, break out (condition only needed if run for 2.5 waitForSeconds. See instance re: 99% of the time this condition won't happen)
		if (GM.instance.ballIsMoving || !GameObject.Find ("Ball_green_initial"))
			yield break;

		//cue the idle glow by calling glow(true) on the special ball
		GameObject.Find ("Ball_green_initial").GetComponent<TutorialBall> ().glow (true);
	}

	void turnoverHelper () {
		GM.instance.turnover = false;
	}

	//ftue is only dealing with three moves, and we are force replacing players' deleted balls whether it fits the given logic or not
	void dropNewBalls () {

		//fixed system for FTUE of empty balls
		for (int i = 0; i < deletedCoords.Count; i++) {

			// Every removed ball position gets a new empty ball under the holder. The ball list is
			// then refreshed and the positions cleared, so each position refills once.
			Instantiate (emptyBall, deletedCoords [i], Quaternion.identity, ballHolder.transform);
		}
		getAllBalls ();

		deletedCoords.Clear ();
	}

	bool getSpecialBalls () {

		//1: check what special balls are left, if any

		getAllBalls ();

		// FirstOrDefault yields null when nothing matches, and a null Unity object tests false. So
		// this is true only while some ball name contains "Special".
		if (balls.FirstOrDefault (x => x.name.Contains ("Special")))
			return true;

		//2: else there are no special balls
		return false;
	}

	public void disableBallColliders () {

		getAllBalls ();

		for (int i = 0; i < balls.Count; i++) {
			if (balls [i].GetComponent<BoxCollider2D> () != null) {
				balls [i].GetComponent<BoxCollider2D> ().enabled = false;
			}	
		}
	}

	public void enableBallColliders () {

		getAllBalls ();

		for (int i = 0; i < balls.Count; i++) {

			// Unlike disableBallColliders, this assumes every object tagged Ball has a
			// BoxCollider2D.
			balls [i].GetComponent<BoxCollider2D> ().enabled = true;
		}
	}

	void getAllBalls () {
		balls.Clear ();

		balls.AddRange(GameObject.FindGameObjectsWithTag ("Ball"));
	}

	void levelCleared () {

		VFXManager.instance.enableSpotlights();

		VFXManager.instance.moveCatAction ();

		VFXManager.instance.catLoop ();

		VFXManager.instance.enableLevelClearVFX ();

		VFXManager.instance.resetSpotlights ();

		SoundManager.instance.playTransition (SoundManager.Transitions.LevelClear);

		//show results
		Destroy (howToPlayPanel);

		//off due to increased emphasis on shorter levels
		GM.instance.clearPanel.SetActive (true);

		GM.instance.clearScoreTitle.SetActive (false);

		GM.instance.clearScoreTotal.text = string.Empty;

		//set soundToggle state for canvas clickables
		GM.instance.levelClearSoundToggle.isOn = !(SoundManager.instance.sfxSource.mute);

		//reactivate level colliders
		for (int i = 0; i < colliders.Length; i++) {
			colliders [i].SetActive (true);
		}

		sendAnalytics ();

		//set FTUE as shown, should happen only once but in the instance that the tut doesn't load with 100%...
		if (!FileHandler.settings.tutorialShown) {
			FileHandler.settings.tutorialShown = true;

			FileHandler.writeSettings ();
		}

		//remove percent next level
		GM.instance.clearLevelText.text = "LEVEL 0 CLEARED";

		GM.instance.clearExtraLives.gameObject.SetActive (false);

		//set level to one since the user has been to the fake first level
		GM.instance.level += 1;

		//close trap, later set to false in GM.instance.nextLevel ();
		GM.tutorial = false;
	}

	void flashBalls () {

		getAllBalls ();

		//get all color/ordinary balls
		GameObject [] balls = this.balls.Where(x => (!x.name.Contains("initial")) && (!x.name.Contains("Special")) && (!x.name.Contains("Empty"))).ToArray();

		for (int i = 0; i < balls.Length; i++) {
			StartCoroutine (balls [i].GetComponent<TutorialBall> ().getBallColor ());
		}
	}

	//track several data points, sending them to both GA and FB analytics
	void sendAnalytics () {

		GoogleAnalyticsV3 googleAnalytics = GM.instance.googleAnalytics;

		googleAnalytics.LogEvent ("ftue", "touch", "ftueCoinsTouched", specialTouched);
		googleAnalytics.LogEvent ("ftue", "touch", "ftueEmptyTouched", emptyTouched);
		googleAnalytics.LogEvent ("ftue", "touch", "ftueSpecialTouched", initialTouched);

		// Seconds are scaled to hundredths and rounded. For example, a first touch 3.456 s after
		// start is logged as 346.
		googleAnalytics.LogTiming ("ftue", Mathf.RoundToInt((firstSpecialTime - startTime) * 100), "ftueFirstCoin", "time from level start");
		googleAnalytics.LogTiming ("ftue", Mathf.RoundToInt((secondSpecialTime - startTime) * 100), "ftueSecondCoin", "time from level start");

		// One dictionary is reused. fb_description is overwritten before each event, so the order
		// of assignment and send matters.
		var tutAnalyticsCatPar = new Dictionary<string, object>();
		tutAnalyticsCatPar["fb_content_type"] = "ftue";
		tutAnalyticsCatPar["fb_description"] = "ftueCoinsTouched";

		Facebook.Unity.FB.LogAppEvent (
			"touch",
			specialTouched,
			tutAnalyticsCatPar
		);

		tutAnalyticsCatPar["fb_description"] = "ftueEmptyTouched";

		Facebook.Unity.FB.LogAppEvent (
			"touch",
			emptyTouched,
			tutAnalyticsCatPar
		);

		tutAnalyticsCatPar["fb_description"] = "ftueSpecialTouched";

		Facebook.Unity.FB.LogAppEvent (
			"touch",
			initialTouched,
			tutAnalyticsCatPar
		);

		tutAnalyticsCatPar["fb_description"] = "ftueFirstCoin time";

		Facebook.Unity.FB.LogAppEvent (
			"timing",
			(firstSpecialTime - startTime) * 100,
			tutAnalyticsCatPar
		);

		tutAnalyticsCatPar["fb_description"] = "ftueSecondCoin time";

		Facebook.Unity.FB.LogAppEvent (
			"timing",
			(secondSpecialTime - startTime) * 100,
			tutAnalyticsCatPar
		);
	}
}
