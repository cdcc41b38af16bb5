/*
 * Builds the whole game scene from code in a fixed order. The player comes first, because the
 * camera follows it and the HUD and shop bind to its abilities; the camera comes before the
 * canvas, because GameManager reads its AudioListener; the canvas comes before the managers.
 * Creatures and props come from shared helpers that stack components and paint them with materials
 * cached by name. Spawnable templates go under an inactive prefab root and are listed in
 * GamePrefabs. Make helpers bind buttons and fields by string name, so those strings must match
 * the target members.
 */
using System.Collections.Generic;
using LANRIDOR;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityHost;

namespace GamePlayer
{
    // Scene 1: the world (ground, spawn points, homes), the player with every ability on its own
    // child, the prefabs the game spawns (kept under an inactive root), the managers, and the
    // canvas with a panel for each game state. Buttons call what their names say.
    public static class GameScene
    {
        /// <summary>
        /// Layer indices used through shifts: 1 &lt;&lt; Ground is 256 and 1 &lt;&lt; Obstacle is
        /// 512. The ground and the rock are put on these layers so the player's move and grab masks
        /// can hit them.
        /// </summary>
        public const int Ground = 8;
        public const int Obstacle = 9;
        /// <summary>
        /// Index 2 is Unity's built-in Ignore Raycast layer, so raycasts that use the default mask
        /// skip the trigger spheres placed on it.
        /// </summary>
        const int IgnoreRaycast = 2;

        /// <summary>
        /// Paint returns the same Material for a repeated name, so every object painted under one
        /// name shares it.
        /// </summary>
        static readonly Dictionary<string, Material> materials = new Dictionary<string, Material>();
        /// <summary>
        /// Unlike the material cache, Build never resets this field, so it keeps the object made on
        /// the first build.
        /// </summary>
        static GameObject ambientSound;

        public static void Build()
        {
            // Clearing the cache makes each build create fresh materials instead of reusing ones
            // from an earlier build.
            materials.Clear();
            Player player = BuildPlayer();
            // BuildWorld and BuildManagers parent their templates here. The world's fixed objects
            // (ground, rock, berry bush) are placed at the scene root instead.
            GameObject prefabs = Engine.PrefabRoot("Prefabs");
            GamePrefabs gamePrefabs = BuildWorld(prefabs.transform);
            Camera camera = BuildCamera(player);
            // Sprint needs the camera, which exists only after BuildCamera, so this link is made
            // here rather than in BuildPlayer.
            Of<SprintAbility>(player).cam = camera;
            GameManager game = BuildCanvas(player, camera);
            BuildManagers(prefabs.transform, game);
        }

        // ---- animals ------------------------------------------------------------------------

        static Material Paint(string name, Color color)
        {
            Material material;
            // A repeated name returns the cached material and ignores the new color. For example,
            // Skin(0, Paint("Player", ...)) gets the very material the player's body got in
            // Creature.
            if (!materials.TryGetValue(name, out material))
            {
                material = new Material((Shader)null) { name = name, color = color };
                materials[name] = material;
            }
            return material;
        }

        /// <summary>
        /// Builds an animal in a fixed layout. The root holds the Animal component, a Rigidbody and
        /// a sphere collider raised half a unit. A Model child holds the Animator and a Body
        /// renderer. An empty Abilities child receives every ability. The body material is named
        /// after the creature, so creatures sharing a name share one material.
        /// </summary>
        static T Creature<T>(string name, Transform parent, Animal.Side side, string tag, Vector3 position, Vector3 size, Color color) where T : Animal
        {
            GameObject go = Make.Node(name, parent);
            go.tag = tag;
            go.transform.localPosition = position;
            T animal = go.AddComponent<T>();
            animal.side = side;
            // FreezeRotation keeps physics contacts from rotating the body.
            go.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
            SphereCollider body = go.AddComponent<SphereCollider>();
            body.center = new Vector3(0f, 0.5f, 0f);
            GameObject model = Make.Node("Model", go.transform);
            model.AddComponent<Animator>();
            MeshRenderer renderer = Make.Add<MeshRenderer>("Body", model.transform);
            renderer.meshSize = size;
            renderer.sharedMaterial = Paint(name, color);
            // Ability<T> looks this child up by the name Abilities, so the two names must stay
            // equal.
            Make.Node("Abilities", go.transform);
            return animal;
        }

        // Abilities are looked up on the built object: GetAbility needs the animal awake.
        static T Of<T>(Animal animal) where T : Ability
        {
            // The true argument includes inactive children, and the first match in hierarchy order
            // is returned, so each ability type is expected once per animal.
            return animal.GetComponentInChildren<T>(true);
        }

        static T Ability<T>(Animal animal, string name) where T : Ability
        {
            return Make.Add<T>(name, animal.transform.Find("Abilities"));
        }

        static T Passive<T>(Animal animal, string name, PassiveAbility.RefreshType type, float refreshTime = 0f) where T : PassiveAbility
        {
            T ability = Ability<T>(animal, name);
            ability.type = type;
            // Only callers using TimedDelay pass a refreshTime: 1 s for aggression, 4 s for peace,
            // 0.25 s for ally, 0.5 s for neutral and 3 s for child. All others keep the default 0.
            ability.refreshTime = refreshTime;
            return ability;
        }

