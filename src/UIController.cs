/*
 * Drives shared HUD elements through a static Instance found in the scene: money text counters, a
 * progress bar with an icon, and a full-screen fade image. Each progress or fade request first
 * stops the coroutine of the same kind it started earlier, so at most one progress animation and
 * one fade run at once. The progress coroutines show the bar, fill it either at once or linearly,
 * then hide it, timed in game time or unscaled real time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

[System.Serializable]
public class StatUpgrade
{
    public StatAbility ability;
    public Bar bar;
}

public class UIController : MonoBehaviour
{
    static UIController instance;
    public static UIController Instance
    {
        get
        {
            if(instance == null)
            {
                // Stays null if no UIController exists in the scene; none is created.
                instance = FindObjectOfType<UIController>();
            }
            return instance;
        }
    }

	public Text[] moneyCounters;
	public StatUpgrade[] statsUpgrades;
	public Image  fadeScreen;
	public Image  damageFader;
	public StatBar	progressBar;
	public Image	progressBarIcon;
	
	public void SetMoney(int money)
	{
		string text = money.ToString();
		for(int i = 0; i < moneyCounters.Length; i++)
		{
			moneyCounters[i].text = text;
		}
	}
	
	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}
	
	Coroutine fadeCoroutine;
	Coroutine progressBarCoroutine;

	public void ShowProgress(Sprite sprite, float targetValue, float duration, bool ignoreTimeScale = false)
	{
		if(progressBarCoroutine != null)
		{
			StopCoroutine(progressBarCoroutine);
		}
		progressBarIcon.sprite = sprite;
		// Only the upper end is clamped, so values below 0 pass through unchanged.
		if(targetValue > 1)
		{
			targetValue = 1;
		}
		progressBarCoroutine = StartCoroutine(ProgressCoroutine(targetValue, duration, ignoreTimeScale));
	}

	public void ResetProgressBar(Sprite sprite, float value)
	{
		if(progressBarCoroutine != null)
		{
			StopCoroutine(progressBarCoroutine);
		}
		progressBarIcon.sprite = sprite;
		// Stops any running animation and sets the fill without showing or hiding the bar.
		progressBar.FillRaw(value);
	}

	public void ShowProgressBar(Sprite sprite, float startValue, float targetValue, float duration, bool ignoreTimeScale = false)
	{
		if(progressBarCoroutine != null)
		{
			StopCoroutine(progressBarCoroutine);
		}
		progressBar.FillRaw(startValue);
		progressBarIcon.sprite = sprite;
		if(targetValue > 1)
		{
			targetValue = 1;
		}
		progressBarCoroutine = StartCoroutine(ProgressBarCoroutine(startValue, targetValue, duration, ignoreTimeScale));
	}

	IEnumerator ProgressCoroutine(float targetValue, float duration, bool ignoreTimeScale)
	{
		float t;
		if(ignoreTimeScale)
		{
			t = Time.realtimeSinceStartup;
		}
		else
		{
			t = Time.time;
		}
		progressBar.gameObject.SetActive(true);
		// The bar jumps straight to the target and stays visible for the whole duration before
		// hiding.
		progressBar.FillAmount = targetValue;
		if(ignoreTimeScale)
		{
			// Polling unscaled time lets this wait finish while Time.timeScale is zero, which
			// WaitForSeconds would not do.
			while(t + duration > Time.realtimeSinceStartup)
			{
				yield return 0;
			}
		}
		else
		{
			yield return new WaitForSeconds(duration);
		}
		progressBar.gameObject.SetActive(false);
	}

	IEnumerator ProgressBarCoroutine(float startValue, float targetValue, float duration, bool ignoreTimeScale)
	{
		float t;
		if(ignoreTimeScale)
		{
			t = Time.realtimeSinceStartup;
		}
		else
		{
			t = Time.time;
		}
		progressBar.gameObject.SetActive(true);
		while(t + duration > (ignoreTimeScale ? Time.realtimeSinceStartup : Time.time))
		{
			float currentTime;
			if(ignoreTimeScale)
			{
				currentTime = Time.realtimeSinceStartup;
			}
			else
			{
				currentTime = Time.time;
			}
			// Gives a linear fill. For example, start 0.2 and target 0.8 at half the duration give
			// 0.2 + 0.6 * 0.5 = 0.5.
			float timeProgress = (currentTime - t) / duration;
			float progress = startValue + (targetValue - startValue) * timeProgress;
			progressBar.FillAmount = progress;
			yield return 0;
		}
		// Keeps the filled bar visible for one extra second before hiding it; with zero duration,
		// only this wait runs.
		while(t + duration + 1 > (ignoreTimeScale ? Time.realtimeSinceStartup : Time.time))
		{
			yield return 0;
		}
		progressBar.gameObject.SetActive(false);
	}

	public void FadeTo(Color color, float duration)
	{
		if(fadeCoroutine != null)
		{
			StopCoroutine(fadeCoroutine);
		}
		fadeCoroutine = StartCoroutine(FadeCoroutine(color, duration));
	}

	IEnumerator FadeCoroutine(Color color, float duration)
	{
		Color originColor = fadeScreen.color;
		// Fades always use unscaled time, so they keep running at a time scale of zero.
		float t = Time.realtimeSinceStartup;
		while(t + duration > Time.realtimeSinceStartup)
		{
			float progress = (Time.realtimeSinceStartup - t) / duration;
			fadeScreen.color = Color.Lerp(originColor, color, progress);
			yield return 0;
		}
		// The loop stops before progress reaches 1, so the exact target color is set here; a zero
		// duration jumps straight to it.
		fadeScreen.color = color;
	}
}
