// Stand-in for the Google Analytics plug-in (GoogleAnalyticsV3): each event is printed and kept in
// Events; nothing is sent.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public readonly List<string> Events = new List<string>();

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Record($"event {eventCategory}/{eventAction}/{eventLabel} {value}");
    }

    public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
    {
        Record($"timing {timingCategory}/{timingName}/{timingLabel} {timingInterval}");
    }

    void Record(string text)
    {
        Events.Add(text);
        Console.WriteLine("analytics: " + text);
    }
}
