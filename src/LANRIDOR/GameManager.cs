/*
 * Runs the in-game session. It switches game states by toggling groups of panel objects, and
 * pauses or resumes play through Time.timeScale. It keeps the player's money ("scores") and boss
 * kill count in step with PlayerPrefs and the UIController money display. Button handlers reload
 * the "Game" or "Menu" scene, and Win grades the level into one to three stars, keeping the best
 * grade per level. State changes usually pair SetGameState with a timeScale change and then call
 * GBNHZshow.Instance.Show with a label for the event. Awake loads the saved money before Start
 * picks the first state.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;

namespace LANRIDOR
{
    public class GameManager : MonoBehaviour
    {
        private static GameManager instance;

        /// <summary>
        /// Finds the scene's GameManager on first access and caches it for later calls; it stays
        /// null if the scene has none, so callers fail on first use.
        /// </summary>
        public static GameManager Instance
        {
            get
            {
                if (instance == null) 
                {
                    instance = FindObjectOfType<GameManager>();
                }

                return instance;
            }
        }

        public void OpenGameURL(string sURL)
        {
            Application.OpenURL(sURL);
        }

        public void FadeWindowsFor(string action)
        {
            StartCoroutine (FadeCoroutine (action));
        }

        /// <summary>
        /// Counts 2 seconds of scaled time, fades to black over 1 second, waits 4 more scaled
        /// seconds, then fades back to transparent. Both waits stall while timeScale is 0. Only the
        /// "DeleteEgg" action triggers a follow-up; any other string just plays the fade.
        /// </summary>
        IEnumerator FadeCoroutine(string action)
        {
            float timer = Time.time + 2f;

            while (timer > Time.time)
            {
                yield return null;
            }

            UIController.Instance.FadeTo(Color.black, 1f);

            yield return new WaitForSeconds(4f);

            UIController.Instance.FadeTo(new Color(0, 0, 0, 0), 1f);

            if (action == "DeleteEgg")
            {
                MakeChildAbility ability = Player.Instance.GetAbility<MakeChildAbility>();

                if (ability != null)
                {
                    ability.DeleteEggEnd();
                }
            }
        }

        public enum GameState
        {
            Game,
            Pause,
            Shop,
            Win,
            Lose,
            Map,
            Tutorial
        }

        /// <summary>
        /// Binds a set of objects to one GameState. SetGameState activates the objects whose panel
        /// state matches the current state and deactivates all the others.
        /// </summary>
        [System.Serializable]
        public class Panel
        {
            public GameManager.GameState state;
            public GameObject[] gameObjects;
            public Vector2 initialSize;
        }

        public GameState state;
        public Panel[] panels;

        [Header("Game Parameters")]
        public int ScoresOnCurrentLevel;

        /// <summary>
        /// Spendable money. Buy, AddMoney and Reward change it and write it straight back to the
        /// "scores" PlayerPrefs key.
        /// </summary>
        public int scores;
        public int crystals;
        public int xp;
        public int bossCount;
        public Text killingBossText;

        [Header("GUI")]
        public GameObject[] starsEnabled;
        public GameObject[] starsDisabled;
        public GameObject noMoneyPanel;
        public GameObject loadingPanel;
        public Text infoText;
        Coroutine infoCoroutine;

        public Text textScores;

        [Header("Main Camera")]
        public Camera cameraMain;
        public AudioListener cameraAudioListener;

        [Header("Sounds")]
        public AudioSource soundEffects;
        public AudioSource music;

		public Transform mapMarksContainer;

        bool tutorial;

        public void ResetProgress()
        {
            MissionManager.Instance.Restart();
            MakeChildAbility ability = Player.Instance.GetAbility<MakeChildAbility>();

            if (ability != null)
            {
                ability.Restart();
            }
        }

        public void ButtonRestart()
        {
            // timeScale is global and survives a scene load, so it is restored to 1 before
            // reloading; otherwise a paused scale of 0 would carry into the new scene.
            ResetProgress();
            Time.timeScale = 1f;
            Application.LoadLevel ("Game");
		}

		public void ButtonNextLevel()
		{
			Debug.Log("<color=yellow><b>Уровень " + (PlayerPrefs.GetInt ("levelCurrent") + 1).ToString() + " загружен</b></color>");
			Time.timeScale = 1f;

			// levelCurrent only advances while it is below levelMax, so "next" on the last level
			// reloads that same level.
			if (PlayerPrefs.GetInt ("levelCurrent") < PlayerPrefs.GetInt ("levelMax")) 
			{
				PlayerPrefs.SetInt ("levelCurrent", PlayerPrefs.GetInt ("levelCurrent") + 1);
			}

			Application.LoadLevel ("Game");
		}

        public void SoundPlay(string s)
        {
            // Looks up an active GameObject by exact name and plays its AudioSource.
            GameObject.Find(s).GetComponent<AudioSource>().Play();
        }

        public void ButtonMainMenu()
        {
            Time.timeScale = 1f;

            Application.LoadLevel ("Menu");
        }

		public void ButtonPause(bool pauseOn)
		{
			if (pauseOn) 
			{
				Time.timeScale = 0f;
				SetGameState (GameManager.GameState.Pause);

                GBNHZshow.Instance.Show("pause");
			}
			else 
			{
				Time.timeScale = 1f;
				SetGameState (GameManager.GameState.Game);
			}
        }

        public void ButtonShop(bool shopOn)
        {
            if (shopOn)
            {
                Time.timeScale = 0f;
                SetGameState(GameManager.GameState.Shop);

                GBNHZshow.Instance.Show("shop");
            }
            else
            {
                Time.timeScale = 1f;
                SetGameState(GameManager.GameState.Game);
            }
        }

        public void ButtonMap(bool mapOn)
        {
            // Refreshes the boss counter text on both opening and closing. The "entermap" show
            // call runs only outside mission mode.
            ShowKillingBoss();

            if (mapOn)
            {
                Time.timeScale = 0f;
                SetGameState(GameManager.GameState.Map);

                LANRIDORFlurry.Instance.pSetEventStr("Open map");

                if (!MissionManager.Instance.missionMode)
                {
                    GBNHZshow.Instance.Show("entermap");
                }
            }
            else
            {
                Time.timeScale = 1f;
                SetGameState(GameManager.GameState.Game);

                LANRIDORFlurry.Instance.pSetEventStr("Close map");
            }
        }

		public void Win()
		{
			Time.timeScale = 0f;
			int starsPosition = 0;

            // Adds the level's points directly to the stored key rather than to the in-memory
            // scores field.
            PlayerPrefs.SetInt("scores", PlayerPrefs.GetInt("scores") + ScoresOnCurrentLevel);

            SetGameState(GameManager.GameState.Win);

            // Thresholds are inclusive. For example, 250 points fails the 300 test, passes 200 and
            // gives 2 stars, while 150 still gives 1 star, so a win always earns at least one.
            if (ScoresOnCurrentLevel >= 300)
            {
                starsPosition = 3;
            }
            else if (ScoresOnCurrentLevel >= 200)
            {
                starsPosition = 2;
            }
            else
            {
                starsPosition = 1;
            }

            // Enables the first starsPosition icons and disables the rest. Both arrays need at
            // least three entries.
            for (int i = 0; i < starsPosition; i++)
            {
                starsEnabled[i].SetActive(true);
                starsDisabled[i].SetActive(false);
            }

            for (int i = starsPosition; i < 3; i++)
            {
                starsEnabled[i].SetActive(false);
                starsDisabled[i].SetActive(true);
            }

            // The per-level best grade only ever rises. A stored 3 stays 3 after a 1-star win,
            // while a stored -1 or 0 is replaced by the new grade.
            if (PlayerPrefs.GetInt("levelStars" + PlayerPrefs.GetInt("levelCurrent").ToString()) < starsPosition)
            {
                PlayerPrefs.SetInt("levelStars" + PlayerPrefs.GetInt("levelCurrent").ToString(), starsPosition);
            }

            GBNHZshow.Instance.Show("win");
        }

		public void Lose()
		{
			Time.timeScale = 0f;
			SetGameState (GameManager.GameState.Lose);

            GBNHZshow.Instance.Show("lose");
        }

        void Awake()
        {
            if (Application.loadedLevel != 0)
            {
            
            }

            // Loads the saved money before any purchase can happen, so the UIController display
            // matches it from the first frame. This requires UIController.Instance to be available
            // during Awake.
            ScoresOnCurrentLevel = 0;
            scores = PlayerPrefs.GetInt("scores");
            bossCount = PlayerPrefs.GetInt("bossCount");
            UIController.Instance.SetMoney(scores);
        }

		void Start()
		{
            if (!tutorial)
            {
                SetGameState(GameManager.GameState.Game);
            }
            else
            {
                // The tutorial starts frozen, and ExitTutorial restores the scale. The
                // "tutorialShown" key is set as soon as the tutorial begins.
                Time.timeScale = 0f;
                SetGameState(GameManager.GameState.Tutorial);
                PlayerPrefs.SetInt("tutorialShown", 1);
            }

            // Passing true includes inactive children, so the shop is found even while its panel
            // is hidden. Unity does not run Start on an inactive object, so calling it here runs
            // the shop's setup now.
            ShopController shop = GetComponentInChildren<ShopController>(true);

            shop.Start();

            GBNHZshow.Instance.Show("startgame");

        }

        public void ExitTutorial()
        {
            SetGameState(GameManager.GameState.Game);
            Time.timeScale = 1f;
        }

        public bool Buy(int price)
        {
            // An exact match is allowed, so 100 money buys a 100 item and leaves 0. On a shortfall
            // nothing is deducted and noMoneyPanel is shown instead.
            if (scores >= price)
            {
                scores -= price;
                PlayerPrefs.SetInt("scores", scores);

                UIController.Instance.SetMoney(scores);
                return true;
            }
            else
            {
                noMoneyPanel.SetActive(true);
                return false;
            }
        }

        public void AddMoney(int add)
        {
            // Nothing clamps the total, so a negative add lowers the money and can take it below
            // zero.
            scores += add;
            PlayerPrefs.SetInt("scores", scores);

            UIController.Instance.SetMoney(scores);
        }

        public void KillBoss()
        {
            bossCount++;
            PlayerPrefs.SetInt("bossCount", bossCount);
        }

        void ShowKillingBoss()
        {
            killingBossText.text = bossCount.ToString();
        }

        public void Reward(int reward)
        {
            scores += reward;
            PlayerPrefs.SetInt("scores", scores);

            UIController.Instance.SetMoney(scores);
        }

        public void SetGameState(GameManager.GameState  _state)
        {
            state = _state;

            // Null entries are skipped. An object listed under two panels ends up with the setting
            // from the last panel visited.
            foreach (Panel panel in panels)
            {
                foreach (GameObject go in panel.gameObjects)
                {
                    if (go != null)
                    {
                        go.SetActive(panel.state == state);
                    }
                }
            }
        }

        public void HideAll(float duration)
        {
            StartCoroutine(HideAllCoroutine(duration));
        }

        IEnumerator HideAllCoroutine(float duration)
        {
            // Uses real time, so the wait runs even while timeScale is 0. The coroutine waits
            // duration seconds and then ends.
            float timer = Time.realtimeSinceStartup + duration;

            while (timer > Time.realtimeSinceStartup)
            {
                yield return null;
            }
        }

        public void PaidResurrect()
        {

        }

        public void Resurrect()
        {
            SetGameState (GameManager.GameState.Game);
            Time.timeScale = 1f;

            // Requires the player to have a Health ability, because its result is used without a
            // check.
            Health health = Player.Instance.GetAbility<Health>();
            health.Resurrect();
        }

        public void ShowInfo(string info)
        {
            // Stopping the running message first lets a new message replace an old one mid-fade,
            // with its colour reset to opaque white.
            if (infoCoroutine != null)
            {
                StopCoroutine(infoCoroutine);
                infoText.color = Color.white;
            }

            infoCoroutine = StartCoroutine(ShowInfoCoroutine(info));
        }

        IEnumerator ShowInfoCoroutine(string info)
        {
            infoText.text = info;

            Color color = Color.white;
            infoText.color = color;

            // This wait is scaled, so a message shown while paused stays fully visible until time
            // runs again.
            yield return new WaitForSeconds(3f);

            // Fades alpha from 1 to 0 over one real-time second. For example, 0.25 s in gives an
            // alpha of 0.75. The final assignment after the loop guarantees exactly 0, since the
            // last frame can leave a small alpha.
            float timer = Time.realtimeSinceStartup;

            while (timer + 1f > Time.realtimeSinceStartup && color.a > 0f)
            {
                color.a = timer + 1f - Time.realtimeSinceStartup;
                infoText.color = color;
                yield return null;
            }

            color.a = 0f;
            infoText.color = color;
        }
    }
}