        static PlayerTriggerCollider Trigger(Animal animal, string name, float radius)
        {
            PlayerTriggerCollider trigger = Make.Add<PlayerTriggerCollider>(name, animal.transform);
            trigger.gameObject.layer = IgnoreRaycast;
            SphereCollider sphere = trigger.gameObject.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.radius = radius;
            // The sphere is raised half a unit and pushed half a unit forward, so it covers the
            // space just ahead of the animal. Its radius is 1.5 for the player and 0.9 for bots.
            sphere.center = new Vector3(0f, 0.5f, 0.5f);
            return trigger;
        }

        // The body every bot shares: it moves, finds its way, has health and attacks.
        static T Bot<T>(string name, Transform parent, Animal.Side side, string tag, float health, float damage, Color color, Vector3 size) where T : Bot
        {
            T bot = Creature<T>(name, parent, side, tag, Vector3.zero, size, color);
            MoveAbility move = Passive<MoveAbility>(bot, "Move", PassiveAbility.RefreshType.Update);
            move.moveSpeed = 2.5f;
            // Bots get only the obstacle mask; the ground mask and rotateToGround are set for the
            // player alone.
            move.moveRaycastMask = 1 << Obstacle;
            move.rotateSpeed = 180f;
            Passive<PathFindAbility>(bot, "PathFind", PassiveAbility.RefreshType.Update);
            // Bot health uses RefreshType.None, unlike the player's stats, which Stat always
            // builds with Update.
            Passive<Health>(bot, "Health", PassiveAbility.RefreshType.None).maxValue = health;
            AttackAbility attack = Ability<AttackAbility>(bot, "Attack");
            // This trigger is also the sensor for Aggressive, Ally and Child, which fetch it back
            // through Of<AttackAbility>. Those abilities must therefore be added after Bot
            // returns.
            attack.trigger = Trigger(bot, "AttackTrigger", 0.9f);
            attack.damage = damage;
            return bot;
        }

        static Bot Aggressive(string name, Transform parent, float health, float damage, Color color, Vector3 size)
        {
            Bot bot = Bot<Bot>(name, parent, Animal.Side.Enemie, "Untagged", health, damage, color, size);
            AgressiveAbility agressive = Passive<AgressiveAbility>(bot, "Agressive", PassiveAbility.RefreshType.TimedDelay, 1f);
            agressive.triggerCollider = Of<AttackAbility>(bot).trigger;
            agressive.agressiveRadius = 8f;
            agressive.letItGoRadius = 16f;
            return bot;
        }

        static PeacefulAbility Peaceful(Bot bot)
        {
            return Passive<PeacefulAbility>(bot, "Peaceful", PassiveAbility.RefreshType.TimedDelay, 4f);
        }

        static AllyAbility Ally(Bot bot)
        {
            AllyAbility ally = Passive<AllyAbility>(bot, "Ally", PassiveAbility.RefreshType.TimedDelay, 0.25f);
            ally.triggerCollider = Of<AttackAbility>(bot).trigger;
            ally.allyDefenseRadius = 8f;
            // 1 << 0 is 1, the mask of layer 0, Unity's Default layer.
            ally.allyDefenseMask = 1 << 0;
            return ally;
        }

