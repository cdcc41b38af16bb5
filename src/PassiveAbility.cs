/*
 * Calls Act repeatedly while enabled, on a schedule picked by type: every frame, every physics
 * step or every refreshTime seconds; None starts no loop. OnEnable starts the matching coroutine
 * and OnDisable stops it. Before each call a positive delay pauses the loop once and is then used
 * up.
 */
using UnityEngine;
using System.Collections;

public class PassiveAbility : Ability
{
    public enum RefreshType
    {
        Update, FixedUpdate, TimedDelay, None
    }
    public RefreshType type;
    public float refreshTime;
    
    public float delay;
    
    private Coroutine mainCoroutine;

    protected override void OnEnable()
    {
        base.OnEnable();

        switch (type)
        {
            case RefreshType.Update:
                mainCoroutine = StartCoroutine(UpdateCoroutine());
                break;
            case RefreshType.FixedUpdate:
                mainCoroutine = StartCoroutine(FixedUpdateCoroutine());
                break;
            case RefreshType.TimedDelay:
                mainCoroutine = StartCoroutine(TimedCoroutine());
                break;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (mainCoroutine != null)
        {
            StopCoroutine(mainCoroutine);
        }
    }

    #region

    IEnumerator UpdateCoroutine()
    {
        while (enabled)
        {
            // Waits a frame first, so Act never runs in the same frame as OnEnable.
            yield return 0;            

            if (delay != 0)
            {
                yield return Delay();
            }
            // In the per-frame and physics modes refreshTime is overwritten with the step just
            // elapsed, so Act can scale by it.
            refreshTime = Time.deltaTime;
            Act();
            
        }
    }

    IEnumerator FixedUpdateCoroutine()
    {
        while (enabled)
        {
            yield return new WaitForFixedUpdate(); 
            if (delay != 0)
            {
                yield return Delay();
            }
            refreshTime = Time.fixedDeltaTime;
            Act();
            
        }
    }
    IEnumerator TimedCoroutine()
    {
        while (enabled)
        {
            // Only in this mode is refreshTime the interval itself.
            yield return new WaitForSeconds(refreshTime);
            
            if (delay != 0)
            {
                yield return Delay();
            }
            Act();
        }
    }

    IEnumerator Delay()
    {
        if (delay > 0)
        {
            float tempDelay = delay;
            yield return new WaitForSeconds(tempDelay);
            // Subtracts the waited time instead of zeroing, so delay added during the wait
            // remains: delay 3 with 3 more added meanwhile leaves 3.
            delay = delay - tempDelay;
        }
        else if (delay < 0)
        {
            // A negative delay is reset to 0 without waiting.
            delay = 0;
        }
    }

    #endregion
}
