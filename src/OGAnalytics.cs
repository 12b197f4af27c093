/*
 * Wraps Localytics behind IOGAnalytics. TagEvent builds a fresh attribute dictionary: first the
 * basic attributes from OG.analyticsDb and OGCrossSell, then the caller's attributes, which win on
 * equal keys. TagEventOnlyOnce keys an event by its name, or by name and value, and records that
 * key in the stored list. It saves the datastore before tagging, so a key already in the list is
 * never sent again.
 */
using System;
using System.Collections.Generic;
using LocalyticsUnity;

/// <summary>
/// Analytics over Localytics. Events carry the basic attributes (the player and last game from
/// AnalyticsDb, and the cross-sell counters) unless told otherwise; once-only events are
/// remembered in AnalyticsDb so they are tagged once ever.
/// </summary>
public class OGAnalytics : Singleton<OGAnalytics>, IOGAnalytics
{
    public void EnableLogging(bool enableLogging = true)
    {
        Localytics.LoggingEnabled = enableLogging;
    }

    public void InitLocalytics(string localyticsIOSAppKey)
    {
        Localytics.Integrate(localyticsIOSAppKey);
    }

    public void SetCustomDimension(int dimension, string value)
    {
        Localytics.SetCustomDimension(dimension, value);
    }

    public void StartSession()
    {
        Localytics.OpenSession();
    }

    public void TagEvent(string eventName, Dictionary<string, string> customAttributes = null, bool includeBasicAttributes = true)
    {
        // A new dictionary each call, so the caller's customAttributes is never modified.
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        if (includeBasicAttributes)
        {
            AddBasicAttributes(attributes);
        }
        if (customAttributes != null)
        {
            foreach (var pair in customAttributes)
            {
                // Caller keys overwrite basic attributes with the same name.
                attributes[pair.Key] = pair.Value;
            }
        }
        Localytics.TagEvent(eventName, attributes);
    }

    public void TagEventOnlyOnce(string eventName, string eventUniqueValue = null, Dictionary<string, string> extraAttributes = null, bool includeBasicAttributes = true)
    {
        // For example, name "level" with value "3" gives the key "level:3", so the same event with
        // another value is tagged separately.
        string key = eventUniqueValue == null ? eventName : eventName + ":" + eventUniqueValue;
        if (OG.analyticsDb.taggedOnceEvents.Contains(key))
        {
            return;
        }
        OG.analyticsDb.taggedOnceEvents.Add(key);
        // The key is saved to disk right after it is added, before the event is tagged.
        Singleton<OGDatastore>.Instance.SaveAllModelsToDisk(true);

        // The extra attributes are copied, so adding "value" does not touch the caller's
        // dictionary; a caller's own "value" entry is overwritten when a unique value is given.
        Dictionary<string, string> attributes = extraAttributes == null ? new Dictionary<string, string>() : new Dictionary<string, string>(extraAttributes);
        if (eventUniqueValue != null)
        {
            attributes["value"] = eventUniqueValue;
        }
        TagEvent(eventName, attributes, includeBasicAttributes);
    }

    public void TagScreen(string screenName)
    {
        Localytics.TagScreen(screenName);
    }

    private void AddBasicAttributes(Dictionary<string, string> attributes)
    {
        AnalyticsDb.PlayerAttributes player = OG.analyticsDb.playerAttributes;
        AnalyticsDb.GameAttributes game = OG.analyticsDb.gameAttributes;
        attributes["retries"] = Convert.ToString(player.retries);
        attributes["coins used"] = Convert.ToString(player.coinsUsed);
        attributes["coins earned"] = Convert.ToString(player.coinsEarned);
        // Reported rounded down to tens by integer division, so a highscore of 137 is sent as 130.
        attributes["highscore"] = Convert.ToString(player.highscoreIntervaled);
        attributes["last score"] = Convert.ToString(game.lastScore);
        attributes["last is new highscore"] = Convert.ToString(game.lastIsNewHighscore);
        attributes["last coins earned"] = Convert.ToString(game.lastCoinEarned);
        attributes["last character used"] = Convert.ToString(game.lastCharacterUsed);
        // Cross-sell attributes come last among the basic ones and replace any basic attribute of
        // the same name.
        foreach (var pair in Singleton<OGCrossSell>.Instance.GetAnalyticsAttributes())
        {
            attributes[pair.Key] = pair.Value;
        }
    }
}
