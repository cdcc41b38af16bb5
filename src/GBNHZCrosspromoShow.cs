/*
 * Waits loadTimer seconds of unscaled time, so a zero timeScale doesn't stall it, then shows the
 * crosspromo interstitial, fetches another, and destroys its GameObject.
 */
using UnityEngine;
using Heyzap;

public class GBNHZCrosspromoShow : MonoBehaviour
{
    public float loadTimer = 1f;

    void Start()
    {
    
    }
    
    void Update()
    {
        loadTimer -= Time.unscaledDeltaTime;

        if( loadTimer < 0f )
        {
            HZInterstitialAd.ShowWithOptions( new HZShowOptions { Tag = "crosspromo" } );
            HZInterstitialAd.Fetch( "crosspromo" );

            Destroy( gameObject );
        }
    }
}
