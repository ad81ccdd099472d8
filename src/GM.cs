/*
 * Runs one play session from a single surviving instance. Start wires the scene's panels, texts
 * and effect objects into fields and into VFXManager, and the splash transition's completion hands
 * control to either the tutorial or newGame. Update turns each tap into a raycast and passes any
 * hit ball to touchBall, which routes it by its name. A normal ball spends a move and sets
 * ballIsMoving, which blocks further taps until turnOver picks one outcome: level clear, game over
 * or the next move. The paused flag keeps input off while panels are up and while a level is being
 * set up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using FlipWebApps.BeautifulTransitions.Scripts.Transitions;

/// <summary>
/// The game manager: a persistent singleton that starts the game after the splash, takes the taps on
/// the board, keeps score, moves and level, and ends each turn, level and game.
/// </summary>
public class GM : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake and read by the other managers and by FBlogAchiev, so only one GM
    /// should exist.
    /// </summary>
    public static GM instance = null;
    /// <summary>
    /// Static, so it persists across instances; nextLevel clears it, and touchBall reads it to send
    /// taps to the tutorial's counters and TutorialBall instead of spending real moves.
    /// </summary>
    public static bool tutorial;

    /// <summary>
    /// Each value selects one VFXManager coroutine in spawnVFX.
    /// </summary>
    public enum VFXmode { eat, specialeat, score, life }

    internal GameObject mainCamera;
    internal GameObject movingBallFinal;
    internal GameObject artPanel;
    internal GameObject clearPanel;
    internal GameObject clearScoreTitle;
    internal GameObject[] fireworks;
    GameObject gameOverPanel;

    /// <summary>
    /// Holds the moves left, as the clear panel shows. newGame sets it to 5, each normal tap
    /// outside the tutorial takes one, lifeAdd gives one, and turnOver ends the game at 0 or below.
    /// </summary>
    internal int lives;
    internal int score;
    internal int level;
    internal int achievementCount;

    /// <summary>
    /// When set and no ball is moving, Update rescales every ball each frame, even while paused.
    /// </summary>
    internal bool pulsing;
    internal bool paused;
    /// <summary>
    /// True only for the 0.1 s after each turnOver, until turnoverHelper resets it.
    /// </summary>
    internal bool turnover;
    /// <summary>
    /// Blocks taps and pulsing while a ball travels. touchBall sets it; turnOver's continue branch
    /// and gameOver clear it.
    /// </summary>
    internal bool ballIsMoving;

    internal TextMeshProUGUI[] scoreLists;
    internal TextMeshProUGUI[] scorePlaces;
    internal Toggle levelClearSoundToggle;
    internal Toggle levelSoundToggle;
    internal Text clearScoreTotal;
    internal Text clearLevelText;
    internal Text clearExtraLives;
    internal GoogleAnalyticsV3 googleAnalytics;

    void Awake()
    {
        Debug.Log("GM awake");
        // The first GM becomes the instance; any later copy destroys its own object.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
        // Starts paused so that no tap counts before the first level is placed.
        paused = true;
        // SoundManager.Start reads the saved settings.
        FileHandler.prepare();
    }

    void Start()
    {
        // Every lookup is by exact name or tag, so renaming a scene object breaks this method.
        artPanel = GameObject.Find("ArtPanel");
        clearPanel = artPanel.transform.Find("ClearPanel").gameObject;
        gameOverPanel = artPanel.transform.Find("GameOverPanel").gameObject;
        clearScoreTitle = clearPanel.transform.Find("ClearScoreTitle").gameObject;
        clearScoreTotal = clearPanel.transform.Find("ClearScoreTotal").GetComponent<Text>();
        clearLevelText = clearPanel.transform.Find("ClearLevelText").GetComponent<Text>();
        clearExtraLives = clearPanel.transform.Find("ClearExtraLives").GetComponent<Text>();
        levelClearSoundToggle = clearPanel.transform.Find("LevelClearSoundToggle").GetComponent<Toggle>();
        levelSoundToggle = artPanel.transform.Find("LevelSoundToggle").GetComponent<Toggle>();
        // Ten rows, matched to the game-over panel's children Score0 to Score9 and Place0 to
        // Place9.
        scoreLists = new TextMeshProUGUI[10];
        scorePlaces = new TextMeshProUGUI[10];
        for (int i = 0; i < 10; i++)
        {
            scoreLists[i] = gameOverPanel.transform.Find("Score" + i).GetComponent<TextMeshProUGUI>();
            scorePlaces[i] = gameOverPanel.transform.Find("Place" + i).GetComponent<TextMeshProUGUI>();
        }
        fireworks = GameObject.FindGameObjectsWithTag("Firework");
        googleAnalytics = GameObject.Find("GoogleAnalytics").GetComponent<GoogleAnalyticsV3>();

        // Hands VFXManager the scene objects it animates before any level starts.
        VFXManager.instance.spotlights = GameObject.FindGameObjectsWithTag("Spotlight");
        VFXManager.instance.fireshooters = GameObject.FindGameObjectsWithTag("Fireshooter");
        VFXManager.instance.catAnimation = GameObject.Find("Cat");
        VFXManager.instance.titleSprite = GameObject.Find("Title");
        VFXManager.instance.flashlights = GameObject.Find("Flashlights");

        // splashEnded runs when the splash transition completes; until then the game stays paused.
        TransitionHelper.TransitionOut(VFXManager.instance.splashPanel, splashEnded);
    }

    /// <summary>
    /// Destroys the splash and prepares the board in LevelManager. It then starts the tutorial only
    /// if the saved settings say it was never shown; otherwise it starts a new game.
    /// </summary>
    void splashEnded()
    {
        Destroy(VFXManager.instance.splashPanel);
        LevelManager.instance.measureAndScale();
        LevelManager.instance.initialiseList();
        if (!FileHandler.settings.tutorialShown)
        {
            TutorialManager.instance.init();
        }
        else
        {
            newGame();
        }
    }

    /// <summary>
    /// Resets to score 0, 5 moves and level 1 before placing the first level.
    /// </summary>
    void newGame()
    {
        score = 0;
        lives = 5;
        level = 1;
        startLevel();
    }

    /// <summary>
    /// Pauses input, restarts music and the cat, and syncs the sound toggle with the saved mute
    /// setting. It then replaces the previous level's balls with the new level's.
    /// </summary>
    void startLevel()
    {
        paused = true;
        VFXManager.instance.moveCatAction();
        SoundManager.instance.playMusics();
        levelSoundToggle.isOn = !FileHandler.settings.soundMute;
        LevelManager.instance.getAllBalls();
        LevelManager.instance.destroyBalls();
        // prepareFinished unpauses once every ball is placed.
        LevelManager.instance.placeBallsToLevel(level);
    }

    void Update()
    {
        if (pulsing && !ballIsMoving)
        {
            pulse();
        }
        // Tap handling needs all three: not paused, no ball moving, and a press this frame.
        if (paused || ballIsMoving || !Input.GetMouseButtonDown(0))
        {
            return;
        }
        // With a zero direction, the ray returns the collider that lies under the tapped world
        // point.
        RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
        if (hit.collider != null && hit.collider.gameObject.tag == "Ball")
        {
            touchBall(hit.collider.gameObject);
        }
    }

    /// <summary>
    /// Pulses each ball around its target scale, with special balls using their own target.
    /// pulseSize returns the new growing direction, which is stored back in the Ball so that the
    /// next frame continues the same swing.
    /// </summary>
    void pulse()
    {
        foreach (GameObject ball in LevelManager.instance.instantiatedBalls)
        {
            // Destroyed balls compare equal to null, so both they and objects without a Ball
            // component are skipped.
            Ball script = ball == null ? null : ball.GetComponent<Ball>();
            if (script != null)
            {
                float scale = ball.name.Contains("Special") ? LevelManager.instance.specialTargetScale : LevelManager.instance.targetScale;
                script.growing = VFXManager.instance.pulseSize(ball, scale, .05f, .9f, script.growing);
            }
        }
    }

    /// <summary>
    /// Routes a ball by substrings of its name. Empty and Special balls are refused with a deny
    /// sound and cost no move; any other ball starts moving. Empty is tested first, so a name that
    /// contains both counts as empty.
    /// </summary>
    void touchBall(GameObject ball)
    {
        if (ball.name.Contains("Empty"))
        {
            SoundManager.instance.playEmptyDeny();
            if (tutorial)
            {
                TutorialManager.instance.emptyTouched++;
            }
        }
        else if (ball.name.Contains("Special"))
        {
            SoundManager.instance.playSpecialDeny();
            if (tutorial)
            {
                TutorialManager.instance.specialTouched++;
            }
        }
        else
        {
            // Marks the ball as moving before it starts, so a second tap in the same frames is
            // ignored.
            movingBallFinal = ball;
            setBallMovement(true);
            SoundManager.instance.playGroovyBGMusic();
            VFXManager.instance.accelerateSpotlights();
            StartCoroutine(VFXManager.instance.increaseParticles());
            VFXManager.instance.catIdling = false;
            StartCoroutine(VFXManager.instance.catLoop());
            if (tutorial)
            {
                // In the tutorial, TutorialManager.lifeLost accounts for the move and a
                // TutorialBall moves instead; lives stays unchanged.
                if (ball.name.Contains("initial"))
                {
                    TutorialManager.instance.initialTouched++;
                }
                TutorialManager.instance.lifeLost();
                TutorialBall tutorialBall = ball.GetComponent<TutorialBall>();
                tutorialBall.moveThisBall(tutorialBall.getBallDirection(), null);
            }
            else
            {
                // The move is spent before the ball goes. For example, with lives at 1 the tap
                // makes it 0, and turnOver then ends the game unless no special balls remain.
                lives--;
                StartCoroutine(VFXManager.instance.ballFlashWave());
                Ball movingBall = ball.GetComponent<Ball>();
                movingBall.moveThisBall(movingBall.getBallDirection(), null);
            }
        }
    }

    public void setBallMovement(bool state)
    {
        ballIsMoving = state;
    }

    /// <summary>
    /// Scales points by the level. For example, 50 points at level 3 add 50 × 1.2 = 60.
    /// </summary>
    public void addScore(int points)
    {
        // The level bonus grows 10% per level above 1, as displayAchievement and displayScore show it.
        score += Mathf.RoundToInt(points * (1 + .1f * (level - 1)));
    }

    /// <summary>
    /// Gives one extra move and flashes the balls to show it.
    /// </summary>
    public void lifeAdd()
    {
        lives++;
        StartCoroutine(VFXManager.instance.ballFlashWave());
    }

    public void spawnVFX(VFXmode mode, GameObject target)
    {
        // The eat effects are parented under artPanel at the target's position; score and life
        // pop-ups are drawn on the target itself.
        switch (mode)
        {
            case VFXmode.eat:
                StartCoroutine(VFXManager.instance.playEatVFX(VFXManager.instance.eatVFX, artPanel.transform, target.transform, Color.white));
                break;
            case VFXmode.specialeat:
                StartCoroutine(VFXManager.instance.playEatVFX(VFXManager.instance.specialEatVFX, artPanel.transform, target.transform, Color.white));
                break;
            case VFXmode.score:
                StartCoroutine(VFXManager.instance.displayScore(target));
                break;
            case VFXmode.life:
                StartCoroutine(VFXManager.instance.displayExtraLife(target));
                break;
        }
    }

    /// <summary>
    /// Ends a move: it resets ball pitches, music, spotlights and the cat, then chooses exactly one
    /// of level clear, game over or the next move.
    /// </summary>
    public void turnOver()
    {
        SoundManager.instance.resetBallPitches();
        SoundManager.instance.playInitialBGMusic();
        turnover = true;
        // Invoke finds the method by its name string, so renaming turnoverHelper silently stops
        // the reset.
        Invoke("turnoverHelper", 0.1f);
        VFXManager.instance.resetSpotlights();
        VFXManager.instance.catIdle();

        // As in the tutorial, the clear check comes before the moves check.
        if (!LevelManager.instance.getSpecialBalls())
        {
            // The screen transition plays first, and levelCleared runs 0.9 s later.
            StartCoroutine(VFXManager.instance.screenTransition());
            Invoke("levelCleared", 0.9f);
        }
        else if (lives <= 0)
        {
            // A level cleared on its last move carries no moves on; its one move ends the game.
            gameOver();
        }
        else
        {
            // Re-enables taps and the ball colliders for the next move.
            setBallMovement(false);
            LevelManager.instance.enableBallColliders();
            // The warning appears only when exactly one move remains.
            if (lives == 1)
            {
                VFXManager.instance.displayLastMoveWarning();
            }
        }
        // Reset after every outcome.
        VFXManager.instance.VFXincrementer = 0f;
    }

    void turnoverHelper()
    {
        turnover = false;
    }

    /// <summary>
    /// Pauses input and fills the clear panel. For example, clearing level 3 with 2 moves left
    /// shows "LEVEL 3 CLEARED" and "MOVES LEFT: 2", and level becomes 4.
    /// </summary>
    void levelCleared()
    {
        VFXManager.instance.enableSpotlights();
        VFXManager.instance.moveCatAction();
        VFXManager.instance.catDoLastMove();
        VFXManager.instance.enableLevelClearVFX();
        SoundManager.instance.playTransition(SoundManager.Transitions.LevelClear);
        paused = true;

        clearPanel.SetActive(true);
        clearScoreTitle.SetActive(true);
        clearScoreTotal.text = score.ToString();
        clearLevelText.text = "LEVEL " + level + " CLEARED";
        clearExtraLives.gameObject.SetActive(true);
        clearExtraLives.text = "MOVES LEFT: " + lives;
        // The toggle is on when effects are not muted.
        levelClearSoundToggle.isOn = !(SoundManager.instance.sfxSource.mute);

        VFXManager.instance.addCatMove();
        // Every 14 levels the achievements can be won again.
        if (level % 14 == 0)
        {
            LevelManager.instance.resetAchievements();
        }
        // Incremented after the panel text is set, so the panel shows the level that was just
        // cleared. lives is not reset, so the remaining moves carry into the next level.
        level++;
    }

    /// <summary>
    /// The clear panel's button. After the tutorial's level 0 the level is 1, and a new game begins.
    /// </summary>
    public void nextLevel()
    {
        tutorial = false;
        clearPanel.SetActive(false);
        VFXManager.instance.disableLevelClearVFX();
        // Level 1 here follows the tutorial, so newGame resets score and moves. Any other level
        // keeps both and goes straight to startLevel.
        if (level == 1)
        {
            newGame();
        }
        else
        {
            startLevel();
        }
    }

    /// <summary>
    /// Stops input and writes the score into the saved list before the texts are refreshed, so that
    /// the new score appears among the places.
    /// </summary>
    void gameOver()
    {
        setBallMovement(false);
        paused = true;
        SoundManager.instance.playTransition(SoundManager.Transitions.GameOver);
        FileHandler.writeScoreList(score);
        FileHandler.updateScoreTexts();
        gameOverPanel.SetActive(true);
    }

    /// <summary>
    /// The game-over panel's button.
    /// </summary>
    public void restart()
    {
        // Hides the game-over panel and begins again at level 1 with score 0 and 5 moves.
        gameOverPanel.SetActive(false);
        newGame();
    }

    /// <summary>
    /// Logs an "achievement" app event that carries the current level as its value and the name as
    /// its description. It reads instance, so it needs a live GM.
    /// </summary>
    public static void FBlogAchiev(string name)
    {
        var achievementParameters = new Dictionary<string, object>();
        achievementParameters["fb_content_type"] = "achievement";
        achievementParameters["fb_description"] = name;
        Facebook.Unity.FB.LogAppEvent("achievement", instance.level, achievementParameters);
    }
}
