/*
 * Drives the Menu scene through the UnityHost engine and checks the PlayerPrefs that starting the
 * menu seeds, and how buttons, sliders and the level panel act on prefs and scene loading. Most
 * tests start a session, click objects by name and read PlayerPrefs, Application's loaded level or
 * Engine.Log. Where prefs are written after start, the scene is loaded again so that the menu
 * reads them. The last test passes a temp file to Session.Start so that prefs carry from one run
 * to the next.
 */
using GamePlayer;
using LANRIDOR;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace GameTests
{
    public class MenuTests
    {
        [Fact]
        public void MenuStartSeedsPrefsAndShowsTheMainPanelOnceAdsLoad()
        {
            Session.Start("Menu");

            // A fresh start sets levelMax to MenuScene.Levels and sound to 1, gives level 1 zero
            // stars and the last level -1, and shows the main panel with scores at 0 and day 1
            // marked as today.
            Assert.Equal(MenuScene.Levels, PlayerPrefs.GetInt("levelMax"));
            Assert.Equal(1f, PlayerPrefs.GetFloat("sound"));
            Assert.Equal(0, PlayerPrefs.GetInt("levelStars1"));
            Assert.Equal(-1, PlayerPrefs.GetInt("levelStars" + MenuScene.Levels));
            Assert.True(Engine.Find("PanelMain").activeInHierarchy);
            Assert.False(Engine.Find("LoadingPanel", true).activeSelf);
            Assert.Null(Engine.Find("PanelTop", true));
            Assert.NotNull(Engine.Find("btnLevel" + MenuScene.Levels, true));
            Assert.Contains("Scores: 0", Engine.Describe());
            Assert.Equal("day1", Engine.Find("Today").GetComponent<Image>().sprite.name);
            Play.NoErrors();
        }

        [Fact]
        public void AStarredLevelOpensTheNextOneAndItsButtonLoadsIt()
        {
            Session.Start("Menu");
            // Two stars on level 1 open level 2 while level 3 stays locked. Reloading makes the
            // menu read the new value, and the level button stores 2 as current and loads build
            // index 1.
            PlayerPrefs.SetInt("levelStars1", 2);
            Engine.LoadScene("Menu");
            Engine.Frame();

            Play.Click("btnStart");
            Assert.Contains("[btnLevel3] (locked)", Engine.Describe());
            Play.Click("btnLevel2");

            Assert.Equal(2, PlayerPrefs.GetInt("levelCurrent"));
            Assert.Equal(1, Application.loadedLevel);
        }

        [Fact]
        public void WithOneLevelStartLoadsTheGame()
        {
            Session.Start("Menu");
            // With levelMax at 1, Start itself stores level 1 as current and loads the Game scene.
            PlayerPrefs.SetInt("levelMax", 1);

            Play.Click("btnStart");

            Assert.Equal(1, PlayerPrefs.GetInt("levelCurrent"));
            Assert.Equal("Game", Application.loadedLevelName);
        }

        [Theory]
        [InlineData("btnMissions", 1)]
        [InlineData("btnFreeMode", 0)]
        public void ModeButtonsStoreTheModeAndLoadScene1(string button, int mode)
        {
            Session.Start("Menu");

            // Missions stores mode 1 and free mode stores 0, and both load build index 1.
            Play.Click(button);

            Assert.Equal(mode, PlayerPrefs.GetInt("MissionsMode"));
            Assert.Equal(1, Application.loadedLevel);
        }

        [Fact]
        public void SoundOffThenOnRestoresTheSliderAndControlTypeIsSaved()
        {
            Session.Start("Menu");
            MenuManager menu = Object.FindObjectOfType<MenuManager>();
            Play.Click("btnOptions");
            // The first sound click shows the slider at 1. After sliding to 0.6, the next click
            // mutes it to 0 with the disabled sprite and no audio listener, and the click after
            // that restores 0.6.
            Play.Click("btnSound");
            Assert.Equal(1f, menu.soundSlider.value);
            Engine.Slide("SoundSlider", 0.6f);

            Play.Click("btnSound");
            Assert.Equal(0f, menu.soundSlider.value);
            Assert.Same(menu.soundDisabled, menu.imageSoundButton.sprite);
            Assert.False(menu.cameraAudioListener.enabled);

            Play.Click("btnSound");
            Assert.Equal(0.6f, menu.soundSlider.value);
            Assert.True(menu.cameraAudioListener.enabled);

            // Choosing control 1 saves it and dims the other option to 0.25 alpha.
            Play.Click("btnControl1");
            Assert.Equal(1, PlayerPrefs.GetInt("controlType"));
            Assert.Equal(0.25f, menu.controlTypeImage[0].color.a);
            Assert.Equal(1f, menu.controlTypeImage[1].color.a);
        }

        [Fact]
        public void SavedVolumesLoadIntoTheSliders()
        {
            Session.Start("Menu");
            // Music is set directly in prefs and sound through the slider, and after leaving
            // options and reloading, both sliders show the saved values.
            PlayerPrefs.SetFloat("musicVolume", 0.4f);
            Play.Click("btnOptions");
            Engine.Slide("SoundSlider", 0.7f);
            Play.Click("btnOptionsBack");
            Engine.LoadScene("Menu");
            Engine.Frame();

            Assert.Equal(0.4f, Engine.Find("MusicSlider", true).GetComponent<Slider>().value);
            Assert.Equal(0.7f, Engine.Find("SoundSlider", true).GetComponent<Slider>().value);
        }

        [Fact]
        public void DraggingTheLevelPanelMovesItWithinItsBorders()
        {
            Session.Start("Menu");
            Play.Click("btnStart");
            SwipePanelLevel swipe = Object.FindObjectOfType<SwipePanelLevel>();
            Assert.True(swipe.enabled);

            // Pressing at x 500 and holding the mouse at -4000 for 5 seconds drags far past the
            // panel's range, so it stops at leftBorderX, and the release ends the drag.
            Engine.PointerDown(new Vector2(500, 900), "PanelLevels");
            Input.mousePosition = new Vector3(-4000, 900, 0);
            Engine.Run(5f);

            Assert.Equal(swipe.leftBorderX, swipe.transform.position.x, 3);
            Engine.PointerUp(new Vector2(-4000, 900));
            Assert.False(swipe.isOn);
        }

        [Fact]
        public void RateOpensTheStoreAndQuitEndsThePlayer()
        {
            Session.Start("Menu");

            Play.Click("btnRate");
            Play.Click("btnQuit");

            // Rate opens MenuScene.GameUrl, and quit sets Engine.QuitRequested.
            Assert.Contains("OpenURL " + MenuScene.GameUrl, Engine.Log);
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void ProgressSavedOnQuitIsReadBackByTheNextRun()
        {
            // A unique temp file keeps this prefs store apart from other tests, and giving the
            // same path to both Session.Start calls carries the prefs across.
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "prefs-" + System.Guid.NewGuid() + ".txt");
            try
            {
                Session.Start("Menu", file);
                Play.Click("btnStart");
                Play.Click("btnLevel1");
                // A score of 250 on level 1 and a win, followed by quitting, must come back in the
                // second run with level 2 open.
                GameManager.Instance.ScoresOnCurrentLevel = 250;
                Play.Click("btnWin");
                Play.Click("btnWinMainMenu");
                Play.Click("btnQuit");

                Session.Start("Menu", file);

                Assert.Equal(250, PlayerPrefs.GetInt("scores"));
                Play.Click("btnStart");
                Assert.Contains("[btnLevel2]", Engine.Describe()); // open, not "(locked)"
            }
            finally
            {
                // Runs even when an assert fails, resetting the engine and deleting the temp file.
                Engine.Reset();
                System.IO.File.Delete(file);
            }
        }
    }
}
