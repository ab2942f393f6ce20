// Stand-in for the Flurry analytics plugin: events are written to the log instead of being sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Analytics
{
    public class Flurry
    {
        private static readonly Flurry instance = new Flurry();

        public static Flurry Instance { get { return instance; } }

        public void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            string values = parameters == null ? "" : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
            Debug.Log("Flurry event: " + eventName + " {" + values + "}");
        }
    }
}
