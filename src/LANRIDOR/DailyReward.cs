/*
 * At Start, copies the sprite of dayImages[currentDay] into todayImage, after GetCurrentDay has
 * set currentDay to zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LANRIDOR
{
	public class DailyReward : MonoBehaviour
	{
		public Image[] dayImages;
		public Image todayImage;
		public int currentDay;

		void GetCurrentDay ()
		{
			currentDay = 0;
		}

		void Start ()
		{
			GetCurrentDay ();
			todayImage.sprite = dayImages [currentDay].sprite;
		}
	}
}
