/*
 * Plays the Game and Menu scenes through their buttons and checks coins, shop upgrades and skins,
 * panels and time scale, level stars, missions, spawning, bots, info fades, and the ad and
 * analytics lines written to Engine.Log. The first group follows whole jobs as a player would do
 * them; the second pins down the rules those jobs depend on, such as spending down to zero,
 * per-skin upgrade keys, mission wrapping and respawn rules. StartGame writes PlayerPrefs before
 * the scene loads, so the scene reads them at start-up. Logged picks out prefixed log lines, so ad
 * tags and event texts can be compared in order.
 */
using System.Linq;
using GamePlayer;
using LANRIDOR;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace GameTests
{
    public class GameTests
    {
        /// <summary>
        /// Prefixes that mark ad and analytics lines in Engine.Log; Logged strips them, leaving
        /// only the ad tag or the event text.
        /// </summary>
        const string Ad = "[Heyzap stand-in] show interstitial ";
        const string Event = "[Flurry stand-in] event ";

        // The Game scene loaded over prefs set the way an earlier run would leave them.
        static GameManager StartGame(int coins = 0, bool missions = false)
        {
            // The first start lets PlayerPrefs be written, and the second load makes the scene
            // read them; clearing the log in between keeps the first load's ad and event lines out
            // of the checks.
            Session.Start("Game");
            PlayerPrefs.SetInt("scores", coins);
            PlayerPrefs.SetInt("MissionsMode", missions ? 1 : 0);
            Engine.Log.Clear();
            Engine.LoadScene("Game");
            Engine.Frame();
            return GameManager.Instance;
        }

        static string Text(string name)
        {
            return Engine.Find(name).GetComponent<Text>().text;
        }

        static bool Shown(string name)
        {
            // The lookup also finds inactive objects, so a hidden panel counts as not shown rather
            // than missing; activeInHierarchy also treats a child of a hidden parent as hidden.
            GameObject go = Engine.Find(name, true);
            return go != null && go.activeInHierarchy;
        }

        static string[] Logged(string prefix)
        {
            // Where and Select keep log order, so the result lists matching lines in the order
            // they were written, each with its prefix cut off.
            return Engine.Log.Where(l => l.StartsWith(prefix)).Select(l => l.Substring(prefix.Length)).ToArray();
        }

        static T Of<T>() where T : Ability
        {
            return Player.Instance.GetAbility<T>();
        }

        // ---- the jobs, through the scene's buttons --------------------------------------------

        [Fact]
        public void Job5GameStartReadsCoinsSpawnsTheWorldAndShowsItsAds()
        {
            Session.Start("Game");
            PlayerPrefs.SetInt("scores", 300);
            PlayerPrefs.SetInt("PerfomanceGrade", 1);
            Engine.Log.Clear();
            Engine.LoadScene("Game");
            Engine.Frame();
            GameManager game = GameManager.Instance;

            // The 300 coins seeded before loading appear as the Money text, so the scene reads the
            // scores pref at start.
            Assert.Equal("300", Text("Money"));
            Assert.Equal(GameManager.GameState.Game, game.state);
            Assert.True(Shown("HUD"));
            Assert.Equal(4, Engine.Find("GamePrefabs/Food").transform.childCount);
            Assert.Equal(2, Engine.Find("GamePrefabs/Homes").transform.childCount);
            Assert.NotNull(Engine.Find("Clouds(Clone)"));
            Assert.Single(Engine.Objects(), o => o.name == "AmbientSound(Clone)");
            Assert.NotNull(Engine.Find("ForestA(Clone)") ?? Engine.Find("ForestB(Clone)"));
            Assert.Equal(4 + 2 + 1, BotManager.Instance.bots.Count);
            // After 1.1 s the start ad and the cross-promotion have both been shown, in that
            // order.
            Engine.Run(1.1f);

            Assert.Equal(new[] { "startgame", "crosspromo" }, Logged(Ad));
            Assert.Equal(0.03f, Time.fixedDeltaTime);
            // Exposure must follow 0.8 + 0.3·cos(time·π/360) to three decimals, so it swings
            // between 0.5 and 1.1 over a 720 s period.
            Assert.Equal(0.8f + 0.3f * Mathf.Cos(Time.time * Mathf.PI / 360f), RenderSettings.skybox.GetFloat("_Exposure"), 3);
            Play.NoErrors();
        }

        [Fact]
        public void Job15ShopUpgradesAbilitiesAndSellsSkins()
        {
            StartGame(coins: 700);
            Play.Click("btnShop");

            Play.Click("btnUpgradeHealth");
            Play.Click("btnUpgradeAttack");
            Play.Click("btnTabSkills");
            Play.Click("btnUpgradeJump");
            Play.Click("btnUpgradeInvisible");
            // At 700 coins the four upgrades and the skin bought below leave exactly 100, the
            // ShopMoney shown after the purchase.
            Assert.Equal(120f, Of<Health>().maxValue);
            Assert.Equal(120f, Of<Health>().Value);
            Assert.Equal(15f, Of<AttackAbility>().damage);
            Assert.Equal(1.2f, Of<JumpAbility>().jumpMultiplier);
            Assert.Equal(25f, Of<InvisibleAbility>().timeInvisible);
            Assert.Equal("200", Engine.Find("btnUpgradeJump/Price").GetComponent<Text>().text);
            // The level is saved under a key naming both the ability and the skin, skin0 for the
            // default skin; the per-skin tests below depend on this.
            Assert.Equal(1, PlayerPrefs.GetInt("Ability_JumpAbility_skin0_level"));

            Play.Click("btnTabSkins");
            Play.Click("btnSkin(Clone)");
            Assert.Equal("100", Text("ShopMoney"));
            Assert.Equal(1, PlayerPrefs.GetInt("Customizable_CustomizeAbillity_selected"));
            Assert.Equal(1, PlayerPrefs.GetInt("Customizable_CustomizeAbillity_1_bought"));
            Assert.Equal("BlackWolf", Engine.Find("Player/Model/Body").GetComponent<Renderer>().sharedMaterial.name);
            Assert.Equal("Selected", Engine.Find("SkinItems/btnSkin(Clone)/State").GetComponent<Text>().text);

            // Index 1 targets the second skin clone; with only 100 coins it cannot be bought, so
            // NoMoneyPanel opens and the first skin stays Selected.
            Play.Click("btnSkin(Clone)", 1);
            Assert.True(Shown("NoMoneyPanel"));
            Assert.Equal("Selected", Engine.Find("SkinItems/btnSkin(Clone)/State").GetComponent<Text>().text);
            Play.Click("btnNoMoneyClose");
            Play.Click("btnCloseShop");
            Assert.Equal(1f, Time.timeScale);
            Play.NoErrors();
        }

        [Fact]
        public void Job16StateButtonsSwitchPanelsAndTime()
        {
            GameManager game = StartGame();
            Play.Click("btnPause");
            Assert.Equal(GameManager.GameState.Pause, game.state);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(Shown("PausePanel"));
            Assert.False(Shown("HUD"));
            Play.Click("btnResume");
            Assert.Equal(1f, Time.timeScale);

            // Killing a boss before opening the map makes BossCount read 1, and the map's marks
            // container then holds five children.
            game.KillBoss();
            Play.Click("btnMap");
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("1", Text("BossCount"));
            Assert.Equal(5, game.mapMarksContainer.childCount);
            PinchZoom zoom = Object.FindObjectOfType<PinchZoom>();
            // Two touches moving apart by 100 pixels each pinch outward: the scale rises above 1
            // while the scroll rect is disabled, and holding the pinch another second takes the
            // scale to maxZoom.
            Input.SetTouches(new Touch { position = new Vector2(100, 100), deltaPosition = new Vector2(-100, 0) },
                new Touch { position = new Vector2(500, 100), deltaPosition = new Vector2(100, 0) });
            Engine.Frame();
            Assert.False(zoom.scrollRect.enabled);
            Assert.InRange(zoom.transform.localScale.x, 1.01f, 2f);
            Engine.Run(1f);
            Assert.Equal(zoom.maxZoom, zoom.transform.localScale.x);
            // Lifting both touches turns scrolling back on, and btnMapRight moves the horizontal
            // position to about 0.5 within 0.2 s.
            Input.SetTouches();
            Play.Click("btnMapRight");
            Engine.Run(0.2f);
            Assert.True(zoom.scrollRect.enabled);
            Assert.Equal(0.5f, zoom.scrollRect.horizontalNormalizedPosition, 1);
            Play.Click("btnCloseMap");
            Assert.Equal(GameManager.GameState.Game, game.state);

            // After use the button shows as locked and unlocks again once 30.1 s have run.
            Play.Click("btnInvisible");
            Assert.Contains("[btnInvisible] (locked)", Engine.Describe());
            Engine.Run(30.1f);
            Assert.Contains("[btnInvisible]", Engine.Describe());

            // 70 damage out of 100 health leaves 30, so the bar fill is 0.3; a second 70 empties
            // health, which switches to Lose and stops time.
            Of<Health>().ApplyDamage(70f, true);
            Engine.Frame();
            Assert.Equal(0.3f, Object.FindObjectsOfType<StatBar>().First(b => b.name == "HealthBar").FillAmount, 3);
            Of<Health>().ApplyDamage(70f, true);
            Engine.Frame();
            Assert.Equal(GameManager.GameState.Lose, game.state);
            Assert.Equal(0f, Time.timeScale);
            // Resurrect returns to Game with health back at its full 100.
            Play.Click("btnResurrect");
            Assert.Equal(GameManager.GameState.Game, game.state);
            Assert.Equal(100f, Of<Health>().Value);

            Play.Click("btnHelp");
            Assert.True(Shown("TutorialPanel"));
            Play.Click("btnExitTutorial");
            Assert.True(Shown("HUD"));
            Assert.False(Shown("TutorialPanel"));
            Play.NoErrors();
        }

        [Fact]
        public void Job16WinRatesTheLevelAndTheMenuOpensTheNextOne()
        {
            Session.Start("Menu");
            Play.Click("btnStart");
            Play.Click("btnLevel1");
            Engine.Frame();
            // A level score of 250 earns two of the three stars, and both the stars and the total
            // score are saved.
            GameManager.Instance.ScoresOnCurrentLevel = 250;

            Play.Click("btnWin");
            Assert.Equal(0f, Time.timeScale);
            Assert.True(Shown("StarOn2"));
            Assert.True(Shown("StarOff3"));
            Assert.Equal(2, PlayerPrefs.GetInt("levelStars1"));
            Assert.Equal(250, PlayerPrefs.GetInt("scores"));

            // Back in the menu the saved 250 is shown; winning level 1 has unlocked level 2, while
            // level 3 stays locked.
            Play.Click("btnWinMainMenu");
            Assert.Equal(1f, Time.timeScale);
            Engine.Frame();
            Assert.Contains("Scores: 250", Engine.Describe());
            Play.Click("btnStart");
            Assert.Contains("[btnLevel2]", Engine.Describe());
            Assert.Contains("[btnLevel3] (locked)", Engine.Describe());
            Play.NoErrors();
        }

        [Fact]
        public void Job17MissionTasksPayFiftyCoinsAndMoveOn()
        {
            Session.Start("Menu");
            Play.Click("btnMissions");
            Engine.Frame();
            Mission mission = Mission.Instance;
            Assert.Equal("Eat 1 times", Text("MissionName"));
            Assert.Equal(2, mission.tasks.Count);

            // Moving the first food item to (0,0,1) puts it in reach of btnEat.
            Engine.Find("GamePrefabs/Food").transform.GetChild(0).position = new Vector3(0f, 0f, 1f);
            Engine.Run(0.1f);
            Play.Click("btnEat");
            Engine.Run(1f);
            // Finishing the task pays 50 coins, moves on to task 1 and saves progress 1 under the
            // mission's name.
            Assert.Equal("50", Text("Money"));
            Assert.Equal(1, mission.currentTask);
            Assert.Equal(1, PlayerPrefs.GetInt("Mission_Mission1_progress"));
            // 4.1 s later the mission name has faded to alpha 0 and the eaten food has been
            // replaced, bringing the count back to four.
            Engine.Run(4.1f);
            Assert.Equal(0f, Engine.Find("MissionName").GetComponent<Text>().color.a);
            Assert.Equal(4, Engine.Find("GamePrefabs/Food").transform.childCount);
            Play.Click("btnMap");
            Assert.Equal("Eat 1 times", Text("MapMissionName"));
            Play.Click("btnCloseMap");
            Assert.Equal(new[] { "startgame", "missiontrigger1", "crosspromo" }, Logged(Ad));
            // The mission event is sent twice before its completion event, and opening and closing
            // the map each log one event.
            Assert.Equal(new[] { "Mission {Mission=Eat 1 times}", "Mission {Mission=Eat 1 times}", "Mission complete {Mission complete=Eat 1 times}", "Open map", "Close map" }, Logged(Event));

            // Restarting from pause clears the saved mission progress to 0 and restores normal
            // time.
            Play.Click("btnPause");
            Play.Click("btnRestart");
            Assert.Equal(0, PlayerPrefs.GetInt("Mission_Mission1_progress"));
            Assert.Equal(1f, Time.timeScale);
            Play.NoErrors();
        }

        [Fact]
        public void Job18EveryAdTagAndAnalyticsEventIsLogged()
        {
            StartGame(coins: 400);
            Play.Click("btnPause");
            Play.Click("btnResume");
            Play.Click("btnShop");
            Play.Click("btnUpgradeHealth");
            Play.Click("btnTabSkills");
            Play.Click("btnUpgradeJump");
            Play.Click("btnTabSkins");
            Play.Click("btnSkin(Clone)");
            Play.Click("btnCloseShop");
            Play.Click("btnMap");
            Play.Click("btnCloseMap");
            // Running 150 s before the lethal damage lets crosspromo and missiontrigger2 appear
            // ahead of lose; resume, closing the shop or map and resurrect add no ad tags.
            Engine.Run(150f);
            Of<Health>().ApplyDamage(1000f, true);
            Engine.Frame();
            Play.Click("btnResurrect");
            Play.Click("btnWin");

            Assert.Equal(new[] { "startgame", "pause", "shop", "upgrade", "upgrade", "buyitem", "entermap", "crosspromo", "missiontrigger2", "lose", "win" }, Logged(Ad));
            Assert.Equal(new[] { "Upgrade {Upgrade=Health}", "Skill {Skill=JumpAbility}", "BuyItem {BuyItem=Skin btnSkin(Clone)}", "Open map", "Close map" }, Logged(Event));
            Play.NoErrors();
        }

        // ---- the rules the jobs rest on ---------------------------------------------------------

        [Fact]
        public void BuyingSpendsDownToExactlyZeroAndThenOpensTheNoMoneyPanel()
        {
            // 100 coins pay for exactly one health upgrade, leaving 0 in the game and in
            // PlayerPrefs; the attack upgrade then opens NoMoneyPanel and changes neither its
            // level nor the coins.
            GameManager game = StartGame(coins: 100);
            Play.Click("btnShop");

            Play.Click("btnUpgradeHealth");
            Assert.Equal(0, game.scores);
            Assert.Equal(0, PlayerPrefs.GetInt("scores"));
            Assert.False(Shown("NoMoneyPanel"));
            Assert.Equal(1, Of<Health>().level);

            Play.Click("btnUpgradeAttack");
            Assert.True(Shown("NoMoneyPanel"));
            Assert.Equal(0, Of<AttackAbility>().level);
            Assert.Equal(0, game.scores);
            // Skip(1) drops the startgame tag logged by the scene itself.
            Assert.Equal(new[] { "shop", "upgrade" }, Logged(Ad).Skip(1));
        }

        [Theory]
        [InlineData(199, 1, 2)]
        [InlineData(300, 3, 3)]
        public void WinShowsStarsByTheLevelScoreAndKeepsTheBest(int score, int stars, int saved)
        {
            Session.Start("Game");
            // levelStars4 starts at 2: a score of 199 shows one star but keeps the saved 2, while
            // 300 shows three and replaces it.
            PlayerPrefs.SetInt("levelCurrent", 4);
            PlayerPrefs.SetInt("levelStars4", 2);
            GameManager.Instance.ScoresOnCurrentLevel = score;

            Play.Click("btnWin");

            for (int i = 1; i <= 3; i++)
            {
                Assert.Equal(i <= stars, Shown("StarOn" + i));
                Assert.Equal(i > stars, Shown("StarOff" + i));
            }
            Assert.Equal(saved, PlayerPrefs.GetInt("levelStars4"));
        }

        [Theory]
        [InlineData(3, 4)]
        [InlineData(10, 10)]
        public void NextLevelAdvancesUpToTheLastLevel(int current, int next)
        {
            Session.Start("Game");
            // From level 3 the next level is 4; at levelMax 10 it stays at 10, and in both cases
            // the Game scene reloads at normal time.
            PlayerPrefs.SetInt("levelMax", 10);
            PlayerPrefs.SetInt("levelCurrent", current);
            Play.Click("btnWin");

            Play.Click("btnNextLevel");

            Assert.Equal(next, PlayerPrefs.GetInt("levelCurrent"));
            Assert.Equal("Game", Application.loadedLevelName);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void UpgradesStopAtTheSelectedSkinsMaximum()
        {
            GameManager game = StartGame(coins: 5000);
            Play.Click("btnShop");
            // Three rounds buy health and jump three times each; the levels follow 100 + 20 per
            // level for health (level 3 gives 160) and 1 + 0.2 per level for jump (level 3 gives
            // 1.6).
            for (int i = 0; i < 3; i++)
            {
                Play.Click("btnUpgradeHealth");
                Play.Click("btnTabSkills");
                Play.Click("btnUpgradeJump");
                Play.Click("btnTabUpgrades");
            }
            Assert.Equal(3, Of<Health>().level);
            Assert.Equal(160f, Of<Health>().maxValue);
            // At its maximum the health button no longer accepts a click.
            Assert.False(Engine.Click("btnUpgradeHealth"));

            // The skills tab shows its button up to its price list, but the skin's maximum holds.
            Play.Click("btnTabSkills");
            // This fourth jump click is accepted, but the level stays at 3 and no coins are taken,
            // so only six upgrades, 1200 in total, are paid.
            Play.Click("btnUpgradeJump");
            Assert.Equal(3, Of<JumpAbility>().level);
            Assert.Equal(1.6f, Of<JumpAbility>().jumpMultiplier);
            Assert.Equal(5000 - 1200, game.scores);
        }

        [Fact]
        public void UpgradeLevelsAreSavedPerSkinAndTheSkinIsKeptOnReload()
        {
            GameManager game = StartGame(coins: 400);
            Play.Click("btnShop");
            Play.Click("btnTabSkills");
            Play.Click("btnUpgradeJump");
            Play.Click("btnTabSkins");
            Play.Click("btnSkin(Clone)");
            Play.Click("btnTabSkills");
            // On skin 1, jump reads level 0 because jump levels are kept per skin, while health
            // keeps level 1 whichever skin is selected.
            Assert.Equal(0, Of<JumpAbility>().level);
            Play.Click("btnTabUpgrades");
            Assert.Equal(1, Of<Health>().level);
            Assert.Equal(120f, Of<Health>().maxValue);

            // Reloading keeps skin 1 selected with its material and health; choosing the default
            // btnSkin again restores the 1.2 jump bought for it, and only the jump and the skin
            // were paid for, leaving 100 of 400.
            Engine.LoadScene("Game");
            Engine.Frame();
            Assert.Equal(1, Of<CustomizeAbillity>().selected);
            Assert.Equal("BlackWolf", Engine.Find("Player/Model/Body").GetComponent<Renderer>().sharedMaterial.name);
            Assert.Equal(120f, Of<Health>().maxValue);
            Play.Click("btnShop");
            Play.Click("btnTabSkins");
            Play.Click("btnSkin");
            Play.Click("btnTabSkills");
            Assert.Equal(1.2f, Of<JumpAbility>().jumpMultiplier);
            Assert.Equal(100, GameManager.Instance.scores);
            Play.NoErrors();
        }

        [Fact]
        public void AnAbilityBoughtForTheSkinSwitchedToIsFreedWhenItsTabOpens()
        {
            StartGame(coins: 400);
            // The skills tab is limited to the jump ability, and skin 1 is marked as owning it
            // before the shop opens.
            Engine.Find("SkillsTab", true).GetComponent<AbilitiesShop>().buyableAbilities = new[] { new BuyableAbility { ability = Of<JumpAbility>() } };
            PlayerPrefs.SetInt("Ability_JumpAbility_skin1_bought", 1);
            Play.Click("btnShop");
            Play.Click("btnTabSkills");
            // Opened under the default skin, the tab adds itself to the ability's deactivators;
            // after switching to skin 1, opening the tab again clears them.
            Assert.Contains(Engine.Find("SkillsTab").GetComponent<AbilitiesShop>(), Of<JumpAbility>().deactivators);

            Play.Click("btnTabSkins");
            Play.Click("btnSkin(Clone)");
            Play.Click("btnTabSkills");
            Assert.Empty(Of<JumpAbility>().deactivators);
        }

        [Fact]
        public void AMissionWrapsToItsFirstTaskAndResumesWithinItsTasks()
        {
            StartGame(missions: true);
            // Eat completes task 0 and MakeAChild completes task 1; the next Eat wraps to task 0
            // with Completed reset, and the saved progress reads 2 while the two completed tasks
            // paid 2 × 50 = 100.
            Mission.Progress(TaskType.Eat);
            Mission.Progress(TaskType.MakeAChild);
            Assert.Equal(1, Mission.Instance.currentTask);
            Mission.Progress(TaskType.Eat);
            Assert.Equal(0, Mission.Instance.currentTask);
            Assert.False(Mission.Instance.tasks[0].Completed);
            Assert.Equal(2, PlayerPrefs.GetInt("Mission_Mission1_progress"));
            Assert.Equal(100, GameManager.Instance.scores);

            // After a reload the saved value is brought back within the task list and written back
            // to match the current task.
            Engine.LoadScene("Game");
            Engine.Frame();
            Mission mission = Mission.Instance;
            Assert.True(mission.currentTask < mission.tasks.Count);
            Assert.Equal(mission.currentTask, PlayerPrefs.GetInt("Mission_Mission1_progress"));

            // Reset leaves task 1 current, saves it and shows the missiontrigger1 ad.
            MissionManager.Instance.Reset();
            Assert.Equal(1, mission.currentTask);
            Assert.Equal(1, PlayerPrefs.GetInt("Mission_Mission1_progress"));
            Assert.Equal("missiontrigger1", Logged(Ad).Last());
        }

        [Fact]
        public void AOneTaskMissionPastItsEndRestartsAtItsTask()
        {
            StartGame(missions: true);
            // A one-task mission starts with saved progress 3, past its end.
            Mission mission = new GameObject("Mission2").AddComponent<Mission>();
            mission.tasks = new System.Collections.Generic.List<Task> { new Task(TaskType.Eat, 1) };
            PlayerPrefs.SetInt("Mission_Mission2_progress", 3);
            // A seed whose first draw takes the one-in-five restart.
            int seed = 0;
            // Seeds are tried in order until the first NextDouble of a System.Random is below 0.2;
            // Random is then seeded with it before the mission's first frame.
            while (new System.Random(seed).NextDouble() >= 0.2)
            {
                seed++;
            }
            Random.InitState(seed);

            Engine.Frame();

            // The mission restarts at its only task and saves 0.
            Assert.Equal(0, mission.currentTask);
            Assert.Equal(0, PlayerPrefs.GetInt("Mission_Mission2_progress"));
            Play.NoErrors();
        }

        [Fact]
        public void EatenFoodRespawnsElsewhereWhileDensStayGone()
        {
            StartGame();
            Transform food = Engine.Find("GamePrefabs/Food").transform;
            Transform dens = Engine.Find("GamePrefabs/Homes").transform;
            // Two food items and one den are destroyed; within 0.2 s food is back to four and none
            // stands where the destroyed item was, while dens stay at one.
            Vector3 eaten = food.GetChild(3).position;
            Object.Destroy(food.GetChild(1).gameObject);
            Object.Destroy(food.GetChild(3).gameObject);
            Object.Destroy(dens.GetChild(0).gameObject);

            Engine.Run(0.2f);

            Assert.Equal(4, food.childCount);
            Assert.All(food.Childs(), item => Assert.NotEqual(eaten, item.position));
            Assert.Equal(1, dens.childCount);
        }

        [Fact]
        public void AFullTableThatKeepsItsCountRespawnsOnTheFreedPoint()
        {
            StartGame();
            // Setting keepCount on items[2], which the test treats as the dens' table, makes the
            // destroyed den come back at the point it freed.
            GamePrefabs.Instance.items[2].keepCount = true;
            Transform dens = Engine.Find("GamePrefabs/Homes").transform;
            Vector3 freed = dens.GetChild(0).position;
            Object.Destroy(dens.GetChild(0).gameObject);

            Engine.Run(0.2f);

            Assert.Equal(2, dens.childCount);
            Assert.Contains(dens.Childs(), den => den.position == freed);
            Play.NoErrors();
        }

        [Fact]
        public void BotsRunOnlyNearThePlayerAndKilledOnesAreReplacedUpToMaxBots()
        {
            StartGame();
            BotManager manager = BotManager.Instance;
            Engine.Run(0.1f);
            // All bots start active near the player; moving the player to (80,0,80) deactivates
            // every one of them.
            Assert.All(manager.bots, bot => Assert.True(bot.gameObject.activeSelf));

            Player.Instance.transform.position = new Vector3(80f, 0f, 80f);
            Engine.Run(0.1f);
            Assert.All(manager.bots, bot => Assert.False(bot.gameObject.activeSelf));

            // ToArray copies the first three bots so the loop does not enumerate the list while
            // they are removed; within 0.1 s the manager refills to maxBots.
            foreach (Bot bot in manager.bots.Take(3).ToArray())
            {
                Object.Destroy(bot.gameObject);
            }
            Engine.Run(0.1f);
            Assert.Equal(manager.maxBots, manager.bots.Count);
        }

        [Fact]
        public void TheFreeModeAdWaitsTenSecondsAfterDamageAndNeverShowsInMissions()
        {
            Session.Start("Game");
            Engine.LoadScene("Game");
            Engine.Frame();
            // Damage arrives at 145 s; the missiontrigger2 ad is still held back 9 s later and has
            // been shown exactly once by 11 s.
            Engine.Run(145f);
            Of<Health>().ApplyDamage(1f, true);
            Engine.Run(9f);
            Assert.DoesNotContain("missiontrigger2", Logged(Ad));
            Engine.Run(2f);
            Assert.Single(Logged(Ad), "missiontrigger2");

            // In missions mode, 160 s of play produce no such ad.
            StartGame(missions: true);
            Engine.Run(160f);
            Assert.DoesNotContain("missiontrigger2", Logged(Ad));
        }

        [Fact]
        public void InfoMessagesReplaceEachOtherAndFadesRunWhilePaused()
        {
            GameManager game = StartGame();
            Text info = game.infoText;
            // The second message replaces the first and restarts its timing: 2.5 s after it the
            // text is still fully opaque, even though 5 s have passed since the first.
            game.ShowInfo("first");
            Engine.Run(2.5f);
            game.ShowInfo("second");
            Engine.Run(2.5f);
            Assert.Equal("second", info.text);
            Assert.Equal(1f, info.color.a);

            Play.Click("btnPause");
            // At a time scale of 0 the fade to black still advances, halfway after 0.5 s of its 1
            // s, while the info text does not fade until play resumes and 1.6 s take it to alpha
            // 0.
            UIController.Instance.FadeTo(Color.black, 1f);
            Engine.Run(0.5f);
            Assert.Equal(0.5f, UIController.Instance.fadeScreen.color.a, 1);
            Engine.Run(5f);
            Assert.Equal(Color.black, UIController.Instance.fadeScreen.color);
            Assert.Equal(1f, info.color.a);
            Play.Click("btnResume");
            Engine.Run(1.6f);
            Assert.Equal(0f, info.color.a);
        }
    }
}