        static Player BuildPlayer()
        {
            // The player is on the Ally side, tagged Player, with a 1 by 1 by 2 body and a grey
            // material named Player, which the first skin reuses.
            Player player = Creature<Player>("Player", null, Animal.Side.Ally, "Player", Vector3.zero, new Vector3(1f, 1f, 2f), new Color(0.5f, 0.5f, 0.5f));
            player.gameObject.AddComponent<AudioSource>();
            Transform model = player.transform.Find("Model");
            // The mouth sits 0.5 up and 0.8 forward; MoveAbility and GrabAbility both receive this
            // transform.
            Transform mouth = Make.Node("Mouth", player.transform).transform;
            mouth.localPosition = new Vector3(0f, 0.5f, 0.8f);
            // This one trigger of radius 1.5 serves Attack, SuperAttack, Eat, Sleep, Grab,
            // GetAllys, MakeChild, SaveHuman and Predator alike.
            PlayerTriggerCollider trigger = Trigger(player, "Trigger", 1.5f);

            MoveAbility move = Passive<MoveAbility>(player, "Move", PassiveAbility.RefreshType.Update);
            move.moveSpeed = 4f;
            move.rotateSpeed = 120f;
            move.rotateToGround = true;
            // The ground mask is 256 and the obstacle mask 512, matching the layers given to the
            // Ground and Rock objects in BuildWorld.
            move.layerMask = 1 << Ground;
            move.ObstakleLayerMask = 1 << Obstacle;
            move.moveRaycastMask = 1 << Obstacle;
            move.mouth = mouth;

            // Health and Endurance get six per-level values, 100 to 200 in steps of 20; Satiety
            // and Sleepinness get only a max of 100.
            Stat<Health>(player, "Health", 100f).perLevelStats = new[] { 100, 120, 140, 160, 180, 200 };
            Stat<Satiety>(player, "Satiety", 100f);
            Stat<Sleepinness>(player, "Sleepinness", 100f);
            Endurance endurance = Stat<Endurance>(player, "Endurance", 100f);
            endurance.perLevelStats = new[] { 100, 120, 140, 160, 180, 200 };
            endurance.lowValue = 20f;

            AttackAbility attack = Ability<AttackAbility>(player, "Attack");
            attack.trigger = trigger;
            // Damage per level runs from 10 to 35 in steps of 5, six entries like the other
            // per-level arrays.
            attack.perLevelDamage = new[] { 10f, 15f, 20f, 25f, 30f, 35f };
            // The super attack turns itself on from its own Update, so it must keep running.
            SuperAttackAbility superAttack = Ability<SuperAttackAbility>(player, "SuperAttack");
            superAttack.triggerCollider = trigger;
            superAttack.disableAbilityItself = false;
            EatAbility eat = Ability<EatAbility>(player, "Eat");
            eat.trigger = trigger;
            eat.eatSpeed = 2f;
            Ability<SleepAbility>(player, "Sleep").triggerCollider = trigger;
            // Nothing activates the howl: its button stays usable and only its cooldown locks it.
            HowlAbility howl = Ability<HowlAbility>(player, "Howl");
            howl.disableAbilityItself = false;
            howl.disableButtonOnDeactivate = false;
            howl.changeInteractableValue = false;
            InvisibleAbility invisible = Ability<InvisibleAbility>(player, "Invisible");
            // Invisibility starts from the Body renderer rather than the whole Model, and its only
            // material is white at alpha 0.2.
            invisible.startModel = model.Find("Body").gameObject;
            invisible.materials = new[] { Paint("Invisible", new Color(1f, 1f, 1f, 0.2f)) };
            invisible.perLevelUpdateTime = new[] { 20f, 25f, 30f, 35f, 40f, 45f };
            SprintAbility sprint = Passive<SprintAbility>(player, "Sprint", PassiveAbility.RefreshType.Update);
            // Sprint multipliers climb from 1.5 to 2 in steps of 0.1 over six levels; jump
            // multipliers climb from 1 to 2 in steps of 0.2.
            sprint.perLevelSpeedMultipliers = new[] { 1.5f, 1.6f, 1.7f, 1.8f, 1.9f, 2f };
            Ability<JumpAbility>(player, "Jump").perLevelMultiplier = new[] { 1f, 1.2f, 1.4f, 1.6f, 1.8f, 2f };
            GrabAbility grab = Ability<GrabAbility>(player, "Grab");
            grab.triggerCollider = trigger;
            grab.mouth = mouth;
            grab.layerMask = 1 << Ground;
            grab.grabSprite = Make.Sprite("grab");
            grab.releaseSprite = Make.Sprite("release");
            grab.feedSprite = Make.Sprite("feed");
            Ability<GetAllysAbility>(player, "GetAllys").triggerCollider = trigger;
            MakeChildAbility makeChild = Ability<MakeChildAbility>(player, "MakeChild");
            makeChild.triggerCollider = trigger;
            // Passing false creates this camera node inactive, the same way the hidden panels are
            // created.
            makeChild.effectCamera = Make.Node("ChildCamera", player.transform, false);
            Ability<SaveHumanAbility>(player, "SaveHuman").trigger = trigger;
            Passive<PredatorAbility>(player, "Predator", PassiveAbility.RefreshType.Update).triggerCollider = trigger;

            CustomizeAbillity customize = Ability<CustomizeAbillity>(player, "Customize");
            // Customize works on the whole Model object, while Invisible above works on Body only.
            customize.startModel = model.gameObject;
            // Prices are 0, 200 and 500. The free skin is the cached Player material, the one the
            // body already wears.
            customize.customizable = new[]
            {
                Skin(0, Paint("Player", new Color(0.5f, 0.5f, 0.5f))),
                Skin(200, Paint("BlackWolf", Color.black)),
                Skin(500, Paint("WhiteWolf", Color.white))
            };
            return player;
        }

        static T Stat<T>(Animal animal, string name, float max) where T : StatAbility
        {
            // Every stat refreshes on Update. Only maxValue is set here; callers add per-level
            // tables where they need them.
            T stat = Passive<T>(animal, name, PassiveAbility.RefreshType.Update);
            stat.maxValue = max;
            return stat;
        }

        static Customizable Skin(int price, Material material)
        {
            // With changeMaterial true and changeByInstantiating false, each skin is just a
            // material and no model is spawned.
            return new Customizable { price = price, changeMaterial = true, material = material, changeByInstantiating = false };
        }

        // ---- world and prefabs ----------------------------------------------------------------

        static Transform Points(string name, params Vector3[] positions)
        {
            // Creates a container with one child per position, named by suffixing the index: eight
            // positions give FoodPoints0 to FoodPoints7. These children are the spawn points later
            // read through Childs().
            Transform container = Make.Node(name, null).transform;
            for (int i = 0; i < positions.Length; i++)
            {
                Make.Node(name + i, container).transform.localPosition = positions[i];
            }
            return container;
        }

        static Vector3[] Circle(float radius, int count, float angle = 0f)
        {
            Vector3[] positions = new Vector3[count];
            for (int i = 0; i < count; i++)
            {
                // Angles are evenly spaced, in radians, starting from the offset. Circle(7, 8)
                // puts point 0 at (7, 0, 0) and point 2 at about (0, 0, 7). Circle(14, 3, 1f)
                // starts at about (7.56, 0, 11.78). A count of 0 returns an empty array.
                float a = angle + i * 2f * Mathf.PI / count;
                positions[i] = new Vector3(Mathf.Cos(a) * radius, 0f, Mathf.Sin(a) * radius);
            }
            return positions;
        }

        static GameObject Thing(string name, Transform parent, string tag, Vector3 size, Color color, bool trigger = false)
        {
            GameObject go = Make.Node(name, parent);
            go.tag = tag;
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = size;
            // The box is raised by half its height so it rests on the pivot. Ground is 1 high and
            // moved to y = -1, so it spans -1 to 0 and its top sits at y = 0, where the creatures
            // start.
            box.center = new Vector3(0f, size.y / 2f, 0f);
            box.isTrigger = trigger;
            MeshRenderer renderer = go.AddComponent<MeshRenderer>();
            renderer.meshSize = size;
            renderer.sharedMaterial = Paint(name, color);
            return go;
        }

