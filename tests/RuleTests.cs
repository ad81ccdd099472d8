/*
 * Checks the rules that whole games rest on: the saved top-ten list, refusal of save files holding
 * another type, the score formula, each achievement's condition, coin counts, and the tutorial's
 * ball directions and restart. Most tests start a seeded game, clear chosen grid cells with
 * clearCell and call checkAchievement directly. They read the sent achievement names from the
 * analytics events through achievements. Saved state is tested by starting again on the same
 * folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on: scores, achievements, coins, turns and the tutorial's balls.</summary>
public class RuleTests : Play
{
    [Fact]
    public void theTopTenKeepsTheTenHighestScoresHighestFirstAcrossStarts()
    {
        start();
        // Of these ten scores, the zero lands in the last slot and shows EMPTY. The 100 written
        // next pushes it out.
        foreach (int score in new[] { 0, 50, 30, 70, 10, 90, 20, 60, 40, 80 })
        {
            FileHandler.writeScoreList(score);
        }
        FileHandler.updateScoreTexts();
        Assert.Equal("<mspace=3.2em>EMPTY", GM.instance.scoreLists[9].text);
        FileHandler.writeScoreList(100);

        start(freshFolder: false);
        // After the restart, 5 is below all ten kept scores, so the last slot still shows 10.
        FileHandler.writeScoreList(5);
        FileHandler.updateScoreTexts();
        Assert.Equal("<mspace=3.2em>10", GM.instance.scoreLists[9].text);
        // 55 enters sixth and drops the 10. Because the current score is also 55, only that slot
        // uses the rainbow material, and the list stays at ten.
        FileHandler.writeScoreList(55);
        GM.instance.score = 55;
        FileHandler.updateScoreTexts();
        Assert.Equal(new[] { 100, 90, 80, 70, 60, 55, 50, 40, 30, 20 }.Select(s => "<mspace=3.2em>" + s), GM.instance.scoreLists.Select(t => t.text));
        Assert.Equal(Enumerable.Range(0, 10).Select(i => i == 5 ? "good_times_rainbow" : "good_times_regular"), GM.instance.scoreLists.Select(t => t.fontSharedMaterial.name));
        Assert.Equal(10, ((List<Score>)typeof(FileHandler).GetField("scoreList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Count);
    }

    [System.Serializable]
    class ForeignSettings : Settings
    {
        public ForeignSettings() : base(true, true)
        {
        }
    }

    [System.Serializable]
    class ForeignScores : List<Score>
    {
    }

    [Fact]
    public void aSaveFileHoldingAnotherTypeIsRefusedAndReadAsNone()
    {
        start();
        FileHandler.writeScoreList(300);
        // Both save files are overwritten with the foreign types by BinaryFormatter before the
        // game reads them.
        foreach ((string file, object saved) in new (string, object)[] { ("scores.dat", new ForeignScores { new Score("tag", 300) }), ("settings.dat", new ForeignSettings()) })
        {
            using (FileStream stream = File.Create(Path.Combine(folder, file)))
            {
                new BinaryFormatter().Serialize(stream, saved);
            }
        }
        start(freshFolder: false);
        // The game treats both files as absent: the tutorial returns, sound is not muted, the
        // scores are empty and no exception is recorded.
        Assert.True(GM.tutorial);
        Assert.False(FileHandler.settings.soundMute);
        FileHandler.updateScoreTexts();
        Assert.Equal("<mspace=3.2em>EMPTY", GM.instance.scoreLists[0].text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void eachBallOfAMoveCountsMoreEmptyBallsAddNothingCoinsAddFortyTimesTheLevelBonus()
    {
        start(seed: 2);
        // Level 3 multiplies the move's points by 1.2. The chosen move clears one coin and one
        // empty, with a counted ball after the empty.
        GM.instance.level = 3;
        GameObject ball = mover(c => c.Count < 10 && c.Count(isCoin) == 1 && c.Count(b => b.name.Contains("Empty")) == 1
            && c.FindIndex(b => b.name.Contains("Empty")) < c.FindLastIndex(b => !b.name.Contains("Empty")));
        int points = 0, counted = 0;
        // Empties are skipped in the count. For normal, empty, coin the points are 10 + (20 + 40)
        // = 70, and 70 × 1.2 gives a score of 84.
        foreach (GameObject cleared in chain(ball).Where(b => !b.name.Contains("Empty")))
        {
            counted++;
            points += counted * 10 + (isCoin(cleared) ? 40 : 0);
        }
        tap(ball);
        Assert.Empty(achievements());
        Assert.Equal(Mathf.RoundToInt(points * 1.2f), GM.instance.score);
    }

    [Fact]
    public void rowColumnSidesAndHalfTheBallsAreAchievedWhenTheirCellsAreCleared()
    {
        start();
        Ball ball = normalBalls()[0].GetComponent<Ball>();
        // Six cells of row 0 send nothing; the seventh completes the row.
        for (int column = 0; column < 6; column++)
        {
            clearCell(column, 0);
        }
        LevelManager.instance.checkAchievement(ball);
        Assert.Empty(achievements());
        clearCell(6, 0);
        LevelManager.instance.checkAchievement(ball);
        Assert.Equal(new[] { "Row achievement" }, achievements());

        // With row 0 empty, clearing cell (3, 6) sends Connect all sides, and rows 1 to 5 then
        // complete column 3.
        clearCell(3, 6);
        LevelManager.instance.checkAchievement(ball);
        Assert.Equal("Connect all sides", achievements().Last());
        for (int row = 1; row < 6; row++)
        {
            clearCell(3, row);
        }
        LevelManager.instance.checkAchievement(ball);
        Assert.Equal("Column achievement", achievements().Last());

        // These ten cells bring the cleared count to 23 and send nothing new. Cell (5, 1) makes 24
        // of 49 and sends the half achievement.
        for (int cell = 0; cell < 10; cell++)
        {
            clearCell(cell < 5 ? 0 : 6, 1 + cell % 5);
        }
        LevelManager.instance.checkAchievement(ball);
        Assert.Equal(3, achievements().Count);
        clearCell(5, 1);
        LevelManager.instance.checkAchievement(ball);
        Assert.Equal("Half balls achievement", achievements().Last());
        // The four awards pay, in order, 500 for the row, 1000 for the sides, 500 for the column
        // and 2000 for half.
        Assert.Equal(500 + 1000 + 500 + 2000, GM.instance.score);
    }

    [Fact]
    public void reactionsEmptiesAndOneMoveClearsCountTheMovingBallsClears()
    {
        start();
        Ball ball = normalBalls()[0].GetComponent<Ball>();
        clearCell(3, 3);
        var expected = new List<string>();
        // The coin and empty counters are set by hand instead of playing a move. Each row must add
        // exactly the one listed name, so (3, 3) sends Triple reaction, and Triple empty only
        // comes later at (0, 3).
        foreach ((int coins, int empties, string achieved) in new[] { (3, 0, "One move levelclear"), (2, 0, "Double reaction"),
            (3, 3, "Triple reaction"), (1, 2, "Double empty"), (4, 4, "Quad reaction"), (0, 3, "Triple empty"), (0, 4, "Quad empty") })
        {
            ball.clearedSpecBalls = coins;
            ball.clearedEmptyBalls = empties;
            LevelManager.instance.checkAchievement(ball);
            expected.Add(achieved);
            Assert.Equal(expected, achievements());
        }

        LevelManager.instance.resetAchievements();
        // After the reset, on level 5 four coins do not count as a one-move clear, but five do.
        GM.instance.level = 5;
        ball.clearedSpecBalls = 4;
        LevelManager.instance.checkAchievement(ball);
        Assert.DoesNotContain("One move levelclear", achievements().Skip(expected.Count));
        ball.clearedSpecBalls = 5;
        LevelManager.instance.checkAchievement(ball);
        Assert.Contains("One move levelclear", achievements().Skip(expected.Count));
    }

    [Fact]
    public void squaresOfThreeToSixAreAchievedInTurnOnlyWhenFull()
    {
        start();
        Ball ball = normalBalls()[0].GetComponent<Ball>();
        // These nine cells fill columns 1 to 3 only in rows 5, 6 and 0, which are not adjacent, so
        // they must not count as a square.
        foreach ((int column, int row) in new[] { (1, 5), (1, 6), (2, 5), (2, 6), (3, 5), (3, 6), (3, 0), (4, 0), (2, 0) })
        {
            clearCell(column, row);
        }
        LevelManager.instance.checkAchievement(ball);
        Assert.DoesNotContain("3 by 3 square", achievements());

        start();
        ball = normalBalls()[0].GetComponent<Ball>();
        int cleared = 0;
        foreach (int size in new[] { 3, 4, 5, 6 })
        {
            // The cells of a size by size square from column 1, row 0, minus the smaller square
            // already cleared. For size 4 after 3 that is 16 − 9 = 7 cells; all but the last are
            // cleared first.
            var cells = Enumerable.Range(0, size * size).Select(i => (column: 1 + i / size, row: i % size)).Where(c => c.column - 1 >= cleared || c.row >= cleared).ToList();
            foreach (var cell in cells.Take(cells.Count - 1))
            {
                clearCell(cell.column, cell.row);
            }
            LevelManager.instance.checkAchievement(ball);
            Assert.DoesNotContain(size + " by " + size + " square", achievements());
            clearCell(cells.Last().column, cells.Last().row);
            LevelManager.instance.checkAchievement(ball);
            Assert.Contains(size + " by " + size + " square", achievements());
            cleared = size;
        }
    }

    [Fact]
    public void fromLevelThreeALevelHoldsAsManyCoinsAsItsNumber()
    {
        start();
        // The level number already names the coming level when nextLevel runs, so this builds
        // level 4 with four coins on a full board.
        GM.instance.level = 4;
        GM.instance.nextLevel();
        Engine.Run(5);
        Assert.Equal(4, balls("Special").Length);
        Assert.Equal(49, GameObject.FindGameObjectsWithTag("Ball").Length);
    }

    [Fact]
    public void tutorialBallsTakeTheirDirectionFromTheirNames()
    {
        start(tutorialShown: false);
        var expected = new Dictionary<string, string> { { "Ball_green_initial", "Down" }, { "Ball_blue_initial", "Right" }, { "Ball_blue_Special_right", "Right" },
            { "Ball_green_Special_left", "Left" }, { "Ball_red_up", "Up" }, { "Ball_red_down", "Down" }, { "Ball_red_left", "Left" }, { "Ball_red_right", "Right" } };
        GameObject[] tutorialBalls = Object.FindObjectsOfType<TutorialBall>().Select(b => b.gameObject).ToArray();
        // Nine balls are checked against eight names, so at least two balls share a name and a
        // direction.
        Assert.Equal(9, tutorialBalls.Length);
        Assert.All(tutorialBalls, b => Assert.Equal(expected[b.name], b.GetComponent<TutorialBall>().getBallDirection()));
    }

    [Fact]
    public void theTutorialRestartsWhenItsMovesRunOutButNotWhenTheLastMoveClearsTheLastCoin()
    {
        start(tutorialShown: false);
        // Tapping the five red balls spends every tutorial move without clearing the coin. The
        // out-of-moves text appears, then the tutorial resets to five moves with the blue coin
        // back.
        var reds = new[] { new Vector3(2, 1), new Vector3(-2, 0), new Vector3(2, -1), new Vector3(-2, -2), new Vector3(0, -2) };
        foreach (Vector3 red in reds)
        {
            tap(red, 1.5f);
        }
        Assert.Equal("Out of moves! Let's try again.", text("OutOfLivesText"));
        Engine.Run(3);
        Assert.Equal("Moves: 5", text("FTUE_LivesText"));
        Assert.NotNull(GameObject.Find("Ball_blue_Special_right"));
        Assert.Null(GameObject.Find("OutOfLivesText"));

        // Here the fifth and final move clears the last coin. Lives reach zero, yet the level
        // clears and no restart text appears.
        tap(new Vector3(-2, 1));
        foreach (Vector3 red in reds.Skip(1).Take(3))
        {
            tap(red);
        }
        tap(new Vector3(-1, 2));
        Assert.Equal(0, GM.instance.lives);
        Assert.Equal("LEVEL 0 CLEARED", text("ClearLevelText"));
        Assert.Null(GameObject.Find("OutOfLivesText"));
    }
}
