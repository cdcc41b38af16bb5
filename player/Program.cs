/*
 * Runs the game without a screen by turning text commands into simulated input. Main starts a
 * Session, then passes each non-blank, non-comment line from standard input to Run. Run echoes the
 * line, applies one command through Engine or Input, and then advances one frame; wait, show, quit
 * and unknown commands return before that frame. show prints Engine.Describe followed by Status,
 * which reports stat bars, the player, nearby animals, game and mission state, and the map.
 * Session.Start registers the scene builders by name, and those names are what the first argument
 * and "scene NAME" accept.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityHost;

namespace GamePlayer
{
    // The start: registers the scenes, loads Menu (or the scene named), then reads commands from
    // standard input, one a line, and runs frames between them.
    public static class Program
    {
        /// <summary>
        /// Printed for an unknown command and for any command whose words are missing or fail to
        /// parse.
        /// </summary>
        const string Help = "commands: click NAME [N] | axis NAME VALUE | button NAME | key KEY | keyup KEY | "
            + "mouse down|move|up X Y [OBJECT] | touches [X Y DX DY ...] | slide NAME VALUE | "
            + "orient portrait|landscape | wait SECONDS | scene NAME | show | quit";

        public static void Main(string[] args)
        {
            Engine.Echo = true;
            // The Adman scene's app may follow its name: 2 gets the Mail.ru ad.
            if (args.Length > 1)
            {
                // A non-number here throws FormatException outside any catch, so the program stops
                // before a session starts.
                AdmanScene.AppId = int.Parse(args[1]);
            }
            // The first argument picks the scene, defaulting to Menu. PrefsFile never returns
            // null, so prefs are always read from and kept in a file.
            Session.Start(args.Length > 0 ? args[0] : "Menu", PrefsFile());
            string line;
            // Because of short-circuiting, QuitRequested is checked before reading, so no line is
            // read after quit. The loop also ends when input runs out.
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                // Blank lines and lines whose first non-space character is #, such as "  # note",
                // are skipped entirely: no echo and no frame.
                if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("#"))
                {
                    Run(line);
                }
            }
            // Reached on both quit and end of input. An exception escaping Run skips this save.
            Engine.SavePrefs();
        }

        // Where the prefs are kept between runs: the file GAME_PREFS names, or prefs.txt in an
        // animal-life folder in the user's application-data folder.
        static string PrefsFile()
        {
            string path = Environment.GetEnvironmentVariable("GAME_PREFS");
            // An empty GAME_PREFS counts as unset.
            if (string.IsNullOrEmpty(path))
            {
                path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "animal-life", "prefs.txt");
            }
            return path;
        }

        public static void Run(string line)
        {
            // Runs of spaces and tabs count as one separator, so "click  btn" gives ["click",
            // "btn"]. An empty line gives no words, and w[0] then throws IndexOutOfRangeException,
            // which ends up as help.
            string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            // Echoed before parsing, so the help text for a bad command prints right under it.
            Console.WriteLine("> " + line.Trim());
            try
            {
                switch (w[0])
                {
                    case "click":
                        // The optional third word is parsed as an int and defaults to 0.
                        Engine.Click(w[1], w.Length > 2 ? int.Parse(w[2]) : 0);
                        break;
                    case "axis":
                        Input.SetAxis(w[1], Number(w[2]));
                        break;
                    case "button":
                        Input.PressButton(w[1]);
                        break;
                    case "key":
                        // ignoreCase lets "space" match KeyCode.Space. An unknown key name throws
                        // ArgumentException, which prints help.
                        Input.PressKey(Enum.Parse<KeyCode>(w[1], true));
                        break;
                    case "keyup":
                        Input.ReleaseKey(Enum.Parse<KeyCode>(w[1], true));
                        break;
                    case "mouse":
                        // Coordinates are parsed for every mouse form, so "mouse up" without X and
                        // Y prints help. Any word other than down or up, including move, only sets
                        // mousePosition.
                        Vector2 position = new Vector2(Number(w[2]), Number(w[3]));
                        if (w[1] == "down")
                        {
                            // The optional fifth word names an object for PointerDown; otherwise
                            // null is passed.
                            Engine.PointerDown(position, w.Length > 4 ? w[4] : null);
                        }
                        else if (w[1] == "up")
                        {
                            Engine.PointerUp(position);
                        }
                        else
                        {
                            Input.mousePosition = position;
                        }
                        break;
                    case "touches":
                        // Integer division drops an incomplete group: "touches 1 2 3 4 5" gives (6
                        // - 1) / 4 = 1 touch and ignores the 5. A bare "touches" sets an empty
                        // array. Touch is a struct, so elements are filled in place.
                        Touch[] touches = new Touch[(w.Length - 1) / 4];
                        for (int i = 0; i < touches.Length; i++)
                        {
                            touches[i].position = new Vector2(Number(w[1 + 4 * i]), Number(w[2 + 4 * i]));
                            touches[i].deltaPosition = new Vector2(Number(w[3 + 4 * i]), Number(w[4 + 4 * i]));
                        }
                        Input.SetTouches(touches);
                        break;
                    case "slide":
                        Engine.Slide(w[1], Number(w[2]));
                        break;
                    case "orient":
                        // Any word other than "landscape" gives portrait.
                        Screen.orientation = w[1] == "landscape" ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
                        break;
                    case "wait":
                        Engine.Run(Number(w[1]));
                        // Returns before the closing Engine.Frame, so no extra frame follows the
                        // wait.
                        return;
                    case "scene":
                        Engine.LoadScene(w[1]);
                        break;
                    case "show":
                        foreach (string shown in Engine.Describe())
                        {
                            Console.WriteLine("  " + shown);
                        }
                        foreach (string shown in Status())
                        {
                            Console.WriteLine("  " + shown);
                        }
                        // show runs no frame, so printing state does not advance it.
                        return;
                    case "quit":
                        // Read by Main's loop; no frame is run.
                        Engine.QuitRequested = true;
                        return;
                    default:
                        Console.WriteLine(Help);
                        return;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                // ArgumentNullException and ArgumentOutOfRangeException derive from
                // ArgumentException and are caught too. Any other exception leaves Run and Main.
                Console.WriteLine(Help);
                return;
            }
            // One frame after each input command, so its effect is visible by the next show.
            Engine.Frame();
        }

        // What the bars and the camera show, which has no text on screen.
        static IEnumerable<string> Status()
        {
            foreach (StatBar bar in UnityEngine.Object.FindObjectsOfType<StatBar>())
            {
                // FillAmount 0.456 gives Round(45.6) = 46, printed as "46%".
                yield return bar.name + ": " + Mathf.Round(bar.FillAmount * 100f) + "%";
            }
            Player player = UnityEngine.Object.FindObjectOfType<Player>();
            // Unity's bool test is also false for a destroyed Player.
            if (player)
            {
                yield return "Player at " + player.transform.position + " heading " + Mathf.Round(player.transform.eulerAngles.y) + ", camera at " + Camera.main.transform.position;
                yield return "Player animator: " + player.animator.Parameters();
                // The other animals within the bots' range, switched on or off.
                foreach (GameObject go in Engine.Objects())
                {
                    Animal animal = go.GetComponent<Animal>();
                    // Root active and within maxBotDistance of the player are filters, but the
                    // animal's own activeSelf only sets the enabled/disabled suffix, so
                    // switched-off animals are still listed.
                    if (animal && animal != player && go.transform.root.gameObject.activeSelf
                        && (go.transform.position - player.transform.position).magnitude <= BotManager.Instance.maxBotDistance)
                    {
                        yield return go.name + ": " + animal.side + " at " + go.transform.position + ", health " + animal.GetAbility<Health>().Value + (go.activeSelf ? ", enabled" : ", disabled");
                    }
                }
            }
            // Called even without a player; GameStatus then yields nothing.
            foreach (string shown in GameStatus(player))
            {
                yield return shown;
            }
            foreach (GeckoCharactor gecko in UnityEngine.Object.FindObjectsOfType<GeckoCharactor>())
            {
                // Shows the first Animator found in each gecko's children.
                yield return gecko.name + " animator: " + gecko.GetComponentInChildren<Animator>().Parameters();
            }
        }

        // The Game scene's state, the levels the shop has set on the player's abilities, its skin,
        // the mission, and the map's zoom and scroll when the map is open.
        static IEnumerable<string> GameStatus(Player player)
        {
            LANRIDOR.GameManager game = UnityEngine.Object.FindObjectOfType<LANRIDOR.GameManager>();
            if (!game || !player)
            {
                yield break;
            }
            // Coins appear both live and as saved in "scores". The stars key is built from the
            // current level, so level 3 reads "levelStars3".
            yield return "State " + game.state + ", timeScale " + Time.timeScale + ", coins " + game.scores + " (saved " + PlayerPrefs.GetInt("scores")
                + "), level " + PlayerPrefs.GetInt("levelCurrent") + " stars " + PlayerPrefs.GetInt("levelStars" + PlayerPrefs.GetInt("levelCurrent"))
                + ", fade alpha " + UIController.Instance.fadeScreen.color.a;
            List<string> levels = new List<string>();
            // true includes inactive children, so shops under hidden panels are listed too.
            foreach (AbilitiesShop shop in game.GetComponentsInChildren<AbilitiesShop>(true))
            {
                foreach (UpgradableAbility upgradable in shop.upgradableAbilities)
                {
                    Ability a = upgradable.ability;
                    // The first matching type decides the suffix, and other abilities get none. An
                    // AttackAbility at level 2 with damage 10 shows as "AttackAbility L2 damage
                    // 10".
                    string effect = a is StatAbility stat ? " max " + stat.maxValue : a is AttackAbility attack ? " damage " + attack.damage
                        : a is JumpAbility jump ? " x" + jump.jumpMultiplier : a is InvisibleAbility invisible ? " " + invisible.timeInvisible + " s" : "";
                    levels.Add(a.GetType().Name + " L" + a.level + effect);
                }
            }
            CustomizeAbillity skin = player.GetAbility<CustomizeAbillity>();
            yield return "Abilities: " + string.Join(", ", levels) + "; skin " + skin.selected + " ("
                + skin.startModel.GetComponentInChildren<Renderer>().sharedMaterial.name + ")";
            Mission mission = UnityEngine.Object.FindObjectOfType<Mission>();
            if (mission && MissionManager.Instance.missionMode)
            {
                // currentTask counts from zero, so task index 0 of 3 prints "task 1 of 3".
                yield return "Mission " + mission.name + ": task " + (mission.currentTask + 1) + " of " + mission.tasks.Count + " (" + mission.tasks[mission.currentTask].name
                    + "), saved progress " + PlayerPrefs.GetInt("Mission_" + mission.name + "_progress");
            }
            PinchZoom zoom = UnityEngine.Object.FindObjectOfType<PinchZoom>();
            if (zoom)
            {
                // Invariant culture with two decimals, so a scale of 1.5 prints "1.50" in every
                // locale.
                yield return "Map: zoom " + zoom.transform.localScale.x.ToString("0.00", CultureInfo.InvariantCulture) + ", scroll " + zoom.scrollRect.horizontalNormalizedPosition.ToString("0.00", CultureInfo.InvariantCulture)
                    + ", marks " + game.mapMarksContainer.childCount;
            }
        }

        static float Number(string text)
        {
            // Invariant culture, so "0.5" parses in any locale while "0,5" throws FormatException
            // and prints help.
            return float.Parse(text, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Used by Main to begin the run; each call starts over from Engine.Reset and registers the
    /// scenes again.
    /// </summary>
    public static class Session
    {
        // A fresh run: new prefs and clock (the prefs read from prefsFile and kept there when one is
        // named; in memory only otherwise), the scenes registered, the scene loaded and its first
        // frame run.
        public static void Start(string scene, string prefsFile = null)
        {
            Engine.Reset();
            if (prefsFile != null)
            {
                Engine.UsePrefsFile(prefsFile);
            }
            Engine.RegisterScene("Menu", MenuScene.Build);
            Engine.RegisterScene("Game", GameScene.Build);
            Engine.RegisterScene("TestAds", DemoScenes.BuildTestAds);
            Engine.RegisterScene("Adman", AdmanScene.Build);
            Engine.RegisterScene("Gecko", DemoScenes.BuildGecko);
            Engine.LoadScene(scene);
            Engine.Frame();
        }
    }
}
