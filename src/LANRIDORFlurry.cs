using System.Collections.Generic;
using UnityEngine;
using Analytics;

/// <summary>
/// Hands game events to Flurry analytics. Found in the scene, or created on first use.
/// </summary>
public class LANRIDORFlurry : MonoBehaviour
{
    private static LANRIDORFlurry instance;

    public static LANRIDORFlurry Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<LANRIDORFlurry>();

                if (instance == null)
                {
                    instance = new GameObject("LANRIDORFlurry", typeof(LANRIDORFlurry)).GetComponent<LANRIDORFlurry>();
                }
            }

            return instance;
        }
    }

    public void pSetEventStr(string eventName)
    {
        Flurry.LogEvent(eventName);
    }

    /// <summary>
    /// The value goes with the event as a parameter named after the event.
    /// </summary>
    public void pSetEventKeyVal(string eventName, string value)
    {
        Flurry.LogEvent(eventName, new Dictionary<string, string> { { eventName, value } });
    }
}