        static Food Meat(string name, Transform parent, Color color, bool special)
        {
            // The tag matches that of its GameItem entry in BuildWorld: food for Meat, specialFood
            // for GoldenMeat.
            GameObject go = Thing(name, parent, special ? "specialFood" : "food", new Vector3(0.4f, 0.3f, 0.4f), color);
            // A kinematic body is not moved by physics, so food stays where it is spawned.
            go.AddComponent<Rigidbody>().isKinematic = true;
            Food food = go.AddComponent<Food>();
            food.size = 1f;
            food.isSpecial = special;
            return food;
        }

        static GamePrefabs.GameItem Item(string name, string tag, Transform points, int count, params GameObject[] items)
        {
            // A count of 0 means spawnAll with keepCount off; a positive count sets spawnCount and
            // keepCount. Food passes 4 for its 8 points, Homes passes 0 for its 2 points.
            return new GamePrefabs.GameItem { name = name, tag = tag, items = items, pointsContainer = points, spawnAll = count == 0, spawnCount = count, keepCount = count > 0, randomYRotation = true };
        }

        static GamePrefabs BuildWorld(Transform prefabs)
        {
            GameObject ground = Thing("Ground", null, "Untagged", new Vector3(200f, 1f, 200f), new Color(0.3f, 0.6f, 0.2f));
            ground.transform.localPosition = new Vector3(0f, -1f, 0f);
            ground.layer = Ground;
            // The rock is the one object on the Obstacle layer, so it is what the move raycasts of
            // bots and player can hit.
            GameObject rock = Thing("Rock", null, "Untagged", new Vector3(2f, 2f, 2f), Color.gray);
            rock.transform.localPosition = new Vector3(-12f, 0f, 4f);
            rock.layer = Obstacle;

            // The berry bush is a scene object, not a template: infinite, size 3, and present at
            // (-2.5, 0, -2.5) from the start.
            Food bush = Meat("BerryBush", null, new Color(0.6f, 0.1f, 0.4f), false);
            bush.infinite = true;
            bush.size = 3f;
            bush.transform.localPosition = new Vector3(-2.5f, 0f, -2.5f);

            GamePrefabs gamePrefabs = Make.Add<GamePrefabs>("GamePrefabs", null);
            // Meat, GoldenMeat, Den and Human are templates under the prefab root, referenced only
            // through the item list below.
            Food meat = Meat("Meat", prefabs, new Color(0.8f, 0.2f, 0.2f), false);
            Food golden = Meat("GoldenMeat", prefabs, Color.yellow, true);
            GameObject den = Thing("Den", prefabs, "Home", new Vector3(3f, 2f, 3f), new Color(0.4f, 0.3f, 0.2f), true);
            GameObject human = Thing("Human", prefabs, "Untagged", new Vector3(0.5f, 1.8f, 0.5f), new Color(1f, 0.8f, 0.6f));
            human.AddComponent<Human>();
            gamePrefabs.items = new[]
            {
                Item("Food", "food", Points("FoodPoints", Circle(7f, 8)), 4, meat.gameObject),
                Item("SpecialFood", "specialFood", Points("SpecialFoodPoints", Circle(14f, 3, 1f)), 1, golden.gameObject),
                Item("Homes", "Home", Points("HomePoints", new Vector3(0f, 0f, 12f), new Vector3(-14f, 0f, -6f)), 0, den),
                Item("Humans", "", Points("HumanPoints", new Vector3(9f, 0f, -9f), new Vector3(-9f, 0f, 9f)), 1, human)
            };

            Color brown = new Color(0.5f, 0.35f, 0.2f);
            // Rabbit is the one Neutral-side bot. Boar stacks Aggressive, Peaceful and a
            // NeutralAbility on a 0.5 s delay.
            Bot rabbit = Bot<Bot>("Rabbit", prefabs, Animal.Side.Neutral, "Untagged", 20f, 2f, Color.white, new Vector3(0.4f, 0.4f, 0.6f));
            Peaceful(rabbit);
            Bot wolf = Aggressive("Wolf", prefabs, 50f, 5f, Color.gray, new Vector3(0.8f, 0.8f, 1.6f));
            Bot boar = Aggressive("Boar", prefabs, 60f, 8f, brown, new Vector3(0.8f, 0.8f, 1.4f));
            Peaceful(boar);
            Passive<NeutralAbility>(boar, "Neutral", PassiveAbility.RefreshType.TimedDelay, 0.5f);
            Bot bear = Aggressive("Bear", prefabs, 200f, 15f, new Color(0.3f, 0.2f, 0.1f), new Vector3(1.5f, 1.5f, 2.5f));
            // The bear template gets mustLookOnTarget and BossAbility. It is listed as the boss,
            // and one copy is also placed at the first boss spawn below.
            bear.mustLookOnTarget = true;
            Passive<BossAbility>(bear, "Boss", PassiveAbility.RefreshType.None);
            // Ally bots are tagged ally and get both Peaceful and Ally. The cub also gets Child,
            // which receives its attack trigger and its Model object.
            Bot female = Bot<Bot>("FemaleWolf", prefabs, Animal.Side.Ally, "ally", 60f, 6f, new Color(0.7f, 0.7f, 0.7f), new Vector3(0.8f, 0.8f, 1.6f));
            Peaceful(female);
            Ally(female);
            Bot cub = Bot<Bot>("Cub", prefabs, Animal.Side.Ally, "ally", 20f, 1f, new Color(0.7f, 0.7f, 0.7f), new Vector3(0.3f, 0.3f, 0.5f));
            Peaceful(cub);
            Ally(cub);
            ChildAbility child = Passive<ChildAbility>(cub, "Child", PassiveAbility.RefreshType.TimedDelay, 3f);
            child.triggerCollider = Of<AttackAbility>(cub).trigger;
            child.startModel = cub.transform.Find("Model").gameObject;

            // Only rabbit, wolf and boar are ordinary spawns; female is the ally template, bear
            // the boss and cub the child template.
            gamePrefabs.bots = new[] { rabbit.gameObject, wolf.gameObject, boar.gameObject };
            gamePrefabs.allys = new[] { female.gameObject };
            gamePrefabs.bosses = new[] { bear.gameObject };
            gamePrefabs.childBot = cub.gameObject;
            gamePrefabs.makeChildParticles = Make.Node("MakeChildParticles", prefabs);
            gamePrefabs.childGrowUpParticles = Make.Node("GrowUpParticles", prefabs);
            gamePrefabs.egg = Thing("Egg", prefabs, "Untagged", new Vector3(0.3f, 0.4f, 0.3f), Color.white);
            gamePrefabs.mapMark = Make.Node("MapMark", prefabs);
            Make.Add<MeshRenderer>("Mark", gamePrefabs.mapMark.transform).sharedMaterial = Paint("MapMark", Color.red);

            // A boss waits at the first boss spawn point.
            GamePointsManager points = Make.Add<GamePointsManager>("GamePoints", null);
            // Five spawns lie on a 24-unit circle starting at 0.5 radians, so index 0 is at about
            // (21.1, 0, 11.5).
            points.bossSpawns = Points("BossSpawns", Circle(24f, 5, 0.5f)).Childs();
            // The copy is instantiated without a parent, so it sits outside the inactive prefab
            // root, and it is renamed Bear.
            Object.Instantiate(bear.gameObject, points.bossSpawns[0].position, Quaternion.identity).name = "Bear";
            return gamePrefabs;
        }

