/*
 * Drives the Game scene through the UnityHost engine and checks, with xUnit, the player's
 * movement, stats, fights, food, allies, young and humans. Each test calls Start, which opens a
 * new session, runs 0.3 seconds and returns Player.Instance. The helpers then place objects:
 * Spawned wakes an already created clone, Before puts the player 1.2 units in front of a target
 * and runs 0.1 seconds, and Meat, Recruit, Family and Feed are built on these. Input comes from
 * Input axes, Play.Click and pointer events, and time is moved on with Engine.Run and
 * Engine.Frame, so each assert reads state after a known span of simulated time.
 */
using System.Linq;
using GamePlayer;
using LANRIDOR;
using UnityEngine;
using UnityHost;
using Xunit;

namespace GameTests
{
    // The animal's life in the Game scene: JOBS.md 6-14 and the rules they rest on.
    public class LifeTests
    {
        static Player Start()
        {
            Session.Start("Game");
            // The 0.3 seconds let the scene's start-up run before Player.Instance is read.
            Engine.Run(0.3f);
            return Player.Instance;
        }

        // A spawned copy of a prefab, switched on where the test wants it.
        static Bot Spawned(string prefab, Vector3 position, int index = 0)
        {
            // Unity names instantiated copies with a "(Clone)" suffix, so this matches copies of
            // the prefab and not the prefab itself. The index picks the n-th copy in
            // Engine.Objects order, and ElementAt throws if there are fewer copies, so asking for
            // index 1 needs two copies in the scene.
            Bot bot = Engine.Objects().Select(g => g.GetComponent<Bot>()).Where(b => b != null && b.name == prefab + "(Clone)").ElementAt(index);
            bot.gameObject.SetActive(true);
            bot.transform.position = position;
            return bot;
        }

        // Puts the player just before a target, facing it, and lets the trigger see it.
        static void Before(Player player, Component target)
        {
            // Identity rotation faces +z, and the offset puts the player 1.2 units on the -z side
            // of the target, so the target is straight ahead; a target at (0,0,5) puts the player
            // at (0,0,3.8).
            player.transform.position = target.transform.position + new Vector3(0f, 0f, -1.2f);
            player.transform.rotation = Quaternion.identity;
            // The 0.1 seconds let physics report the trigger contact before the caller clicks a
            // context button.
            Engine.Run(0.1f);
        }

        static Food Meat(Vector3 position)
        {
            // Takes the first item of the first item group in GamePrefabs, and the "food" tag lets
            // it be handled like scene food, which the grab and feed tests rely on.
            Food food = Object.Instantiate(GamePrefabs.Instance.items[0].items[0], position, Quaternion.identity).GetComponent<Food>();
            food.tag = "food";
            return food;
        }

        // A female wolf before the player, recruited with the group button.
        static Bot Recruit(Player player)
        {
            // Uses the first FemaleWolf clone, placed at (0,0,5), so a test that needs a second
            // female asks Spawned for index 1.
            Bot female = Spawned("FemaleWolf", new Vector3(0f, 0f, 5f));
            Before(player, female);
            Play.Click("btnGetAlly");
            return female;
        }

        static GameObject Home()
        {
            // First throws when no collider carries the Home tag; the object is returned so that
            // callers can pass its Collider to Before.
            return Object.FindObjectsOfType<Collider>().First(c => c.CompareTag("Home")).gameObject;
        }

