/*
 * Coroutine helpers that call an action after a delay, after real time passes, or at frame end.
 * Each must be run with StartCoroutine.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Adman
{
	public class Timer
	{
		public static IEnumerator Start(float duration, Action callback)
		{
			return Start(duration, false, callback);
		}

		/// <summary>
		/// With repeat set to true the loop never ends, so the callback fires every duration until
		/// the coroutine is stopped. WaitForSeconds follows scaled game time.
		/// </summary>
		public static IEnumerator Start(float duration, bool repeat, Action callback)
		{
			do
			{
				yield return new WaitForSeconds(duration);

				if (callback != null)
				{
					callback();
				}

			} while (repeat);
		}

		/// <summary>
		/// Polls realtimeSinceStartup each frame, so the wait is not affected by Time.timeScale.
		/// </summary>
		public static IEnumerator StartRealtime(float time, Action callback)
		{
			float start = Time.realtimeSinceStartup;
			while (Time.realtimeSinceStartup < start + time)
			{
				yield return null;
			}

			if (callback != null)
			{
				callback();
			}
		}

		public static IEnumerator NextFrame(Action callback)
		{
			yield return new WaitForEndOfFrame();

			if (callback != null)
			{
				callback();
			}
		}
	}
}
