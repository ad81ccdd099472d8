// Stand-in for the Facebook SDK (Facebook.Unity): each app event is printed and kept in Events;
// nothing is sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
    public static class FB
    {
        public static readonly List<string> Events = new List<string>();

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            string text = $"{logEvent} {valueToSum} " + string.Join(", ", (parameters ?? new Dictionary<string, object>()).Select(p => p.Key + "=" + p.Value));
            Events.Add(text);
            Console.WriteLine("facebook: " + text);
        }
    }
}