        static Camera BuildCamera(Player player)
        {
            Camera camera = Make.Add<Camera>("Main Camera", null);
            camera.tag = "MainCamera";
            // BuildCanvas reads this AudioListener back with GetComponent, so it must be added
            // here first.
            camera.gameObject.AddComponent<AudioListener>();
            camera.transform.localPosition = new Vector3(0f, 4f, -7f);
            SmoothFollow follow = camera.gameObject.AddComponent<SmoothFollow>();
            follow.target = player.transform;
            // SmoothFollow's damping values are set by field name through Make.Set, so the strings
            // must match its fields.
            Make.Set(follow, "positionDamping", 3f);
            Make.Set(follow, "rotationDamping", 3f);
            return camera;
        }

        // ---- canvas -----------------------------------------------------------------------

        static GameManager BuildCanvas(Player player, Camera camera)
        {
            GameObject canvas = Make.Node("Canvas", null);
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<GraphicRaycaster>();
            GameManager game = canvas.AddComponent<GameManager>();
            UIController ui = canvas.AddComponent<UIController>();
            Make.Node("EventSystem", null).AddComponent<EventSystem>().gameObject.AddComponent<StandaloneInputModule>();
            game.cameraMain = camera;
            game.cameraAudioListener = camera.GetComponent<AudioListener>();
            game.soundEffects = Make.Add<AudioSource>("SoundEffects", canvas.transform);
            game.music = Make.Add<AudioSource>("Music", canvas.transform);
            game.mapMarksContainer = Make.Node("MapMarks", null).transform;
            // Map marks gather under a container 50 units above the world origin.
            game.mapMarksContainer.position = new Vector3(0f, 50f, 0f);

            Transform hud = Make.Panel("HUD", canvas.transform);
            // HUD starts active and every other state panel starts inactive; game.panels maps each
            // GameState to its single panel object.
            Transform pause = Make.Panel("PausePanel", canvas.transform, false);
            Transform shop = Make.Panel("ShopPanel", canvas.transform, false);
            Transform win = Make.Panel("WinPanel", canvas.transform, false);
            Transform lose = Make.Panel("LosePanel", canvas.transform, false);
            Transform map = Make.Panel("MapPanel", canvas.transform, false);
            Transform tutorial = Make.Panel("TutorialPanel", canvas.transform, false);
            game.panels = new[]
            {
                Panel(GameManager.GameState.Game, hud), Panel(GameManager.GameState.Pause, pause),
                Panel(GameManager.GameState.Shop, shop), Panel(GameManager.GameState.Win, win),
                Panel(GameManager.GameState.Lose, lose), Panel(GameManager.GameState.Map, map),
                Panel(GameManager.GameState.Tutorial, tutorial)
            };

            ui.fadeScreen = Make.Add<Image>("FadeScreen", canvas.transform);
            // Both overlay images start fully transparent: the fade screen is clear, and the
            // damage fader is red with alpha 0.
            ui.fadeScreen.color = Color.clear;
            ui.damageFader = Make.Add<Image>("DamageFader", canvas.transform);
            ui.damageFader.color = new Color(1f, 0f, 0f, 0f);
            game.noMoneyPanel = Make.Panel("NoMoneyPanel", canvas.transform, false).gameObject;
            Make.Label("NoMoneyText", game.noMoneyPanel.transform, "Not enough coins");
            // The close button calls SetActive(false) on the no-money panel itself.
            Make.Button("btnNoMoneyClose", game.noMoneyPanel.transform, game.noMoneyPanel, "SetActive", false);
            game.loadingPanel = Make.Panel("LoadingPanel", canvas.transform, false).gameObject;

            BuildHud(hud, game, ui, player);
            // Resume calls ButtonPause with false, while the HUD's pause button passes true. Shop
            // and Map use the same true/false pair to open and close.
            Make.Button("btnResume", pause, game, "ButtonPause", false);
            Make.Button("btnRestart", pause, game, "ButtonRestart");
            Make.Button("btnMainMenu", pause, game, "ButtonMainMenu");
            BuildWin(win, game);
            Make.Button("btnResurrect", lose, game, "Resurrect");
            Make.Button("btnLoseRestart", lose, game, "ButtonRestart");
            Make.Button("btnLoseMainMenu", lose, game, "ButtonMainMenu");
            BuildMap(map, game);
            Make.Label("TutorialText", tutorial, "Move with the joystick, eat, sleep at a den");
            Make.Button("btnExitTutorial", tutorial, game, "ExitTutorial");
            Make.Switch("btnHelp", hud, hud.gameObject, tutorial.gameObject);
            // BuildShop must run after BuildHud. It reads ui.moneyCounters[0], which BuildHud
            // sets, and would throw on an unset array.
            BuildShop(shop, game, ui, player);

            MissionManager missions = Make.Add<MissionManager>("MissionManager", null);
            // Missions offer only the Eat task type. The one mission has generate on and a single
            // Eat task with a count of 1.
            missions.availableTasks = new[] { TaskType.Eat };
            missions.missionName = Make.Label("MissionName", hud);
            missions.anountKilledText = Make.Label("KilledCount", hud);
            missions.arrow = Make.Node("MissionArrow", hud);
            missions.pauseMissionName = Make.Label("PauseMissionName", pause);
            missions.mapMissionName = Make.Label("MapMissionName", map);
            Mission mission = Make.Add<Mission>("Mission1", missions.transform);
            mission.generate = true;
            mission.tasks = new List<Task> { new Task(TaskType.Eat, 1) };
            missions.currentMission = mission;
            return game;
        }

