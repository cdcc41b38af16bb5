/*
 * Drives the main menu. In Awake, PlayerPrefsLoad fills in missing save keys, unlocks the level
 * after each starred one, clones a template into one LevelButton per level and lays out the level
 * grid by level count. The level and mode buttons write "levelCurrent" or "MissionsMode" to
 * PlayerPrefs before loading a scene. The main panel stays hidden behind a loading panel until
 * GBNHZinit calls AdsLoaded. Sound toggling and control type selection save their choices in
 * PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace LANRIDOR
{
    public class MenuManager : MonoBehaviour
    {
        /// <summary>
        /// Written to "levelMax" on every PlayerPrefsLoad, so this inspector value replaces any
        /// stored one. GameManager.ButtonNextLevel caps progress against it.
        /// </summary>
        [Header("Game Parameters")]
        public int LevelMax = 6;
        public int paidVersionStartMoney = 10000; // количество денег при старте в платной версии
        public int scores;
        public int crystals;
        public int xp;

        [Header("GUI")]
        public GameObject popupMainMenu;
        public GameObject popupLevels;
        public GameObject popupOptions;

        public GameObject textLoading;
        public GameObject textLoadingLevel;

        public GameObject loadingPanel;
        public GameObject mainPanel;

        public Text textScores;
        public Text textCrystals;

        public GridLayoutGroup panelLevel;
        public SwipePanelLevel panelLevelSwipe;

        public Image[] controlTypeImage;

        [Header("Button Audio On/Off")]
        public Image imageSoundButton;
        public Sprite soundEnabled;
        public Sprite soundDisabled;
        public Slider soundSlider;
        public float soundValue;

        [Header("Buttons Select Level")]
        public GameObject panelLevels;
        public GameObject levelButton;
        public LevelButton[] levelButtons;

        [Header("Main")]
        public Camera cameraMain;
        public AudioListener cameraAudioListener;
        public AudioSource soundEffects;
        public AudioSource music;
        public bool soundOn;
        public int controlType;
        float ftimer;

        [Header("IAP")]
        public GameObject iapMessage;
        public GameObject iapMessageGold;

        public void OpenGameURL(string sURL)
        {
            Application.OpenURL(sURL);
        }

        public void btnQuit()
		{
			Application.Quit ();
		}

		public void btnStart()
		{
			Time.timeScale = 1f;

			// With only one level the selection popup is skipped and level 1 loads at once.
			if (PlayerPrefs.GetInt ("levelMax") == 1) 
			{
				PlayerPrefs.SetInt ("levelCurrent", 1);
				textLoading.SetActive (true);

                Application.LoadLevel ("Game");
			}
			else 
			{
				popupMainMenu.SetActive(false);
				popupLevels.SetActive(true);
			}
		}

		public void btnLevel(int n)
		{
			Debug.Log("<color=yellow><b>Уровень " + n.ToString() + " загружен</b></color>");

			Time.timeScale = 1f;

			PlayerPrefs.SetInt ("levelCurrent", n);
			textLoadingLevel.SetActive (true);

            Application.LoadLevel ("Game");
		}

		public void PlayerPrefsLoad()
		{
            // Keys are only created when missing, so existing progress and settings survive each
            // menu load.
            PlayerPrefs.SetInt("levelMax", LevelMax);

            if (!PlayerPrefs.HasKey("sound"))
            {
                PlayerPrefs.SetFloat("sound", 1f);
            }

            if (!PlayerPrefs.HasKey("scores"))
            {
                PlayerPrefs.SetInt("scores", 0);
            }
            scores = PlayerPrefs.GetInt("scores");

            if (!PlayerPrefs.HasKey("levelCurrent"))
            {
                PlayerPrefs.SetInt("levelCurrent", 0);
            }

            // Level 1 starts at 0 rather than -1, so it is always unlocked.
            if (!PlayerPrefs.HasKey("levelStars1"))
            {
                PlayerPrefs.SetInt("levelStars1", 0);
            }

            // Star values mean -1 for a level not yet reached, 0 for reached but not won, and 1 to
            // 3 for the best grade. For example, levelStars1 = 2 and levelStars2 = -1 sets
            // levelStars2 to 0. A level at 0 unlocks nothing further. The i != levelMax test stops
            // writing a key past the last level.
            for (int i = 1; i <= LevelMax; i++)
            {
                if (!PlayerPrefs.HasKey("levelStars" + i.ToString()))
                {
                    PlayerPrefs.SetInt("levelStars" + i.ToString(), -1);
                }
                else
                {
                    if (PlayerPrefs.GetInt("levelStars" + i.ToString()) > 0 && 
                       i != PlayerPrefs.GetInt("levelMax")) 
                    {
                        if (PlayerPrefs.GetInt("levelStars" + (i+1).ToString()) == -1)
                        {
                            PlayerPrefs.SetInt("levelStars" + (i+1).ToString(), 0);
                        }
                    }
                }
            }

            if (LevelMax != 1)
            {
                // Slot 0 is the template button itself, and clones for levels 2 to LevelMax fill
                // slots i - 1. When LevelMax is 1, levelButtons keeps its inspector contents.
                levelButtons = new LevelButton[LevelMax];

                levelButtons[0] = levelButton.GetComponent<LevelButton>();

                for (int i = 2; i <= LevelMax; i++)
                {
                    GameObject item = Instantiate(levelButton);
                    item.transform.parent = panelLevels.transform;
                    item.name = "btnLevel" + i.ToString();
                    item.GetComponent<LevelButton>().levelNumber = i;
                    item.GetComponent<LevelButton>().textLevelNumber.text = i.ToString();
                    item.transform.localScale = new Vector3(1, 1, 1);
                    levelButtons[i - 1] = item.GetComponent<LevelButton>();
                }
            }

            // выравнивание кнопок выбора уровня в зависимости от количества уровней
            if (LevelMax <= 4)
            {
                panelLevel.transform.position += new Vector3(0, Screen.width / 10, 0);
                panelLevel.constraintCount = 1;
                panelLevel.childAlignment = TextAnchor.MiddleCenter;

                panelLevelSwipe.enabled = false;
            }
            else if (LevelMax <= 8)
            {
                panelLevel.constraintCount = 2;
                panelLevel.childAlignment = TextAnchor.MiddleCenter;

                panelLevelSwipe.enabled = false;
            }
            else if (LevelMax > 8)
            {
                panelLevel.constraintCount = 2;
                panelLevelSwipe.enabled = true;

                // LevelMax / 2 is integer division. For example, LevelMax 10 with a screen height
                // of 1080 gives 1080 * 1.33 - 5 * 1080 / 4.5 = 1436.4 - 1200 = 236.4.
                panelLevelSwipe.leftBorderX = Screen.height * 1.33f - LevelMax / 2 * Screen.height / 4.5f;
            }

            // Falls back to control type 0 when none is saved.
            SetControlType(PlayerPrefs.GetInt("controlType", 0));
        }

        public void LoadLevelButtons()
        {
            for (int i = 0; i < LevelMax; i++)
            {
                // Passes the raw stored value, including -1, to each button; this needs
                // levelButtons to hold LevelMax entries.
                levelButtons[i].SetStars(PlayerPrefs.GetInt("levelStars" + (i + 1).ToString()));
            }
        }

        public void btnSoundOnOff()
        {
            bool on;

            // A missing key reads as 0, so the first press turns sound on and restores the saved
            // slider volume. Turning off saves the current slider value before zeroing the slider,
            // so the next press can restore it. Audio itself is toggled through the camera's
            // AudioListener.
            if (PlayerPrefs.GetInt("soundOnOff") == 0)
            {
                PlayerPrefs.SetInt("soundOnOff", 1);

                on = true;

                imageSoundButton.sprite = soundEnabled;
                soundSlider.value = PlayerPrefs.GetFloat("sound");
            }
            else
            {
                PlayerPrefs.SetInt("soundOnOff", 0);
                PlayerPrefs.SetFloat("sound", soundSlider.value);

                on = false;

                imageSoundButton.sprite = soundDisabled;
                soundSlider.value = 0;
            }

            cameraAudioListener.enabled = on;
        }

        void Awake()
        {
            PlayerPrefsLoad();
            mainPanel.SetActive(false);
        }


        void Start()
		{
            loadingPanel.SetActive(true);
            // AdsLoaded shows the main panel whether its argument is true or false.
            GBNHZinit.AddOnLoadListener(new System.Action<bool>(AdsLoaded));
        }

        void AdsLoaded(bool loaded)
        {
            mainPanel.SetActive(true);
            loadingPanel.SetActive(false);
        }

        void OnDestroy()
        {
            // A new Action for the same method on the same instance compares equal to the one
            // registered in Start, so the removal matches it.
            GBNHZinit.RemoveOnLoadListener(new System.Action<bool>(AdsLoaded));
        }

        public void SaveSoundValue()
        {
            PlayerPrefs.SetFloat("sound", soundSlider.value);
        }

        public void SetControlType(int n)
        {
            controlType = n;

            for (int i = 0; i < controlTypeImage.Length; i++ )
            {
                // Dims every option to alpha 0.25, then fully lights the chosen one. n must be a
                // valid index into controlTypeImage.
                controlTypeImage[i].color = new Color(1f, 1f, 1f, 0.25f);
            }

            controlTypeImage[controlType].color = new Color(1f, 1f, 1f, 1f);
            PlayerPrefs.SetInt("controlType", controlType);
        }

        public void MissionsMode()
        {
            // Both mode buttons store the flag first and then load build index 1.
            PlayerPrefs.SetInt("MissionsMode", 1);
            UnityEngine.SceneManagement.SceneManager.LoadScene(1);
        }

        public void FreeMode()
        {
            PlayerPrefs.SetInt("MissionsMode", 0);
            UnityEngine.SceneManagement.SceneManager.LoadScene(1);
        }
    }
}