        [Fact]
        public void TheJoystickMovesAndTurnsThePlayerTheCameraFollowsSprintAndJumpSpendEndurance()
        {
            Player player = Start();
            Endurance endurance = player.GetAbility<Endurance>();

            // Full forward with half right: after one second the player is 3.2 to 4.1 units out
            // and turned 50 to 62 degrees, and the camera stays 3 to 8 units behind along the
            // player's forward.
            Input.SetAxis("Vertical", 1f);
            Input.SetAxis("Horizontal", 0.5f);
            Engine.Run(1f);
            Assert.InRange(player.transform.position.magnitude, 3.2f, 4.1f);
            Assert.InRange(player.transform.eulerAngles.y, 50f, 62f);
            Assert.InRange(Vector3.Dot(player.transform.position - Camera.main.transform.position, player.transform.forward), 3f, 8f);

            // Holding sprint for a second sets the multiplier to 1.5, spends about 5 endurance
            // (leaving 94 to 96) and widens the field of view past 60.
            Engine.PointerDown(Vector2.zero, "btnSprint");
            Engine.Run(1f);
            Assert.Equal(1.5f, player.GetAbility<MoveAbility>().speedMultiplyer);
            Assert.InRange(endurance.Value, 94f, 96f);
            Assert.True(Camera.main.fieldOfView > 60f);
            Engine.PointerUp(Vector2.zero);
            Input.SetAxis("Vertical", 0f);
            Input.SetAxis("Horizontal", 0f);
            // One frame with the axes at zero lets the release settle before the jump.
            Engine.Frame();

            // The click runs the jump at once, so velocity is read without stepping: 5 up and 3
            // across, one jump trigger, and about 10 more endurance spent, leaving 85 to 86.
            Play.Click("btnJump");
            Vector3 velocity = player.rb.velocity;
            Assert.Equal(5f, velocity.y, 3);
            Assert.Equal(3f, new Vector3(velocity.x, 0f, velocity.z).magnitude, 2);
            Assert.Equal(1, player.animator.TriggerCount("jump"));
            Assert.InRange(endurance.Value, 85f, 86f);
            Play.NoErrors();
        }

        [Fact]
        public void EnduranceAtZeroStopsTheSprintLocksItsButtonAndHalvesTheSpeedUntilItRecovers()
        {
            Player player = Start();
            MoveAbility move = player.GetAbility<MoveAbility>();
            Input.SetAxis("Vertical", 1f);
            Engine.PointerDown(Vector2.zero, "btnSprint");
            // Endurance is set after the sprint has started, so the 0.5 left is drained within the
            // next half second.
            player.GetAbility<Endurance>().Value = 0.5f;

            // At zero the sprint button is locked and the multiplier is halved to 0.5.
            Engine.Run(0.5f);
            Assert.Equal(0f, player.GetAbility<Endurance>().Value);
            Assert.False(player.GetAbility<SprintAbility>().button.interactable);
            Assert.Equal(0.5f, move.speedMultiplyer);

            // Standing still lets endurance come back, and within 3 seconds the multiplier is back
            // at 1 and the button is unlocked.
            Input.SetAxis("Vertical", 0f);
            Engine.Run(3f);
            Assert.Equal(1f, move.speedMultiplyer);
            Assert.True(player.GetAbility<SprintAbility>().button.interactable);
        }

        [Fact]
        public void AttacksKillForCoinsWolvesChaseAndHitAndDeathOpensLoseUntilResurrect()
        {
            Player player = Start();
            Bot rabbit = Spawned("Rabbit", new Vector3(0f, 0f, 5f));
            Before(player, rabbit);

            // Two attacks bring the rabbit to 0 health, pay 25 coins into "scores", log the kill
            // event and show the enemy health bar.
            Play.Click("btnAttack");
            Play.Click("btnAttack");
            Assert.Equal(0f, rabbit.GetAbility<Health>().Value);
            Assert.Equal(25, PlayerPrefs.GetInt("scores"));
            Assert.Contains("[Flurry stand-in] event Animal killed", Engine.Log);
            Assert.True(player.GetAbility<AttackAbility>().enemyHealthBar.gameObject.activeSelf);

            // The wolf starts about 5.8 units from the player, from (3,0,-5) to (0,0,-10), and
            // gets 6 seconds to chase and strike the 4 health left.
            Health health = player.GetAbility<Health>();
            health.Value = 4f;
            player.transform.position = new Vector3(0f, 0f, -10f);
            Bot wolf = Spawned("Wolf", new Vector3(3f, 0f, -5f));
            Engine.Run(6f);
            Assert.True(wolf.GetAbility<AgressiveAbility>().activated);
            // Death sets the Lose state, freezes time with timeScale 0 and switches the move
            // object off.
            Assert.Equal(0f, health.Value);
            Assert.Equal(GameManager.GameState.Lose, GameManager.Instance.state);
            Assert.Equal(0f, Time.timeScale);
            Assert.False(player.GetAbility<MoveAbility>().gameObject.activeSelf);

            // Resurrect restores 100 health at once, and the second after it brings back a field
            // of view of 60 and the Game state.
            Play.Click("btnResurrect");
            Assert.Equal(100f, health.Value);
            Engine.Run(1f);
            Assert.Equal(60f, Camera.main.fieldOfView, 1);
            Assert.True(player.GetAbility<MoveAbility>().gameObject.activeSelf);
            Assert.Equal(GameManager.GameState.Game, GameManager.Instance.state);
        }

