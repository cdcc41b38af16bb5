// Stand-ins for the SDKs the game's scripts name, written for this project: the Heyzap ad
// service and Flurry analytics print what they are asked (nothing is shown or sent), the A*
// Pathfinding types only exist, and CrossPlatformInput reads the engine stand-in's input axes.
using System.Collections.Generic;
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;

        public static void Start(string publisherId, int options)
        {
            Debug.Log("[Heyzap stand-in] start");
        }
    }

    public class HZShowOptions
    {
        public string Tag { get; set; }

        public HZShowOptions()
        {
            Tag = "default";
        }
    }

    public static class HZInterstitialAd
    {
        // state is "available" when an ad for the tag was fetched, "show" when one is shown.
        public delegate void AdDisplayListener(string state, string tag);

        static AdDisplayListener listener;

        public static void SetDisplayListener(AdDisplayListener displayListener)
        {
            listener = displayListener;
        }

        public static void Fetch()
        {
            Fetch("default");
        }

        public static void Fetch(string tag)
        {
            Debug.Log("[Heyzap stand-in] fetch interstitial " + tag);
            if (listener != null)
            {
                listener("available", tag);
            }
        }

        public static void ShowWithOptions(HZShowOptions options)
        {
            Debug.Log("[Heyzap stand-in] show interstitial " + options.Tag);
            if (listener != null)
            {
                listener("show", options.Tag);
            }
        }
    }
}

namespace Analytics
{
    public static class Flurry
    {
        public static void LogEvent(string eventName)
        {
            Debug.Log("[Flurry stand-in] event " + eventName);
        }

        public static void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            List<string> pairs = new List<string>();
            foreach (KeyValuePair<string, string> pair in parameters)
            {
                pairs.Add(pair.Key + "=" + pair.Value);
            }
            Debug.Log("[Flurry stand-in] event " + eventName + " {" + string.Join(", ", pairs) + "}");
        }
    }
}

namespace Pathfinding
{
    public class Path
    {
    }

    public class GraphNode
    {
    }

    public class NavGraph
    {
    }

    public class AstarPath
    {
    }

    public class Progress
    {
    }
}

namespace Pathfinding.Serialization.JsonFx
{
    public class JsonFxPlaceholder
    {
    }
}

namespace Pathfinding.Util
{
    public class UtilPlaceholder
    {
    }
}

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        public static float GetAxis(string name)
        {
            return Input.GetAxis(name);
        }
    }
}
