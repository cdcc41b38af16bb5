/*
 * Drives one level-select button: LoadLevel saves levelNumber under the levelCurrent PlayerPrefs
 * key and loads the Game scene, and SetStars shows the button as locked or opened with up to three
 * stars. The flag arrays are read at levelNumber - 1, so level numbering starts at 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LANRIDOR
{
	public class LevelButton : MonoBehaviour
	{
		public int levelNumber;
		public Text textLevelNumber;

		public Sprite spriteButtonOpened;
		public Sprite spriteButtonLocked;

		public Image locker;
		public GameObject needInfo;
		public GameObject buyLevel;

		public GameObject starsBack;
		public GameObject[] starsOpened;
		public GameObject[] starsLocked;


		public bool[] needInfoFlags;
		public bool[] buyLevelFlags;

		public void LoadLevel ()
		{
			Time.timeScale = 1f; //иногда Time.scale может выключаться
			PlayerPrefs.SetInt ("levelCurrent", levelNumber);
			Debug.Log ("<color=yellow><b><i>Уровень " + levelNumber.ToString () + " загружен</i></b></color>");
			Application.LoadLevel ("Game");
		}

		public void SetStars (int n)
		{
			// A value of -1 means locked: the stars and the number are hidden, the button is
			// disabled, and each overlay is shown only when its flag is set.
			if (n == -1) {
				starsBack.SetActive (false);
				needInfo.SetActive (false);
				buyLevel.SetActive (false);

				if (needInfoFlags [(levelNumber - 1)] == true) {
					needInfo.SetActive (true);
				}
				if (buyLevelFlags [(levelNumber - 1)] == true) {
					buyLevel.SetActive (true);
				}
				GetComponent<Image> ().sprite = spriteButtonLocked;
				for (int i = 0; i < 3; i++) {
					starsOpened [i].SetActive (false);
					starsLocked [i].SetActive (false);
				}
				GetComponent<Button> ().enabled = false;
				textLevelNumber.text = string.Empty;
			} else {
				locker.GetComponent<Image> ().enabled = false;
				needInfo.SetActive (false);
				buyLevel.SetActive (false);
				GetComponent<Image> ().sprite = spriteButtonOpened;
				// For n = 2 this hides locked stars 0 and 1, shows opened stars 0 and 1, and hides
				// opened star 2; n must be 0 to 3.
				for (int i = 0; i <= n - 1; i++) {
					starsLocked [i].SetActive (false);
				}
				for (int i = 0; i < n; i++) {
					starsOpened [i].SetActive (true);
				}
				for (int i = n; i < 3; i++) {
					starsOpened [i].SetActive (false);
				}
				textLevelNumber.text = levelNumber.ToString ();
			}

		}
	}
}