        [Theory]
        [InlineData("Wolf", 50, 0)]
        [InlineData("Bear", 100, 1)]
        public void AKillPaysByKindAndABossCountsOnce(string kind, int coins, int bosses)
        {
            Player player = Start();
            // The bear is found by name in the scene instead of as a spawned clone, then activated
            // like the others.
            Bot bot = kind == "Bear" ? GameObject.Find("Bear").GetComponent<Bot>() : Spawned(kind, new Vector3(0f, 0f, 5f));
            bot.gameObject.SetActive(true);
            Before(player, bot);
            // With 1 health a single attack kills, so coins and boss count come from that one
            // kill: 50 and 0 for a wolf, 100 and 1 for the bear.
            bot.GetAbility<Health>().Value = 1f;

            Play.Click("btnAttack");

            Assert.Equal(coins, PlayerPrefs.GetInt("scores"));
            Assert.Equal(bosses, PlayerPrefs.GetInt("bossCount"));
        }

        [Fact]
        public void AWolfGivesUpOnADistantOrInvisiblePlayerAndAHurtBoarTurnsAggressive()
        {
            Player player = Start();
            // The wolf spawns close enough to turn aggressive within 1.1 seconds, and moving the
            // player to (0,0,-20), about 26 units away, ends the chase within the next 1.1
            // seconds.
            Bot wolf = Spawned("Wolf", new Vector3(3f, 0f, 6f));
            Engine.Run(1.1f);
            Assert.True(wolf.GetAbility<AgressiveAbility>().activated);
            player.transform.position = new Vector3(0f, 0f, -20f);
            Engine.Run(1.1f);
            Assert.False(wolf.GetAbility<AgressiveAbility>().activated);

            player.transform.position = Vector3.zero;
            // Back at the origin but invisible, the player is not chased during 2 seconds.
            Play.Click("btnInvisible");
            Engine.Run(2f);
            Assert.False(wolf.GetAbility<AgressiveAbility>().activated);

            // An unhurt boar stays non-aggressive, and 5 damage makes it aggressive and ends its
            // peaceful ability.
            Bot boar = Spawned("Boar", new Vector3(-3f, 0f, 5f));
            Engine.Run(1f);
            Assert.False(boar.GetAbility<AgressiveAbility>().active);
            boar.GetAbility<Health>().ApplyDamage(5f, true);
            Engine.Run(1f);
            Assert.True(boar.GetAbility<AgressiveAbility>().active);
            Assert.False(boar.GetAbility<PeacefulAbility>().active);
        }

        [Fact]
        public void SuperAttackCostsEnduranceDamagesByLevelAndCoolsDown()
        {
            Player player = Start();
            Bot wolf = Spawned("Wolf", new Vector3(0f, 0f, 5f));
            Before(player, wolf);
            // At level 2 one super attack leaves the wolf 5 health and the player 75 endurance,
            // and a second click is refused while the button cools down.
            player.GetAbility<SuperAttackAbility>().level = 2;

            Play.Click("btnSuperAttack");
            Assert.Equal(5f, wolf.GetAbility<Health>().Value);
            Assert.Equal(75f, player.GetAbility<Endurance>().Value, 0);
            Assert.False(Engine.Click("btnSuperAttack"));
        }

        [Fact]
        public void EatingFoodFillsTheBarRaisesHealthAndSatietyAndTheFoodIsReplaced()
        {
            Player player = Start();
            // Infinite food is skipped because it is not used up, and the count taken here must
            // hold again after the eaten food is replaced.
            Food food = Object.FindObjectsOfType<Food>().First(f => f.CompareTag("food") && !f.infinite);
            int count = Object.FindObjectsOfType<Food>().Length;
            player.GetAbility<Health>().Value = 50f;
            player.GetAbility<Satiety>().Value = 40f;
            Before(player, food);

            // After 0.1 seconds eating is under way with the bar shown, and 2 more seconds finish
            // it.
            Play.Click("btnEat");
            Engine.Run(0.1f);
            Assert.True(UIController.Instance.progressBar.gameObject.activeSelf);
            Assert.InRange(food.progress, 0.1f, 0.9f);
            Engine.Run(2f);

            // Unity's overloaded == reports a destroyed object as null, which Assert.Null on the
            // raw reference would not see.
            Assert.True(food == null);
            // Health started at 50 and satiety at 40, so eating added at least 20 and 25.
            Assert.True(player.GetAbility<Health>().Value >= 70f);
            Assert.True(player.GetAbility<Satiety>().Value >= 65f);
            // With the food gone the eat button disappears, and the Food count is back at its
            // starting value.
            Assert.False(Engine.Find("btnEat") != null);
            Assert.Equal(count, Object.FindObjectsOfType<Food>().Length);
        }

