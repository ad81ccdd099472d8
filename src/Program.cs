/*
 * Plays the game headless from the console. Main loads the scene and then reads one command per
 * line until input ends or a line is "quit". play accepts tap, wait and press; each accepted
 * command advances the engine, while a rejected one prints the usage line. printScreen reports the
 * counters, the balls row by row, the non-empty texts and every button and toggle.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The console start: builds the scene, runs 3 s of frames, then plays the commands read from
/// standard input and prints the screen after each.
/// </summary>
public static class Program
{
    const string usage = "usage: tap X Y (a world point) | press NAME | wait SECONDS | quit";

    public static void Main()
    {
        Scene.load();
        Engine.Run(3);
        printScreen();
        string line;
        // The line is trimmed before the comparison, so " quit " also stops; a null read means
        // standard input has ended.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (play(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
            {
                printScreen();
            }
            else
            {
                Console.WriteLine(usage);
            }
        }
    }

    static bool play(string[] words)
    {
        float x, y, seconds;
        // A tap needs exactly three words. Its coordinates are world units and are converted to a
        // screen point, which GM.Update turns back into world space for its raycast.
        if (words.Length == 3 && words[0] == "tap" && number(words[1], out x) && number(words[2], out y))
        {
            Engine.Tap(Camera.main.WorldToScreenPoint(new Vector3(x, y, 0)));
            // Each tap and each press is followed by 5 s of frames.
            Engine.Run(5);
            return true;
        }
        // Negative waits are rejected and print the usage line.
        if (words.Length == 2 && words[0] == "wait" && number(words[1], out seconds) && seconds >= 0)
        {
            Engine.Run(seconds);
            return true;
        }
        // GameObject.Find matches an active object by its exact name. A Button is clicked through
        // onClick, which runs its sound and action; a Toggle is flipped. Anything else is
        // rejected.
        GameObject target = words.Length == 2 && words[0] == "press" ? GameObject.Find(words[1]) : null;
        if (target != null && target.GetComponent<Button>() != null)
        {
            target.GetComponent<Button>().onClick.Invoke();
        }
        else if (target != null && target.GetComponent<Toggle>() != null)
        {
            target.GetComponent<Toggle>().isOn = !target.GetComponent<Toggle>().isOn;
        }
        else
        {
            return false;
        }
        Engine.Run(5);
        return true;
    }

    static bool number(string word, out float value)
    {
        // The invariant culture makes "1.5" parse the same in every locale.
        return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    static void printScreen()
    {
        Console.WriteLine($"--- moves {GM.instance.lives}, score {GM.instance.score}, level {GM.instance.level}");
        // Rounding y to two decimals groups the balls of one row together; rows print from the top
        // down and balls from left to right.
        var rows = GameObject.FindGameObjectsWithTag("Ball").GroupBy(b => Math.Round(b.transform.position.y, 2)).OrderByDescending(row => row.Key);
        foreach (var row in rows)
        {
            // Special balls also show their current sprite name. Child 0 is the shadow, so an
            // active child 1 is the glow that only tutorial initial balls have.
            Console.WriteLine($"y {row.Key:0.00}: " + string.Join("  ", row.OrderBy(b => b.transform.position.x).Select(b =>
                b.name + (b.name == "Ball_Special" ? $"({b.GetComponent<SpriteRenderer>().sprite.name})" : "")
                + (b.transform.childCount > 1 && b.transform.GetChild(1).gameObject.activeSelf ? " (glowing)" : "") + $" {b.transform.position.x:0.00}")));
        }
        // Collects both UI Text and TextMeshPro texts, skips empty ones and flattens line breaks.
        var texts = UnityEngine.Object.FindObjectsOfType<Text>().Select(t => (t.name, t.text))
            .Concat(UnityEngine.Object.FindObjectsOfType<TMP_Text>().Select(t => (t.name, t.text)));
        foreach (var text in texts.Where(t => !string.IsNullOrEmpty(t.text)))
        {
            Console.WriteLine($"{text.name}: {text.text.Replace("\n", " ")}");
        }
        var controls = UnityEngine.Object.FindObjectsOfType<Button>().Select(b => b.name)
            .Concat(UnityEngine.Object.FindObjectsOfType<Toggle>().Select(t => t.name + (t.isOn ? " (on)" : " (off)")));
        Console.WriteLine("buttons and toggles: " + string.Join(", ", controls));
    }
}
