using UnityEngine;
using System;

/// <summary>
/// Lazily created singleton that prefixes every screen and event category with the application name
/// before handing it to the GoogleAnalyticsV4 component on the "Main" object.
/// </summary>
public class Analytics
{
    private readonly GoogleAnalyticsV4 googleAnalytics;
    string ApplicationName = "Deiland";

    protected static Analytics instance = null;
    private Analytics()
    {
        // Requires a scene object named "Main" carrying GoogleAnalyticsV4; without it GetComponent
        // fails and the first GetInstance call throws.
        googleAnalytics = GameObject.Find("Main").GetComponent<GoogleAnalyticsV4>();
        // The session starts as soon as the singleton is built, so the first GetInstance call also
        // opens the analytics session.
        Begin();
    }

    public static Analytics GetInstance()
    {
        if(instance == null)
        {
            // Not thread-safe; only valid when called from Unity's main thread.
            instance = new Analytics();
        }
        return instance;
    }

    public void Begin()
    {
        googleAnalytics.StartSession();
    }
    public void Stop()
    {
        googleAnalytics.StopSession();
    }
    /// <summary>
    /// Track a App screen
    /// </summary>
    /// <param name="screen">
    /// Game screen to track.<see cref="System.String"/>
    /// </param>
    public void SendScreen(string screen)
    {
        // A screen "Shop" is logged as "Deiland: Shop".
        googleAnalytics.LogScreen(ApplicationName + ": " + screen);
    }

    /// <summary>
    /// Track event
    /// </summary>
    /// <param name="category">
    /// Event category.<see cref="System.String"/>
    /// </param>
    /// <param name="action">
    /// Event action.<see cref="System.String"/>
    /// </param>
    /// <param name="label">
    /// Event Label.<see cref="System.String"/>
    /// </param>
    /// <param name="value">
    /// Event value.<see cref="System.Int32"/>
    /// </param>
    public void SendEvent(string category, string action, string label, int value)
    {
        // Only the category gets the prefix; action and label are sent unchanged.
        category = ApplicationName + ": " + category;
        googleAnalytics.LogEvent(new EventHitBuilder()
          .SetEventCategory(category)
          .SetEventAction(action)
          .SetEventLabel(label)
          .SetEventValue(value));
    }
    /// <summary>
    /// Track event
    /// </summary>
    /// <param name="category">
    /// Event category.<see cref="System.String"/>
    /// </param>
    /// <param name="action">
    /// Event action.<see cref="System.String"/>
    /// </param>
    /// <param name="value">
    /// Event value.<see cref="System.Int32"/>
    /// </param>
    public void SendEvent(string category, string action, int value)
    {
        category = ApplicationName + ": " + category;
        googleAnalytics.LogEvent(new EventHitBuilder()
          .SetEventCategory(category)
          .SetEventAction(action)
          .SetEventValue(value));
    }
    /// <summary>
    /// Track event
    /// </summary>
    /// <param name="category">
    /// Event category.<see cref="System.String"/>
    /// </param>
    /// <param name="action">
    /// Event action.<see cref="System.String"/>
    /// </param>
    /// <param name="label">
    /// Event Label.<see cref="System.String"/>
    /// </param>
    public void SendEvent(string category, string action, string label)
    {
        category = ApplicationName + ": " + category;
        googleAnalytics.LogEvent(new EventHitBuilder()
          .SetEventCategory(category)
          .SetEventAction(action)
          .SetEventLabel(label));
    }
    /// <summary>
    /// Track event
    /// </summary>
    /// <param name="category">
    /// Event category.<see cref="System.String"/>
    /// </param>
    /// <param name="action">
    /// Event action.<see cref="System.String"/>
    /// </param>
    public void SendEvent(string category, string action)
    {
        category = ApplicationName + ": " + category;
        googleAnalytics.LogEvent(new EventHitBuilder()
          .SetEventCategory(category)
          .SetEventAction(action));
    }
}