        [Fact]
        public void SpecialFoodPaysAndInfiniteFoodStartsOver()
        {
            Player player = Start();
            // Eating the special food pays 200 coins within a second.
            Food special = Object.FindObjectsOfType<Food>().First(f => f.isSpecial);
            Before(player, special);
            Play.Click("btnEat");
            Engine.Run(1f);
            Assert.Equal(200, PlayerPrefs.GetInt("scores"));

            // The infinite bush is 0.5 to 0.8 done after one second. After another second its
            // progress is back at 0, eating has stopped and the bush still exists.
            Food bush = Object.FindObjectsOfType<Food>().First(f => f.infinite);
            Before(player, bush);
            Play.Click("btnEat");
            Engine.Run(1f);
            Assert.InRange(bush.progress, 0.5f, 0.8f);
            Engine.Run(1f);
            Assert.Equal(0f, bush.progress);
            Assert.False(player.GetAbility<EatAbility>().isEating);
            Assert.True(bush != null);
        }

        [Fact]
        public void ADeadEnemyInReachBecomesFood()
        {
            Player player = Start();
            Bot rabbit = Spawned("Rabbit", new Vector3(0f, 0f, 5f));
            Before(player, rabbit);

            // One frame after the kill the rabbit is tagged as food, the eat ability targets its
            // Food component, and the eat button shows because the player already stands before
            // it.
            rabbit.GetAbility<Health>().ApplyDamage(100f);
            Engine.Frame();

            Assert.Equal("food", rabbit.tag);
            Assert.Same(rabbit.GetComponent<Food>(), player.GetAbility<EatAbility>().food);
            Assert.NotNull(Engine.Find("btnEat"));
        }

        [Fact]
        public void HungerHurtsTirednessForcesSleepAndSleepingAtADenRestores()
        {
            Player player = Start();
            Health health = player.GetAbility<Health>();
            // With satiety at 0, health ends between 98.9 and 99.1 after one second.
            player.GetAbility<Satiety>().Value = 0f;
            Engine.Run(1f);
            Assert.InRange(health.Value, 98.9f, 99.1f);
            player.GetAbility<Satiety>().Value = 100f;

            // Sleepiness at 5 forces sleep within 2 seconds: time freezes and moving is switched
            // off. Six seconds later time runs again, sleepiness is above 30 and health is at its
            // maximum.
            player.GetAbility<Sleepinness>().Value = 5f;
            Engine.Run(2f);
            Assert.Equal(0f, Time.timeScale);
            Assert.False(player.GetAbility<MoveAbility>().gameObject.activeSelf);
            Engine.Run(6f);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(player.GetAbility<Sleepinness>().Value > 30f);
            Assert.Equal(health.maxValue, health.Value);
            Assert.True(player.GetAbility<MoveAbility>().gameObject.activeSelf);

            // Choosing to sleep at the den fades the screen fully within a second. Seven seconds
            // later health has gone from 20 to 100 and sleepiness is 99 or more, and both kinds of
            // sleep are logged as events.
            health.Value = 20f;
            Before(player, Home().GetComponent<Collider>());
            Play.Click("btnSleep");
            Engine.Run(1f);
            Assert.Equal(1f, UIController.Instance.fadeScreen.color.a);
            Engine.Run(7f);
            Assert.Equal(100f, health.Value);
            Assert.InRange(player.GetAbility<Sleepinness>().Value, 99f, 100f);
            Assert.Contains("[Flurry stand-in] event Forced sleep", Engine.Log);
            Assert.Contains("[Flurry stand-in] event Sleep", Engine.Log);
        }

