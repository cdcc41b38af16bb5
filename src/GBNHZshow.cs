using UnityEngine;
using Heyzap;

/// <summary>
/// Shows the interstitial ad placed under a tag and fetches the next one, as GBNHZCrosspromoShow
/// does for the crosspromo. Found in the scene, or created on first use.
/// </summary>
public class GBNHZshow : MonoBehaviour
{
    private static GBNHZshow instance;

    public static GBNHZshow Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<GBNHZshow>();

                if (instance == null)
                {
                    instance = new GameObject("GBNHZshow", typeof(GBNHZshow)).GetComponent<GBNHZshow>();
                }
            }

            return instance;
        }
    }

    public void Show(string tag)
    {
        HZInterstitialAd.ShowWithOptions(new HZShowOptions { Tag = tag });
        HZInterstitialAd.Fetch(tag);
    }
}