        static GameManager.Panel Panel(GameManager.GameState state, Transform panel)
        {
            return new GameManager.Panel { state = state, gameObjects = new[] { panel.gameObject } };
        }

        /// <summary>
        /// Builds a StatBar with Fill and Fader images as children. Pass false to create it hidden,
        /// as the progress and child-timer bars are.
        /// </summary>
        static StatBar Bar(string name, Transform parent, bool active = true)
        {
            StatBar bar = Make.Add<StatBar>(name, parent, active);
            bar.bar = Make.Add<Image>("Fill", bar.transform);
            bar.fader = Make.Add<Image>("Fader", bar.transform);
            return bar;
        }

        // An ability's button: its click acts, and a btnCd child shows the cooldown it starts.
        static Button AbilityButton(string name, Transform hud, ActiveAbility ability, float cooldown = 0f)
        {
            Button button = Make.Button(name, hud, ability, "Act");
            // Every ability button gets the cooldown overlay, but SetTimer is wired only for a
            // positive cooldown: Howl 60 s, Invisible 30 s, Jump 1 s. Attack and the rest pass 0
            // and get no timer.
            btnCd cd = Make.Add<Image>("Cooldown", button.transform).gameObject.AddComponent<btnCd>();
            if (cooldown > 0f)
            {
                Make.Wire(button, cd, "SetTimer", cooldown);
            }
            ability.button = button;
            // The ability's sprite is looked up by the button's own name, for example btnHowl.
            ability.buttonSprite = Make.Sprite(name);
            return button;
        }

        static void BuildHud(Transform hud, GameManager game, UIController ui, Player player)
        {
            Make.Button("btnPause", hud, game, "ButtonPause", true);
            Make.Button("btnShop", hud, game, "ButtonShop", true);
            Make.Button("btnMap", hud, game, "ButtonMap", true);
            Make.Button("btnWin", hud, game, "Win");
            Text money = Make.Label("Money", hud, "0");
            // The same Money label serves as GameManager's score text and as the first entry in
            // ui.moneyCounters.
            game.textScores = money;
            game.infoText = Make.Label("InfoText", hud);

            Of<Health>(player).statBar = Bar("HealthBar", hud);
            Of<Satiety>(player).statBar = Bar("SatietyBar", hud);
            Of<Sleepinness>(player).statBar = Bar("SleepinessBar", hud);
            Of<Endurance>(player).statBar = Bar("EnduranceBar", hud);
            AttackAbility attack = Of<AttackAbility>(player);
            attack.enemyHealthBar = Bar("EnemyHealthBar", hud);
            // The progress bar starts hidden and holds its own icon image as a child.
            ui.progressBar = Bar("ProgressBar", hud, false);
            ui.progressBarIcon = Make.Add<Image>("ProgressIcon", ui.progressBar.transform);

            AbilityButton("btnAttack", hud, attack);
            AbilityButton("btnSuperAttack", hud, Of<SuperAttackAbility>(player));
            AbilityButton("btnEat", hud, Of<EatAbility>(player));
            SleepAbility sleep = Of<SleepAbility>(player);
            AbilityButton("btnSleep", hud, sleep);
            sleep.sleepSprite = Make.Sprite("sleep");
            AbilityButton("btnHowl", hud, Of<HowlAbility>(player), 60f);
            AbilityButton("btnInvisible", hud, Of<InvisibleAbility>(player), 30f);
            AbilityButton("btnJump", hud, Of<JumpAbility>(player), 1f);
            GrabAbility grab = Of<GrabAbility>(player);
            // GrabAbility keeps this button's Image alongside the grab, release and feed sprites
            // set in BuildPlayer.
            grab.buttonImage = AbilityButton("btnGrab", hud, grab).GetComponent<Image>();
            AbilityButton("btnGetAlly", hud, Of<GetAllysAbility>(player));
            MakeChildAbility makeChild = Of<MakeChildAbility>(player);
            AbilityButton("btnMakeChild", hud, makeChild);
            makeChild.childsTimerBar = Bar("ChildsTimerBar", hud, false);
            AbilityButton("btnSaveHuman", hud, Of<SaveHumanAbility>(player));

            // Sprint runs while its button is held.
            SprintAbility sprint = Of<SprintAbility>(player);
            // The button gets no click target. Instead, an EventTrigger calls Enable on pointer
            // down and Disable on pointer up through persistent listeners.
            sprint.button = Make.Button("btnSprint", hud);
            EventTrigger hold = sprint.button.gameObject.AddComponent<EventTrigger>();
            Engine.AddPersistentListener(hold.pointerDown, sprint, "Enable");
            Engine.AddPersistentListener(hold.pointerUp, sprint, "Disable");
            // Holds only the HUD label for now; BuildShop replaces it with a two-entry array that
            // adds the shop's label.
            ui.moneyCounters = new[] { money };
        }