        [Fact]
        public void HowlRefillsEnduranceDelaysMovingAndCoolsDownByLevel()
        {
            Player player = Start();
            // At level 2 a howl refills endurance from 10 to 100, holds moving for about 3
            // seconds, fires one howl trigger and starts a 50-second cooldown that refuses a
            // second click.
            player.GetAbility<HowlAbility>().level = 2;
            player.GetAbility<Endurance>().Value = 10f;

            Play.Click("btnHowl");

            Assert.Equal(100f, player.GetAbility<Endurance>().Value);
            Assert.InRange(player.GetAbility<MoveAbility>().delay, 2.9f, 3f);
            Assert.Equal(1, player.animator.TriggerCount("howl"));
            Assert.Equal(50f, Engine.Find("btnHowl/Cooldown").GetComponent<btnCd>().duration, 3);
            Assert.False(Engine.Click("btnHowl"));
        }

        [Fact]
        public void InvisibilityEndsWithTheSelectedSkinBack()
        {
            Player player = Start();
            CustomizeAbillity customize = player.GetAbility<CustomizeAbillity>();
            // Skin 1 is selected first so that the test can check it comes back after the
            // invisible material.
            customize.customizable[1].bought = true;
            customize.SetCustom(1);
            Renderer body = player.GetAbility<InvisibleAbility>().startModel.GetComponent<Renderer>();

            // The invisible material is applied at once. After 21 seconds invisibility has ended,
            // skin 1's material is back and the selection is still saved as 1.
            Play.Click("btnInvisible");
            Assert.Equal("Invisible", body.sharedMaterial.name);
            Engine.Run(21f);

            Assert.False(player.GetAbility<InvisibleAbility>().activeInvisible);
            Assert.Same(customize.customizable[1].material, body.sharedMaterial);
            Assert.Equal(1, PlayerPrefs.GetInt("Customizable_CustomizeAbillity_selected"));
        }

        [Fact]
        public void GrabbedFoodIsCarriedInTheMouthAndDroppedSolidOnTheGround()
        {
            Player player = Start();
            // The meat is put 1.2 units ahead, in reach without a Before call, and the 0.1 seconds
            // let its trigger register.
            Food food = Meat(new Vector3(0f, 0f, 1.2f));
            Engine.Run(0.1f);

            // Grabbing parents the meat to the mouth, turns its collider into a trigger and
            // switches attacking off while it is carried.
            Play.Click("btnGrab");
            Assert.Same(player.GetComponent<Player>().GetAbility<MoveAbility>().mouth, food.transform.parent);
            Assert.True(food.mainCollader.isTrigger);
            Assert.False(player.GetAbility<AttackAbility>().active);

            // The second click drops the meat at the new place: unparented, solid again and at
            // height 0.2, with attack coming back one frame later.
            player.transform.position = new Vector3(4f, 0f, 0f);
            Engine.Run(0.1f);
            Play.Click("btnGrab");
            Assert.Null(food.transform.parent);
            Assert.False(food.mainCollader.isTrigger);
            Assert.Equal(0.2f, food.transform.position.y, 3);
            Engine.Frame();
            Assert.True(player.GetAbility<AttackAbility>().active);
        }

        [Fact]
        public void FoodBiggerThanTheAnimalIsNotGrabbed()
        {
            Player player = Start();
            // The infinite food is too big to carry, so only eating is offered.
            Before(player, Object.FindObjectsOfType<Food>().First(f => f.infinite));

            Assert.Null(Engine.Find("btnGrab"));
            Assert.NotNull(Engine.Find("btnEat"));
        }

        [Fact]
        public void AnAllyIsRecruitedUpToTheGroupCapFollowsAndComesBackNextLoad()
        {
            Player player = Start();
            // Recruiting makes the female an ally, takes her out of the bot manager's list, counts
            // her in alliesCount and logs the event.
            Bot female = Recruit(player);
            Assert.True(female.GetAbility<AllyAbility>().isAlly);
            Assert.DoesNotContain(female, BotManager.Instance.bots);
            Assert.Equal(1, PlayerPrefs.GetInt("alliesCount"));
            Assert.Contains("[Flurry stand-in] event New ally", Engine.Log);

            // At level 0 the group holds one ally, so a second recruit is refused with the upgrade
            // message.
            Bot second = Spawned("FemaleWolf", new Vector3(1f, 0f, 5f), 1);
            Engine.Run(0.1f);
            Play.Click("btnGetAlly");
            Assert.False(second.GetAbility<AllyAbility>().isAlly);
            Assert.Equal("Upgrade your group ability in shop to get more animals!", GameManager.Instance.infoText.text);
            // After the level is raised, another ally prefab is created near the player and then
            // moved 20 units off, and the next click recruits the second female.
            player.GetAbility<GetAllysAbility>().level = 1;
            GameObject third = Object.Instantiate(GamePrefabs.Instance.allys[0], new Vector3(-1f, 0f, 5f), Quaternion.identity);
            Engine.Run(0.1f);
            third.transform.position = new Vector3(-20f, 0f, 0f);
            Engine.Run(0.1f);
            Play.Click("btnGetAlly");
            Assert.True(second.GetAbility<AllyAbility>().isAlly);

            // When the player moves 8 units, the first ally follows to within 3 units in 5
            // seconds, and reloading the scene brings back both allies.
            player.transform.position = new Vector3(8f, 0f, 0f);
            Engine.Run(5f);
            Assert.True((female.transform.position - player.transform.position).magnitude < 3f);

            Engine.LoadScene("Game");
            Engine.Run(0.5f);
            Assert.Equal(2, Player.Instance.GetAbility<GetAllysAbility>().allies.Count);
        }

