using System;
using System.Collections.Generic;
using Heyzap;

/// <summary>
/// Starts the Heyzap SDK once and tells each listener whether ads loaded. A listener added after
/// the load is told at once; a removed listener is not called.
/// </summary>
public static class GBNHZinit
{
    /// <summary>
    /// The app's Heyzap publisher id.
    /// </summary>
    public static string publisherId = string.Empty;

    private static readonly List<Action<bool>> listeners = new List<Action<bool>>();
    private static bool started;
    private static bool? loaded;

    public static void AddOnLoadListener(Action<bool> listener)
    {
        listeners.Add(listener);

        if (loaded.HasValue)
        {
            listener(loaded.Value);
        }
        else if (!started)
        {
            started = true;
            HZInterstitialAd.SetDisplayListener(OnAdState);
            HeyzapAds.Start(publisherId, HeyzapAds.FLAG_NO_OPTIONS);
            HZInterstitialAd.Fetch();
        }
    }

    public static void RemoveOnLoadListener(Action<bool> listener)
    {
        listeners.Remove(listener);
    }

    /// <summary>
    /// Only the first fetch result counts as the load.
    /// </summary>
    private static void OnAdState(string state, string tag)
    {
        if (loaded.HasValue || (state != "available" && state != "fetch_failed"))
        {
            return;
        }

        loaded = state == "available";

        foreach (Action<bool> listener in listeners.ToArray())
        {
            listener(loaded.Value);
        }
    }
}
