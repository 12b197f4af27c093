using System.Collections.Generic;

public interface IOGAnalytics {

    void EnableLogging(bool enableLogging = true);

    /// <summary>
    /// Initialize the localytic service with the app key from your Localytics website dashboard
    /// 
    /// This method is required.. without this, you will see no events
    /// </summary>
    /// <param name="localyticsIOSAppKey">Localytics I OS App key (required)</param>
    void InitLocalytics(string localyticsIOSAppKey);

    /// <summary>
    /// Sets your own custom dimensions for segmentation e.g. section
    /// </summary>
    /// <param name="dimension">Dimension.</param>
    /// <param name="value">Value.</param>
    void SetCustomDimension(int dimension, string value);

    /// <summary>
    /// Starts a Analytics Session. Required as the 1st call to tell Localytics that start counting for session events
    /// </summary>
    void StartSession();

    /// <summary>
    /// Tag an event (aka flurry logEvent)
    /// </summary>
    /// <param name="eventName">Event name.</param>
    /// <param name="customAttributes">Custom attributes.</param>
    void TagEvent(string eventName, Dictionary<string, string> customAttributes = null, bool includeBasicAttributes = true);

    /// <summary>
    /// Tags the event only once. e.g. Customer could start many Missions, but this is they count ones... max 20 
    /// </summary>
    /// <param name="eventName">Event Unique</param>
    /// <param name="eventUniqueValue">Event unique value.</param>
    void TagEventOnlyOnce(string eventName, string eventUniqueValue = null, Dictionary<string, string> extraAttributes = null, bool includeBasicAttributes = true);

    /// <summary>
    /// Tags the screen according to previously arranged planned screens
    /// </summary>
    /// <param name="screenName">Screen name.</param>
    void TagScreen(string screenName);
}