        [Fact]
        public void AnAllyDefendsThePlayerFromAnAttacker()
        {
            Player player = Start();
            Bot female = Recruit(player);
            // A wolf near the player gets 8 seconds, and the only check is that its health dropped
            // below maximum.
            Bot wolf = Spawned("Wolf", new Vector3(2f, 0f, 8f));

            Engine.Run(8f);

            Assert.True(wolf.GetAbility<Health>().Value < wolf.GetAbility<Health>().maxValue);
        }

        static MakeChildAbility Family(Player player)
        {
            // Recruits a female, goes to the den and asks for a child, then gives 8 seconds for
            // the egg to appear.
            Bot female = Recruit(player);
            Before(player, Home().GetComponent<Collider>());
            Play.Click("btnMakeChild");
            Engine.Run(8f);
            return player.GetAbility<MakeChildAbility>();
        }

        static void Feed(Player player)
        {
            // Meat is made 1 unit ahead and picked up and dropped at once with two grab clicks,
            // which the young tests count as one feed.
            Meat(player.transform.position + new Vector3(0f, 0f, 1f));
            Engine.Run(0.1f);
            Play.Click("btnGrab");
            Play.Click("btnGrab");
        }

        [Fact]
        public void AFemaleAtADenLaysAnEggThreeFeedsHatchItAndFiveGrowTheYoung()
        {
            Player player = Start();
            MakeChildAbility family = Family(player);
            // One young exists with its model hidden before hatching, and the birth pays 100 coins
            // and logs its event.
            ChildAbility[] young = Object.FindObjectsOfType<ChildAbility>();
            Assert.Single(young);
            Assert.False(young[0].startModel.activeSelf);
            Assert.Equal(100, PlayerPrefs.GetInt("scores"));
            Assert.Contains("[Flurry stand-in] event Chidren born", Engine.Log);

            // Three feeds and 8 seconds show the model. Two more feeds, five in all, reset
            // feedTimes to 0, save one grown young with its position string and double its scale.
            for (int i = 0; i < 3; i++)
            {
                Feed(player);
            }
            Engine.Run(8f);
            Assert.True(young[0].startModel.activeSelf);

            Feed(player);
            Feed(player);
            Assert.Equal(0, family.feedTimes);
            Assert.Equal(1, PlayerPrefs.GetInt("grownChildsCount"));
            Assert.Equal(young[0].animal.transform.position.ToString(), PlayerPrefs.GetString("grownChild_0"));
            Assert.Equal(Vector3.one * 2f, young[0].animal.transform.localScale);

            // After a reload exactly one Cub clone at scale 2 is rebuilt, and recruiting it logs
            // the event and clears the saved count.
            Engine.LoadScene("Game");
            Engine.Run(0.5f);
            Bot[] grown = Object.FindObjectsOfType<Bot>().Where(b => b.name == "Cub(Clone)" && b.transform.localScale == Vector3.one * 2f).ToArray();
            Assert.Single(grown);
            Before(Player.Instance, grown[0]);
            Play.Click("btnGetAlly");
            Assert.Contains("[Flurry stand-in] event Child is in group", Engine.Log);
            Assert.Equal(0, PlayerPrefs.GetInt("grownChildsCount"));
        }