        static void BuildWin(Transform win, GameManager game)
        {
            // Three stars, each with an on label and an off label at the same index. Names count
            // from 1, so index 0 is StarOn1 and StarOff1.
            game.starsEnabled = new GameObject[3];
            game.starsDisabled = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                game.starsEnabled[i] = Make.Label("StarOn" + (i + 1), win, "*").gameObject;
                game.starsDisabled[i] = Make.Label("StarOff" + (i + 1), win, "-").gameObject;
            }
            Make.Button("btnNextLevel", win, game, "ButtonNextLevel");
            Make.Button("btnWinRestart", win, game, "ButtonRestart");
            Make.Button("btnWinMainMenu", win, game, "ButtonMainMenu");
        }

        static void BuildMap(Transform map, GameManager game)
        {
            game.killingBossText = Make.Label("BossCount", map);
            ScrollRect scroll = Make.Add<ScrollRect>("MapScroll", map);
            // The scroll content is an Image's RectTransform; the map image and its six tiles,
            // MapTile1 to MapTile6, go inside it.
            scroll.content = Make.Node("MapContent", scroll.transform).AddComponent<Image>().rectTransform;
            Image mapImage = Make.Add<Image>("MapImage", scroll.content);
            for (int i = 0; i < 6; i++)
            {
                Make.Add<Image>("MapTile" + (i + 1), mapImage.transform);
            }
            // Pinch zoom on the map image is limited to 1x through 3x and works through the same
            // ScrollRect.
            PinchZoom zoom = mapImage.gameObject.AddComponent<PinchZoom>();
            zoom.scrollRect = scroll;
            zoom.minZoom = 1f;
            zoom.maxZoom = 3f;
            ScrollViewHelper helper = scroll.gameObject.AddComponent<ScrollViewHelper>();
            Make.Button("btnMapLeft", map, helper, "ScrollLeft");
            Make.Button("btnMapRight", map, helper, "ScrollRight");
            Make.Button("btnCloseMap", map, game, "ButtonMap", false);
        }

        static void BuildShop(Transform shop, GameManager game, UIController ui, Player player)
        {
            ShopController controller = shop.gameObject.AddComponent<ShopController>();
            controller.activeTabSprite = Make.Sprite("tabActive");
            controller.inactiveTabSprite = Make.Sprite("tabInactive");
            Text money = Make.Label("ShopMoney", shop, "0");
            // The array is rebuilt rather than appended to: the HUD label stays at index 0 and
            // this label goes at index 1.
            ui.moneyCounters = new[] { ui.moneyCounters[0], money };
            Make.Button("btnCloseShop", shop, game, "ButtonShop", false);

            Transform upgrades = Make.Panel("UpgradesTab", shop);
            Transform skills = Make.Panel("SkillsTab", shop);
            Transform skins = Make.Panel("SkinsTab", shop);
            controller.tabs = new ShopController.Tab[3];
            string[] tabNames = { "btnTabUpgrades", "btnTabSkills", "btnTabSkins" };
            for (int i = 0; i < 3; i++)
            {
                // Each tab button passes its index to SelectTab, and tabs[i] pairs that index with
                // the panel at the same position: upgrades 0, skills 1, skins 2. The button's
                // Image is stored with it for the active and inactive tab sprites.
                Button tab = Make.Button(tabNames[i], shop, controller, "SelectTab", i);
                controller.tabs[i] = new ShopController.Tab { panel = new[] { upgrades, skills, skins }[i].gameObject, button = tab.GetComponent<Image>() };
            }

            AbilitiesShop baseShop = upgrades.gameObject.AddComponent<AbilitiesShop>();
            // Only the upgrades tab sets baseUpgrade; the skills tab leaves it unset.
            baseShop.baseUpgrade = true;
            // Each index equals the entry's position in this array and is what its buy button
            // passes to the shop's Upgrade, so the two must stay in step when entries are
            // reordered.
            baseShop.upgradableAbilities = new[]
            {
                Upgrade(baseShop, 0, "Health", Of<Health>(player)),
                Upgrade(baseShop, 1, "Endurance", Of<Endurance>(player)),
                Upgrade(baseShop, 2, "Attack", Of<AttackAbility>(player))
            };
            AbilitiesShop skillShop = skills.gameObject.AddComponent<AbilitiesShop>();
            skillShop.upgradableAbilities = new[]
            {
                Upgrade(skillShop, 0, "Jump", Of<JumpAbility>(player)),
                Upgrade(skillShop, 1, "Invisible", Of<InvisibleAbility>(player)),
                Upgrade(skillShop, 2, "Howl", Of<HowlAbility>(player)),
                Upgrade(skillShop, 3, "Group", Of<GetAllysAbility>(player)),
                Upgrade(skillShop, 4, "Sprint", Of<SprintAbility>(player)),
                Upgrade(skillShop, 5, "SuperAttack", Of<SuperAttackAbility>(player))
            };

            SkinsShop skinsShop = skins.gameObject.AddComponent<SkinsShop>();
            // minValue and maxValue rise by one per skin: 0 to 3, 1 to 4, 2 to 5.
            skinsShop.skins = new[]
            {
                new SkinsShop.Skin { name = "Grey wolf", description = "The wolf of the woods", minValue = 0, maxValue = 3, sprite = Make.Sprite("greyWolf") },
                new SkinsShop.Skin { name = "Black wolf", description = "Stronger from the start", minValue = 1, maxValue = 4, sprite = Make.Sprite("blackWolf") },
                new SkinsShop.Skin { name = "White wolf", description = "The strongest", minValue = 2, maxValue = 5, sprite = Make.Sprite("whiteWolf") }
            };
            skinsShop.pushSelectedSkinImages = new[] { Make.Add<Image>("SelectedSkin", shop) };
            // A single template item is built and wired: its button calls Select on its own
            // SkinShopItem, and SkinsShop receives that item as templateSkin.
            Button item = Make.Button("btnSkin", Make.Node("SkinItems", skins).transform);
            SkinShopItem template = item.gameObject.AddComponent<SkinShopItem>();
            Make.Wire(item, template, "Select");
            template.shop = skinsShop;
            template.priceText = Make.Label("Price", item.transform);
            template.stateText = Make.Label("State", item.transform);
            template.skinName = Make.Label("SkinName", item.transform);
            template.descriptionText = Make.Label("Description", item.transform);
            template.selectedOutline = item.gameObject.AddComponent<Outline>();
            template.skinImage = Make.Add<Image>("SkinImage", item.transform);
            skinsShop.templateSkin = template;
        }

