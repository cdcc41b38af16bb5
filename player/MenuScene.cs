/*
 * Builds the main menu scene in code and fills in the MenuManager and SettingsManager references
 * that the inspector would otherwise hold. Build creates the canvas, event system, manager object,
 * camera, audio sources and the top-level panels, then calls three popup builders in a fixed
 * order. That order matters: BuildLevelsPopup finds btnStart under PopupMainMenu by name, so
 * BuildMainPopup must run first. Buttons get persistent listeners through Make, so copies made by
 * Instantiate call their own components.
 */
using LANRIDOR;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityHost;

namespace GamePlayer
{
    // Scene 0: the main menu with its popups (main, levels, options), the level button template,
    // counters and daily reward. Buttons call what their names say.
    public static class MenuScene
    {
        /// <summary>
        /// One constant feeds both MenuManager.LevelMax and the length of the template's per-level
        /// flag arrays, so the two always match.
        /// </summary>
        public const int Levels = 10;
        /// <summary>
        /// Passed as the argument of the rate button's OpenGameURL listener.
        /// </summary>
        public const string GameUrl = "https://play.google.com/store/apps";

        public static void Build()
        {
            // Created first so that MainMenuView wakes while PanelTop and PanelMain are still found.
            GameObject canvas = Make.Node("Canvas", null);
            canvas.AddComponent<Canvas>();
            // GraphicRaycaster here, together with the EventSystem and StandaloneInputModule
            // below, lets pointer events reach the UI buttons.
            canvas.AddComponent<GraphicRaycaster>();
            canvas.AddComponent<MainMenuView>();
            // AddComponent returns the EventSystem, and .gameObject leads back to the same object,
            // so the input module sits beside it.
            Make.Node("EventSystem", null).AddComponent<EventSystem>().gameObject.AddComponent<StandaloneInputModule>();

            GameObject managerObject = Make.Node("MenuManager", null);
            MenuManager menu = managerObject.AddComponent<MenuManager>();
            SettingsManager settings = managerObject.AddComponent<SettingsManager>();
            // Set before any popup is built.
            menu.LevelMax = Levels;

            Camera camera = Make.Add<Camera>("Main Camera", null);
            camera.tag = "MainCamera";
            menu.cameraMain = camera;
            // The AudioListener goes on the camera object, and MenuManager keeps a reference to
            // it.
            menu.cameraAudioListener = camera.gameObject.AddComponent<AudioListener>();
            menu.soundEffects = Make.Add<AudioSource>("SoundEffects", managerObject.transform);
            menu.music = Make.Add<AudioSource>("Music", managerObject.transform);
            // MenuManager and SettingsManager share the same AudioSource instances, so a volume
            // one sets is heard through the sources the other plays. Effects are wrapped in a
            // one-element array because SettingsManager takes a list.
            settings.soundEffects = new[] { menu.soundEffects };
            settings.music = menu.music;

            // PanelTop is stored in no field.
            Make.Panel("PanelTop", canvas.transform);
            RectTransform main = Make.Panel("PanelMain", canvas.transform);
            menu.mainPanel = main.gameObject;
            menu.loadingPanel = Make.Panel("LoadingPanel", canvas.transform).gameObject;
            Make.Label("LoadingText", menu.loadingPanel.transform, "Loading...");
            // Both purchase messages start inactive and appear only when something switches them
            // on.
            menu.iapMessage = Make.Panel("IapMessage", canvas.transform, false).gameObject;
            menu.iapMessageGold = Make.Panel("IapMessageGold", canvas.transform, false).gameObject;

            // Of the three popups, only the main one starts active; levels, options and the two
            // loading texts start hidden.
            menu.popupMainMenu = Make.Panel("PopupMainMenu", main).gameObject;
            menu.popupLevels = Make.Panel("PopupLevels", main, false).gameObject;
            menu.popupOptions = Make.Panel("PopupOptions", main, false).gameObject;
            menu.textLoading = Make.Label("TextLoading", main, "Loading...", false).gameObject;
            menu.textLoadingLevel = Make.Label("TextLoadingLevel", main, "Loading level...", false).gameObject;

            // Order matters: the levels builder looks up this popup's btnStart.
            BuildMainPopup(menu);
            BuildLevelsPopup(menu);
            BuildOptionsPopup(menu, settings);
        }

        static void BuildMainPopup(MenuManager menu)
        {
            Transform popup = menu.popupMainMenu.transform;
            // BuildLevelsPopup later adds a second listener, LoadLevelButtons, to this same
            // button.
            Make.Button("btnStart", popup, menu, "btnStart");
            Make.Button("btnMissions", popup, menu, "MissionsMode");
            Make.Button("btnFreeMode", popup, menu, "FreeMode");
            // Switch adds two listeners in order: hide the main popup, then show options.
            Make.Switch("btnOptions", popup, menu.popupMainMenu, menu.popupOptions);
            Make.Button("btnRate", popup, menu, "OpenGameURL", GameUrl);
            Make.Button("btnQuit", popup, menu, "btnQuit");

            menu.textScores = Make.Label("Scores", popup);
            // counterType decides which counter this label displays; each label gets its own
            // CounterUpdater.
            menu.textScores.gameObject.AddComponent<CounterUpdater>().counterType = CounterType.Scores;
            menu.textCrystals = Make.Label("Crystals", popup);
            menu.textCrystals.gameObject.AddComponent<CounterUpdater>().counterType = CounterType.Crystals;

            DailyReward reward = Make.Add<DailyReward>("DailyReward", popup);
            // Seven day slots named Day1 to Day7 (i + 1), each with a blank placeholder sprite.
            reward.dayImages = new Image[7];
            for (int i = 0; i < reward.dayImages.Length; i++)
            {
                reward.dayImages[i] = Make.Add<Image>("Day" + (i + 1), reward.transform);
                reward.dayImages[i].sprite = Make.Sprite("day" + (i + 1));
            }
            // Today is a separate image, not one of the seven day slots.
            reward.todayImage = Make.Add<Image>("Today", reward.transform);
        }

