/*
 * Plays the game from start to finish through the Play helpers. Each test first calls start, which
 * gives a reset engine, a seeded board and usually a fresh save folder. It then uses chain to
 * predict which balls a move clears and mover to pick the ball to tap. After tapping or pressing,
 * it runs the engine and checks score, lives, level, sounds, texts, analytics events and saved
 * files. A second start with freshFolder false reads back what the first start wrote. The waits
 * passed to tap, press, Engine.Run and stepUntil must be long enough for moves and effects to
 * finish.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One test for each job of the game, played from the start.</summary>
public class JobTests : Play
{
    [Fact]
    public void startShowsTheTutorialOnFirstRunAndLevelOneLater()
    {
        // With tutorialShown false, start writes no settings, so the scene opens the tutorial at
        // level 0. Each manager must exist exactly once.
        start(tutorialShown: false);
        Assert.Single(Object.FindObjectsOfType<GM>());
        Assert.Single(Object.FindObjectsOfType<SoundManager>());
        Assert.Single(Object.FindObjectsOfType<LevelManager>());
        Assert.Single(Object.FindObjectsOfType<TutorialManager>());
        Assert.Single(Object.FindObjectsOfType<VFXManager>());
        Assert.Null(GameObject.Find("SplashCanvas(Clone)"));
        Assert.True(GM.tutorial);
        Assert.Equal(0, GM.instance.level);
        Assert.NotNull(GameObject.Find("Ball_blue_initial"));

        // This start uses a new folder but marks the tutorial as shown first, so play goes
        // straight to level 1 and the tutorial ball is gone.
        start();
        Assert.False(GM.tutorial);
        Assert.Equal(1, GM.instance.level);
        Assert.Null(GameObject.Find("Ball_blue_initial"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void levelOneHoldsFortyNineBallsOnTheGrid()
    {
        start();
        // Forty-nine balls fill the 7 by 7 grid. Each grid cell must hold exactly one ball,
        // matched by exact position equality.
        GameObject[] board = GameObject.FindGameObjectsWithTag("Ball");
        Assert.Equal(49, board.Length);
        Assert.Equal(49, LevelManager.instance.gridPositions.Count);
        Assert.All(LevelManager.instance.gridPositions, cell => Assert.Single(board, b => b.transform.position == cell));
        // Coins carry "Special" in their names, and level one holds three of them.
        Assert.Equal(3, balls("Special").Length);
        Assert.InRange(balls("Empty").Length, 3, 7);
        // A normal ball's name spells its direction; a ball moving up is named Ball_Up.
        Assert.All(normalBalls(), b => Assert.Equal("Ball_" + b.GetComponent<Ball>().getBallDirection(), b.name));
    }

    [Fact]
    public void aMoveClearsTheBallsItStopsOnAndCostsAMove()
    {
        start();
        // The chosen move clears no empties or coins, so the score is the plain rising sum.
        GameObject ball = mover(c => c.Count > 2 && !c.Any(b => b.name.Contains("Empty") || isCoin(b)));
        var cleared = chain(ball);
        // Each cleared ball is worth ten more than the one before. For three cleared balls that is
        // 10 + 20 + 30 = 60.
        int points = Enumerable.Range(1, cleared.Count).Sum(i => i * 10);
        tap(ball);
        // Unity's overloaded equality makes destroyed objects equal null, so these checks use
        // Assert.True with == rather than Assert.Null.
        Assert.All(cleared, b => Assert.True(b == null));
        Assert.True(ball == null);
        Assert.Equal(points, GM.instance.score);
        Assert.Equal(4, GM.instance.lives);
        Assert.False(GM.instance.ballIsMoving);
        // The tapped ball is cleared as well, which accounts for the extra one subtracted.
        Assert.Equal(49 - 1 - cleared.Count, GameObject.FindGameObjectsWithTag("Ball").Length);
    }

    [Fact]
    public void aTapOnAnEmptyBallOrACoinIsRefusedWithItsSound()
    {
        start();
        // Empty balls and coins cannot be moved. Each refusal plays its own clip and leaves lives
        // and the board untouched.
        tap(balls("Empty")[0]);
        Assert.Equal("emptyBallDeny", SoundManager.instance.sfxSource.clip.name);
        tap(balls("Special")[0]);
        Assert.Equal("specialBallDeny", SoundManager.instance.sfxSource.clip.name);
        Assert.Equal(5, GM.instance.lives);
        Assert.Equal(49, GameObject.FindGameObjectsWithTag("Ball").Length);
        Assert.False(GM.instance.ballIsMoving);
    }

    [Fact]
    public void everyTenthBallClearedInOneMoveGivesALifeBack()
    {
        // Seed 3 must give a longest chain above ten that is not a multiple of ten, so the final
        // lives count shows integer division: a chain of 13 gives 4 + 1 = 5 lives.
        start(seed: 3);
        GameObject ball = normalBalls().OrderByDescending(b => chain(b).Count).First();
        int count = chain(ball).Count;
        Assert.True(count > 10 && count % 10 != 0, "the seeded board needs a chain past ten: " + count);
        // The short run lets stepUntil catch the ExtraLife effect while the life is being given
        // back.
        tap(ball, .02f);
        stepUntil(() => GM.instance.lives == 5);
        Assert.NotNull(GameObject.Find("ExtraLife(Clone)"));
        Engine.Run(5);
        // Four is what remains after the move's cost, before the bonus lives are added.
        Assert.Equal(4 + count / 10, GM.instance.lives);
    }

    [Fact]
    public void anAchievementIsShownOncePaidAndSentThenAgainAfterFourteenLevels()
    {
        // Clearing all seven cells of column 0 shows the column text, pays 500 and sends a
        // Facebook event.
        start();
        clearColumn();
        Engine.Run(.2f);
        Assert.Equal("Moon Walk!\n+500 points!", text("ColumnAchiev"));
        Assert.Equal(500, GM.instance.score);
        Assert.Contains(Facebook.Unity.FB.Events, e => e.Contains("fb_description=Column achievement"));
        // A second check on the same board pays nothing more.
        LevelManager.instance.checkAchievement(normalBalls()[0].GetComponent<Ball>());
        Assert.Equal(500, GM.instance.score);

        // Clearing a level advances it by one. The column cleared on level 2 sends nothing, and
        // the one cleared on level 15 sends the achievement again, giving two events in all.
        foreach (int level in new[] { 1, 14 })
        {
            GM.instance.level = level;
            clearLevel();
            press("NextLevelButton");
            clearColumn();
        }
        Assert.Equal(2, achievements().Count(a => a == "Column achievement"));
    }

    static void clearColumn()
    {
        // The ball is only passed to checkAchievement. clearCell indexes gridPositions as column *
        // 7 + row, so rows 0 to 6 of column 0 are cells 0 to 6.
        Ball ball = normalBalls()[0].GetComponent<Ball>();
        for (int row = 0; row < 7; row++)
        {
            clearCell(0, row);
        }
        LevelManager.instance.checkAchievement(ball);
    }

    [Fact]
    public void theLastCoinClearedEndsTheLevelEvenOnTheLastMove()
    {
        start();
        // With one life left, the move that clears the last coin must show the clear panel rather
        // than game over.
        GM.instance.lives = 1;
        clearLevel();
        Assert.Equal("LEVEL 1 CLEARED", text("ClearLevelText"));
        Assert.Null(GameObject.Find("GameOverPanel"));
        Assert.Equal("levelClear", SoundManager.instance.sfxSource.clip.name);
        // The level number has already advanced while the clear panel is showing.
        Assert.Equal(2, GM.instance.level);
        press("NextLevelButton");
        Assert.Null(GameObject.Find("ClearPanel"));
        Assert.Equal(3, balls("Special").Length);
        Assert.Equal(49, GameObject.FindGameObjectsWithTag("Ball").Length);

        // After the next level is built, one coinless move is enough to end the game.
        tap(mover(c => c.Count < 10 && !c.Any(isCoin)));
        Assert.NotNull(GameObject.Find("GameOverPanel"));
    }

    [Fact]
    public void noMovesLeftWithCoinsOnTheBoardEndsTheGameAndSavesTheScore()
    {
        start();
        // Moves under ten balls earn no life back, and avoiding coins keeps the level from
        // clearing, so lives run out. Twenty is only a cap on the loop.
        for (int move = 0; move < 20 && GM.instance.lives > 0; move++)
        {
            tap(mover(c => c.Count > 0 && c.Count < 10 && !c.Any(isCoin)));
        }
        int score = GM.instance.score;
        Assert.NotNull(GameObject.Find("GameOverPanel"));
        Assert.Equal("gameOver", SoundManager.instance.sfxSource.clip.name);
        // The new score takes the top slot and is drawn in the rainbow material; the next slot
        // shows EMPTY.
        Assert.Equal("<mspace=3.2em>" + score, text("Score0"));
        Assert.Equal("good_times_rainbow", GM.instance.scoreLists[0].fontSharedMaterial.name);
        Assert.Equal("<mspace=3.2em>EMPTY", text("Score1"));

        Assert.Contains(heard(() => press("RestartButton")), line => line.StartsWith("sound: button plays button"));
        Assert.Null(GameObject.Find("GameOverPanel"));
        // Restart returns to 5 lives, score 0 and level 1 on a full board.
        Assert.Equal(new[] { 5, 0, 1 }, new[] { GM.instance.lives, GM.instance.score, GM.instance.level });
        Assert.Equal(49, GameObject.FindGameObjectsWithTag("Ball").Length);
    }

    [Fact]
    public void highScoresAndSettingsSurviveANewStart()
    {
        start();
        // Switching off the level sound and writing a score both go to the save folder that the
        // second start reads back.
        GM.instance.levelSoundToggle.isOn = false;
        FileHandler.writeScoreList(300);

        start(freshFolder: false);
        Assert.Equal(1, GM.instance.level);
        Assert.True(SoundManager.instance.sfxSource.mute);
        Assert.False(GM.instance.levelSoundToggle.isOn);
        FileHandler.updateScoreTexts();
        Assert.Equal("<mspace=3.2em>300", GM.instance.scoreLists[0].text);
    }

    [Fact]
    public void eachSoundToggleMutesEverySourceAndSavesIt()
    {
        start(tutorialShown: false);
        // Each toggle is switched off and then on, and must mute or unmute every audio source and
        // save the setting. prepare runs again before soundMute is read.
        UnityEngine.UI.Toggle[] toggles = { TutorialManager.instance.soundToggle, GM.instance.levelSoundToggle, GM.instance.levelClearSoundToggle };
        foreach (UnityEngine.UI.Toggle toggle in toggles)
        {
            foreach (bool on in new[] { false, true })
            {
                toggle.isOn = on;
                Assert.All(Object.FindObjectsOfType<AudioSource>(), source => Assert.Equal(!on, source.mute));
                FileHandler.prepare();
                Assert.Equal(!on, FileHandler.settings.soundMute);
            }
        }
        Assert.Equal(9, Object.FindObjectsOfType<AudioSource>().Length);
    }

    [Fact]
    public void theTutorialCountsMovesGivesTheTipAndEndsInLevelZeroCleared()
    {
        start(tutorialShown: false);
        Assert.Equal("Moves: 5", text("FTUE_LivesText"));
        // This tap uses one move, turns on the green ball's second child and clears the blue coin.
        tap(new Vector3(-2, 1));
        Assert.Equal("Moves: 4", text("FTUE_LivesText"));
        Assert.True(GameObject.Find("Ball_green_initial").transform.GetChild(1).gameObject.activeSelf);
        Assert.Null(GameObject.Find("Ball_blue_Special_right"));

        // The second tap clears level 0 and shows no extra-lives panel. Five ftue events go to
        // both analytics and Facebook.
        tap(new Vector3(-1, 2));
        Assert.Equal("LEVEL 0 CLEARED", text("ClearLevelText"));
        Assert.Null(GameObject.Find("ClearExtraLives"));
        FileHandler.prepare();
        Assert.True(FileHandler.settings.tutorialShown);
        Assert.Equal(5, GM.instance.googleAnalytics.Events.Count(e => e.Contains("ftue")));
        Assert.Equal(5, Facebook.Unity.FB.Events.Count(e => e.Contains("ftue")));

        press("NextLevelButton");
        Assert.False(GM.tutorial);
        Assert.Equal(new[] { 5, 0, 1 }, new[] { GM.instance.lives, GM.instance.score, GM.instance.level });
        Assert.Equal(49, GameObject.FindGameObjectsWithTag("Ball").Length);
    }

    [Fact]
    public void eachClearedBallSoundsAStepHigherUntilTheTurnEndsAndTheMusicFades()
    {
        start();
        AudioSource groovy = SoundManager.instance.groovyBackgroundMusic;
        GameObject ball = mover(c => c.Count > 3);
        int count = chain(ball).Count;
        // Each cleared ball plays at a pitch 0.1 above the one before: a four-ball chain plays 1.0
        // to 1.3, leaving extraLife sounds aside. The groovy music is up half a second into the
        // move.
        string[] sounds = heard(() => tap(ball, .5f));
        Assert.True(groovy.volume > .1f);
        sounds = sounds.Concat(heard(() => Engine.Run(5))).ToArray();
        Assert.Equal(Enumerable.Range(0, count).Select(i => $"at pitch {1 + i * .1f:0.0}"),
            sounds.Where(s => !s.Contains("extraLife")).Select(s => s.Substring(s.IndexOf("at pitch"))));
        // Once the turn ends the music has faded to zero, and the next move starts again at pitch
        // 1.0.
        Assert.Equal(0, groovy.volume, 3);

        string[] next = heard(() => tap(mover(c => c.Count > 0)));
        Assert.EndsWith("at pitch 1.0", next[0]);
    }

    [Fact]
    public void theEffectsSwayCycleWarnPopUpAndTeachTheCat()
    {
        start();
        GameObject spotlight = GameObject.Find("Spotlight_Left");
        GameObject circle = spotlight.transform.Find("spotlight_circle").gameObject;
        var sway = new System.Collections.Generic.List<float>();
        var colours = new System.Collections.Generic.HashSet<Color>();
        // Over 250 frames the spotlight's rotation x peaks between 0.3 and 0.31 and later falls to
        // 0.05 or less. The circle cycles through more than ten colours and stays under the
        // spotlight at y -4.8.
        for (int i = 0; i < 250; i++)
        {
            Engine.Step();
            sway.Add(spotlight.transform.rotation.x);
            colours.Add(circle.GetComponent<SpriteRenderer>().color);
        }
        int top = sway.IndexOf(sway.Max());
        Assert.InRange(sway.Max(), .3f, .31f);
        Assert.Contains(sway.Skip(top), x => x <= .05f);
        Assert.True(colours.Count > 10);
        Assert.True(new Vector3(spotlight.transform.position.x, -4.8f, 0) == circle.transform.position);

        // With two lives, one move leaves the last, so the warning appears once the ball stops and
        // is gone three seconds later.
        GM.instance.lives = 2;
        GameObject ball = mover(c => c.Count > 0 && c.Count < 10 && !c.Any(isCoin));
        // Calling Engine.Tap directly, without the run that tap adds, lets the test step frame by
        // frame and catch the first ball's 10-point popup.
        Engine.Tap(Camera.main.WorldToScreenPoint(ball.transform.position));
        stepUntil(() => GameObject.Find("ScoreText(Clone)") != null);
        Assert.Equal("10", text("Points"));
        stepUntil(() => !GM.instance.ballIsMoving);
        Assert.NotNull(GameObject.Find("LastMoveWarning(Clone)"));
        Engine.Run(3);
        Assert.Null(GameObject.Find("LastMoveWarning(Clone)"));

        // Two achievements started together must never show more than one effect canvas in the
        // same frame.
        LevelManager.instance.StartCoroutine(VFXManager.instance.displayAchievement(1, 500));
        LevelManager.instance.StartCoroutine(VFXManager.instance.displayAchievement(2, 500));
        int shown = 0;
        for (int i = 0; i < 150; i++)
        {
            Engine.Step();
            Assert.True(Object.FindObjectsOfType<Canvas>().Count(c => c.name == "AchievementEffect(Clone)") <= 1);
            // shown only rises from zero, so it records whether RowAchiev appeared at all.
            shown += GameObject.Find("RowAchiev") != null && shown == 0 ? 1 : 0;
        }
        Assert.Equal(1, shown);

        // knownMoves is private and read by reflection. It holds two entries at start, gains one
        // on a level clear, and the cat's first track is compared with its second entry.
        var known = (System.Collections.Generic.List<string>)typeof(VFXManager).GetField("knownMoves", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(VFXManager.instance);
        Assert.Equal(2, known.Count);
        GM.instance.lives = 5;
        clearLevel();
        Assert.Equal(3, known.Count);
        Assert.Equal(known[1], GameObject.Find("Cat").GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.Tracks[0]);
    }
}