        static UpgradableAbility Upgrade(AbilitiesShop shop, int index, string name, Ability ability)
        {
            UpgradableAbility upgradable = Make.Add<UpgradableAbility>("Upgrade" + name, shop.transform);
            upgradable.ability = ability;
            Make.Label("Name", upgradable.transform, name);
            // Five prices, 100 to 500, and five pips, Pip1 to Pip5, make up each upgrade's level
            // bar.
            upgradable.levelsPrices = new[] { 100, 200, 300, 400, 500 };
            upgradable.bar = Make.Add<Bar>("Level", upgradable.transform);
            upgradable.bar.childsBgs = new GameObject[5];
            for (int i = 0; i < 5; i++)
            {
                upgradable.bar.childsBgs[i] = Make.Label("Pip" + (i + 1), upgradable.bar.transform, "o").gameObject;
            }
            // The buy button calls the shop's Upgrade with this entry's index; the price label is
            // a child of the button.
            Button buy = Make.Button("btnUpgrade" + name, upgradable.transform, shop, "Upgrade", index);
            upgradable.buyButton = buy.gameObject;
            upgradable.priceText = Make.Label("Price", buy.transform);
            return upgradable;
        }

        // ---- managers ---------------------------------------------------------------------

        static void BuildManagers(Transform prefabs, GameManager game)
        {
            BotManager bots = Make.Add<BotManager>("BotManager", null);
            // Four waypoints on a 13-unit circle starting at 0.8 radians, and three ally points on
            // a 5-unit circle starting at 2 radians.
            bots.wayPoints = Points("WayPoints", Circle(13f, 4, 0.8f)).Childs();
            bots.allysPoints = Points("AllyPoints", Circle(5f, 3, 2f)).Childs();
            bots.allysCount = 2;
            bots.maxBots = 5;

            WorldInit world = Make.Add<WorldInit>("WorldInit", null);
            // Clouds and the two forest nodes are templates under the prefab root that are handed
            // to WorldInit.
            world.prefabs = new[] { Make.Node("Clouds", prefabs) };
            // An asset, the same object on every load (WorldInit spawns each such prefab once a run).
            if (ambientSound == null)
            {
                GameObject assets = Engine.PrefabRoot("Assets");
                // DontDestroyOnLoad keeps the Assets root, and the ambient sound under it, alive
                // across scene loads.
                Object.DontDestroyOnLoad(assets);
                ambientSound = Make.Node("AmbientSound", assets.transform);
                ambientSound.AddComponent<AudioSource>();
            }
            world.dontDestroyOnLoadPrefabs = new[] { ambientSound };
            world.randomSpawn = new[] { Make.Node("ForestA", prefabs), Make.Node("ForestB", prefabs) };

            Make.Add<AdsControl>("AdsControl", null);
            // The crosspromo object starts inactive and is handed to AdsActivator as its only ad
            // object.
            GameObject crosspromo = Make.Node("Crosspromo", null, false);
            crosspromo.AddComponent<GBNHZCrosspromoShow>();
            Make.Add<AdsActivator>("AdsActivator", null).ads = new[] { crosspromo };
            Make.Add<DayAndNight>("DayAndNight", null);
            // The skybox is a plain blue material from the same cache, named Skybox.
            RenderSettings.skybox = Paint("Skybox", Color.blue);
            Make.Add<PerfomanceChecker>("PerfomanceChecker", null);
        }
    }
}
