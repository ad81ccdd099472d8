using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the program does, on a reset engine with a fresh save folder and a seeded
/// layout, and plays it through taps and presses.
/// </summary>
public abstract class Play
{
    protected static string folder;

    protected static void start(bool tutorialShown = true, int seed = 1, bool freshFolder = true)
    {
        Engine.Reset();
        GM.tutorial = false;
        Facebook.Unity.FB.Events.Clear();
        if (freshFolder)
        {
            folder = Directory.CreateTempSubdirectory().FullName;
        }
        Application.persistentDataPath = folder;
        if (tutorialShown && freshFolder)
        {
            FileHandler.prepare();
            FileHandler.settings.tutorialShown = true;
            FileHandler.writeSettings();
        }
        UnityEngine.Random.InitState(seed);
        Scene.load();
        Engine.Run(3);
    }

    protected static void tap(Vector3 world, float seconds = 5)
    {
        Engine.Tap(Camera.main.WorldToScreenPoint(world));
        Engine.Run(seconds);
    }

    protected static void tap(GameObject ball, float seconds = 5)
    {
        tap(ball.transform.position, seconds);
    }

    protected static void press(string name)
    {
        GameObject.Find(name).GetComponent<Button>().onClick.Invoke();
        Engine.Run(5);
    }

    protected static string text(string name)
    {
        GameObject found = GameObject.Find(name);
        return found == null ? null : found.GetComponent<Text>() != null ? found.GetComponent<Text>().text : found.GetComponent<TMP_Text>().text;
    }

    protected static GameObject[] balls(string kind)
    {
        return GameObject.FindGameObjectsWithTag("Ball").Where(b => b.name.Contains(kind)).ToArray();
    }

    protected static GameObject[] normalBalls()
    {
        return GameObject.FindGameObjectsWithTag("Ball").Where(b => !b.name.Contains("Empty") && !b.name.Contains("Special")).ToArray();
    }

    /// <summary>
    /// The balls that a move from start clears, in order: the nearest ball ahead each time, whose
    /// direction it takes unless it is empty.
    /// </summary>
    protected static List<GameObject> chain(GameObject start)
    {
        var board = GameObject.FindGameObjectsWithTag("Ball").Where(b => b != start).ToList();
        var cleared = new List<GameObject>();
        Vector2 at = start.transform.position;
        string direction = start.GetComponent<Ball>().getBallDirection();
        while (true)
        {
            var step = direction == "Up" ? new Vector2(0, 1) : direction == "Down" ? new Vector2(0, -1) : direction == "Left" ? new Vector2(-1, 0) : new Vector2(1, 0);
            GameObject next = board.Select(b => (ball: b, offset: (Vector2)b.transform.position - at))
                .Where(b => Vector2.Dot(b.offset, step) > .1f && Math.Abs(b.offset.x * step.y - b.offset.y * step.x) < .1f)
                .OrderBy(b => b.offset.magnitude).Select(b => b.ball).FirstOrDefault();
            if (next == null)
            {
                return cleared;
            }
            board.Remove(next);
            cleared.Add(next);
            at = next.transform.position;
            if (!next.name.Contains("Empty"))
            {
                direction = next.GetComponent<Ball>().getBallDirection();
            }
        }
    }

    /// <summary>The first normal ball whose move clears what wanted asks for.</summary>
    protected static GameObject mover(Func<List<GameObject>, bool> wanted)
    {
        GameObject found = normalBalls().FirstOrDefault(b => wanted(chain(b)));
        Assert.NotNull(found);
        return found;
    }

    protected static bool isCoin(GameObject ball)
    {
        return ball.name == "Ball_Special";
    }

    /// <summary>
    /// Clears the level as its last move would: the other coins go as earlier moves would have
    /// cleared them, then a short move clears the last one.
    /// </summary>
    protected static void clearLevel()
    {
        GameObject last = mover(c => c.Count < 10 && c.Count(isCoin) == 1);
        GameObject coin = chain(last).First(isCoin);
        foreach (GameObject other in balls("Special").Where(b => b != coin))
        {
            LevelManager.instance.destroyBall(other);
        }
        Engine.Step();
        tap(last);
    }

    /// <summary>Clears the board ball on a grid cell, as a move does, for the achievement checks.</summary>
    protected static void clearCell(int column, int row)
    {
        Vector3 cell = LevelManager.instance.gridPositions[column * 7 + row];
        LevelManager.instance.destroyBall(GameObject.FindGameObjectsWithTag("Ball").First(b => b.transform.position == cell && b));
    }

    protected static List<string> achievements()
    {
        const string prefix = "event Progression/Achievement/";
        return GM.instance.googleAnalytics.Events.Where(e => e.StartsWith(prefix)).Select(e => e.Substring(prefix.Length, e.LastIndexOf(' ') - prefix.Length)).ToList();
    }

    /// <summary>Steps frames until done, for at most ten seconds.</summary>
    protected static void stepUntil(Func<bool> done)
    {
        for (int frame = 0; frame < 500 && !done(); frame++)
        {
            Engine.Step();
        }
        Assert.True(done());
    }

    protected static string[] heard(Action action)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString().Split('\n').Where(line => line.StartsWith("sound: ")).ToArray();
    }
}
