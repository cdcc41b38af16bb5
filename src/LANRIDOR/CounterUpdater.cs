/*
 * Each frame writes scores, crystals or xp into this object's UI Text, reading from the scene's
 * GameManager when one exists and otherwise from the MenuManager.
 */
using UnityEngine.UI;
using UnityEngine;

namespace LANRIDOR
{
	public enum CounterType{
		Scores,
		Crystals,
		Xp
	}
	public class CounterUpdater : MonoBehaviour
	{
		public CounterType counterType;
		private MenuManager mm;
		private GameManager gm;
		private bool isGame = false;
		private Text text;
		void Start ()
		{
			mm = FindObjectOfType<MenuManager> ();
			gm = FindObjectOfType<GameManager> ();
			// The presence of a GameManager is checked only once, at Start, and is not rechecked
			// afterwards.
			if (gm != null) {
				isGame = true;
			}
			text = GetComponent<Text> ();
		}

		void Update ()
		{
			if (counterType == CounterType.Scores) {
				text.text = isGame ? gm.scores.ToString () : mm.scores.ToString ();
			} else if (counterType == CounterType.Crystals) {
				text.text = isGame ? gm.crystals.ToString () : mm.crystals.ToString ();
			} else if (counterType == CounterType.Xp) {
				text.text = isGame ? gm.xp.ToString () : mm.xp.ToString ();
			}
		}
	}
}