        static void BuildLevelsPopup(MenuManager menu)
        {
            Transform popup = menu.popupLevels.transform;
            popup.gameObject.AddComponent<SimpleSwipe>();

            RectTransform panel = Make.Panel("PanelLevels", popup);
            menu.panelLevels = panel.gameObject;
            // The grid lays out the level buttons and is stored as panelLevel; the swipe component
            // sits on the same panel.
            menu.panelLevel = panel.gameObject.AddComponent<GridLayoutGroup>();
            menu.panelLevelSwipe = panel.gameObject.AddComponent<SwipePanelLevel>();
            EventTrigger drag = panel.gameObject.AddComponent<EventTrigger>();
            // Pressing on the panel turns swiping on and releasing turns it off, so the panel
            // swipes only while a pointer is held down.
            Engine.AddPersistentListener(drag.pointerDown, menu.panelLevelSwipe, "SetActiveSwipe", true);
            Engine.AddPersistentListener(drag.pointerUp, menu.panelLevelSwipe, "SetActiveSwipe", false);

            // The scene's own button is level 1; MenuManager copies it for the other levels.
            Button template = Make.Button("btnLevel1", panel);
            LevelButton level = template.gameObject.AddComponent<LevelButton>();
            // The listener targets this button's own LevelButton, so each copy loads its own
            // level.
            Make.Wire(template, level, "LoadLevel");
            level.levelNumber = 1;
            level.spriteButtonOpened = Make.Sprite("levelOpened");
            level.spriteButtonLocked = Make.Sprite("levelLocked");
            level.textLevelNumber = Make.Label("Number", template.transform, "1");
            level.locker = Make.Add<Image>("Locker", template.transform);
            level.needInfo = Make.Label("NeedInfo", template.transform, "Finish the level before").gameObject;
            level.buyLevel = Make.Label("BuyLevel", template.transform, "Buy the level").gameObject;
            level.starsBack = Make.Node("StarsBack", template.transform);
            // Three star slots, each with an opened and a locked label at the same index i.
            level.starsOpened = new GameObject[3];
            level.starsLocked = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                level.starsOpened[i] = Make.Label("StarOpened" + (i + 1), level.starsBack.transform, "*").gameObject;
                level.starsLocked[i] = Make.Label("StarLocked" + (i + 1), level.starsBack.transform, "-").gameObject;
            }
            // One flag per level, sized by Levels.
            level.needInfoFlags = new bool[Levels];
            level.buyLevelFlags = new bool[Levels];
            // MenuManager is given this button as its template.
            menu.levelButton = template.gameObject;

            Button back = Make.Switch("btnBack", popup, menu.popupLevels, menu.popupMainMenu);
            // Runs after the switch's two listeners: hide levels, show main, then
            // LoadLevelButtons.
            Make.Wire(back, menu, "LoadLevelButtons");
            // Opening the level popup refreshes the buttons' stars.
            Button start = menu.popupMainMenu.transform.Find("btnStart").GetComponent<Button>();
            // The lookup above returns null if BuildMainPopup has not run yet, and GetComponent
            // would then throw.
            Make.Wire(start, menu, "LoadLevelButtons");
        }

        static void BuildOptionsPopup(MenuManager menu, SettingsManager settings)
        {
            Transform popup = menu.popupOptions.transform;
            Button sound = Make.Button("btnSound", popup, menu, "btnSoundOnOff");
            menu.imageSoundButton = sound.GetComponent<Image>();
            menu.soundEnabled = Make.Sprite("soundOn");
            menu.soundDisabled = Make.Sprite("soundOff");
            // The sound button starts with the sound-on sprite.
            menu.imageSoundButton.sprite = menu.soundEnabled;

            menu.soundSlider = Make.Add<Slider>("SoundSlider", popup);
            // The sound slider is shared by both managers; only SettingsManager gets the music
            // slider.
            settings.soundSlider = menu.soundSlider;
            settings.musicSlider = Make.Add<Slider>("MusicSlider", popup);

            menu.controlTypeImage = new Image[2];
            for (int i = 0; i < menu.controlTypeImage.Length; i++)
            {
                // Each button passes its own index as the argument, and that index also places its
                // image in controlTypeImage. Button 1 therefore calls SetControlType(1), and its
                // image is controlTypeImage[1].
                Button control = Make.Button("btnControl" + i, popup, menu, "SetControlType", i);
                menu.controlTypeImage[i] = control.GetComponent<Image>();
            }

            Button back = Make.Switch("btnOptionsBack", popup, menu.popupOptions, menu.popupMainMenu);
            // Listener order on leaving options: hide options, show main, then SaveSoundValue.
            Make.Wire(back, menu, "SaveSoundValue");
        }
    }
}