        [Fact]
        public void OnlyAnActiveGrownFemaleBecomesTheMother()
        {
            Player player = Start();
            // The second female is recruited after the group level is raised, and is then
            // deactivated with herself as the key.
            Bot first = Recruit(player);
            player.GetAbility<GetAllysAbility>().level = 1;
            Bot second = Spawned("FemaleWolf", new Vector3(3f, 0f, 5f), 1);
            Before(player, second);
            Play.Click("btnGetAlly");
            second.GetAbility<AllyAbility>().AddDeactivator(second);

            // After the den and 8 seconds, the allies list holds only the deactivated second
            // female, so the active first one is the one that left it.
            Before(player, Home().GetComponent<Collider>());
            Play.Click("btnMakeChild");
            Engine.Run(8f);

            Assert.Equal(new[] { second.GetAbility<AllyAbility>() }, player.GetAbility<GetAllysAbility>().allies);
        }

        [Fact]
        public void UnfedYoungStarveAfterTwoMinutes()
        {
            Player player = Start();
            Family(player);

            // Young left unfed for 121 seconds, just over two minutes, are all gone, with the info
            // message shown and the event logged.
            Engine.Run(121f);

            Assert.Empty(Object.FindObjectsOfType<ChildAbility>());
            Assert.Equal("All your childs starved to death.", GameManager.Instance.infoText.text);
            Assert.Contains("[Flurry stand-in] event Chidren died", Engine.Log);
        }

        [Fact]
        public void AHumanWhoWalksOffDuringTheSaveEndsItWithNoOneSaved()
        {
            Player player = Start();
            Human human = Object.FindObjectOfType<Human>();
            Before(player, human);

            // One second into the save the human is moved 20 units off. Five seconds later it
            // still exists and the player can move again.
            Play.Click("btnSaveHuman");
            Engine.Run(1f);
            human.transform.position += new Vector3(20f, 0f, 0f);
            Engine.Run(5f);

            Assert.True(human != null);
            Assert.True(player.GetAbility<MoveAbility>().gameObject.activeSelf);
            Play.NoErrors();
        }

        [Fact]
        public void AHumanInReachIsSavedWithAHowl()
        {
            Player player = Start();
            Human human = Object.FindObjectOfType<Human>();
            Before(player, human);

            // With the human in reach, the save holds the player for 3 seconds with one howl
            // trigger, and 3 more seconds remove the human and give moving back.
            Play.Click("btnSaveHuman");
            Engine.Run(3f);
            Assert.False(player.GetAbility<MoveAbility>().gameObject.activeSelf);
            Assert.Equal(1, player.animator.TriggerCount("howl"));
            Engine.Run(3f);

            Assert.True(human == null);
            Assert.True(player.GetAbility<MoveAbility>().gameObject.activeSelf);
        }

        [Fact]
        public void StatsClampAndCrossTheirLowMarkOnceEachWay()
        {
            Player player = Start();
            Endurance endurance = player.GetAbility<Endurance>();
            MoveAbility move = player.GetAbility<MoveAbility>();

            // A value of 150 is clamped to the 100 maximum.
            endurance.Value = 150f;
            Assert.Equal(100f, endurance.Value);
            // Going down from 10 to 5 halves the speed, and going up from 30 to 40 restores it;
            // the bar fill of 0.4 is 40 out of 100.
            endurance.Value = 10f;
            endurance.Value = 5f;
            Assert.Equal(0.5f, move.speedMultiplyer);
            endurance.Value = 30f;
            endurance.Value = 40f;
            Assert.Equal(1f, move.speedMultiplyer);
            Assert.Equal(0.4f, endurance.statBar.FillAmount, 3);
        }

        [Fact]
        public void DeactivatorsAndActivatorsAreCountedOnceAndDestroyedOnesDrop()
        {
            Player player = Start();
            EatAbility eat = player.GetAbility<EatAbility>();
            GameObject key = new GameObject("key");

            // Adding the same key twice leaves a single entry, so one removal returns true and
            // empties the list.
            eat.AddDeactivator(key);
            eat.AddDeactivator(key);
            Assert.True(eat.RemoveDeactivator(key));
            Assert.Empty(eat.deactivators);

            eat.AddActivator(key);
            Assert.True(eat.gameObject.activeSelf);
            // Destroy takes effect at the end of the frame, so two frames pass before the checks.
            // The destroyed activator then leaves the eat ability switched off and its button
            // gone.
            Object.Destroy(key);
            Engine.Frame();
            Engine.Frame();
            Assert.False(eat.gameObject.activeSelf);
            Assert.Null(Engine.Find("btnEat"));
        }
    }
}
