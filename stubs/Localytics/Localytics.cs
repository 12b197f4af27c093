/*
 * Stand-in for the Localytics analytics SDK: integrate with an app key, open a session, tag
 * events with attributes and screens, set custom dimensions. Nothing is uploaded: each call is
 * written to the log.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LocalyticsUnity
{
    public static class Localytics
    {
        public static bool LoggingEnabled { get; set; }

        static void Log(string call) { Debug.Log("[Localytics] " + call); }

        public static void Integrate(string appKey) { Log("Integrate " + appKey); }

        public static void OpenSession() { Log("OpenSession"); }

        public static void TagEvent(string eventName, IDictionary<string, string> attributes)
        {
            string list = attributes == null ? "" : string.Join(", ", attributes.Select(a => a.Key + "=" + a.Value));
            Log("TagEvent " + eventName + " {" + list + "}");
        }

        public static void TagScreen(string screenName) { Log("TagScreen " + screenName); }

        public static void SetCustomDimension(int dimension, string value) { Log("SetCustomDimension " + dimension + " " + value); }
    }
}
