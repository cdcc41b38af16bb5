/*
 * Drives the demo scenes and components through the UnityHost engine and checks their results. It
 * covers the cloud character list fetched through an HTTP proxy and the failure text shown when
 * fetching fails, Gecko input mapped to animator triggers and floats, ragdoll pose copying, action
 * interruption and queuing, timed Mecanim bools and events, and the Adman hash and byte helpers.
 * Most tests begin with Session.Start or Engine.Reset so each builds its own scene. The ragdoll
 * and action tests assemble objects by hand with Bone and Action, and Receiver counts the OnAttack
 * messages they send.
 */
using System;
using AdServer;
using GamePlayer;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace GameTests
{
    public class DemoTests
    {
        /// <summary>
        /// Expected list text: one line per entry holding an index, a name, a number in parentheses
        /// and a value inside a red rich-text color tag, with every line, the last included, ending
        /// in a newline.
        /// </summary>
        const string Demo = "0 - Wolf (4) <color=red>100</color>\n1 - Bear (7) <color=red>250.5</color>\n2 - Fox (2) <color=red>42.25</color>\n";

        [Fact]
        public void TestAdsListsTheCloudCharactersShowsTheFailureTextOnceTheServerIsDownAndRestarts()
        {
            // The earlier proxy value is kept so the finally block can put it back; if it was
            // unset this is null, and setting null removes the variable again.
            string proxy = Environment.GetEnvironmentVariable("http_proxy");
            StandInServer server = StandInServer.Start();
            try
            {
                // Pointing http_proxy at the local server lets it answer the scene's request to
                // the cloud host and record it, which the Log assertion below checks.
                Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + server.Port);
                Session.Start("TestAds");
                // One frame must be enough for the list to arrive and fill CharText, since the
                // assertions follow with no further run.
                Engine.Frame();
                Text chars = Engine.Find("CharText").GetComponent<Text>();
                Assert.Equal(Demo, chars.text);
                // The second argument lets the lookup reach the panel even when inactive, so this
                // checks it still exists but has been hidden.
                Assert.False(Engine.Find("LoadingPanel", true).activeSelf);
                Assert.Contains("GET http://sheets.cloud.example/books/demo.json -> 200", server.Log());

                // With the server stopped, the request made by btnUpdate fails and the same Text
                // component now holds the failure message instead of the list.
                server.Stop();
                Play.Click("btnUpdate");
                Assert.Equal("Не удалось подключиться к облаку", chars.text);

                Play.Click("btnRestart");
                Assert.Equal("Menu", Application.loadedLevelName);
                Play.NoErrors();
            }
            finally
            {
                // Stop runs here as well so the server is shut down when an assertion fails early;
                // on success it is stopped twice, which the test therefore needs to be harmless.
                server.Stop();
                Environment.SetEnvironmentVariable("http_proxy", proxy);
            }
        }

        [Fact]
        public void GeckoKeysFireTheAnimatorTriggersAndHoldingRDoublesTheMove()
        {
            Session.Start("Gecko");
            Animator animator = Engine.Find("Gecko").GetComponent<Animator>();

            // All inputs are set before a single 0.1 s run, so that one run must fire each of the
            // four triggers exactly once.
            Input.PressButton("Fire1");
            Input.PressButton("Fire2");
            Input.PressKey(KeyCode.H);
            Input.PressButton("Jump");
            Input.SetAxis("Vertical", 1f);
            Input.SetAxis("Horizontal", -0.5f);
            Engine.Run(0.1f);
            foreach (string trigger in new[] { "Attack", "AttackJump", "Hit", "Jump" })
            {
                Assert.Equal(1, animator.TriggerCount(trigger));
            }
            Assert.Equal(1f, animator.GetFloat("Forward"));
            Assert.Equal(-0.5f, animator.GetFloat("Turn"));

            // Holding R doubles both values: Vertical 1 becomes Forward 2 and Horizontal -0.5
            // becomes Turn -1.
            Input.PressKey(KeyCode.R);
            Engine.Run(0.1f);
            Assert.Equal(2f, animator.GetFloat("Forward"));
            Assert.Equal(-1f, animator.GetFloat("Turn"));

            // After release Forward drops back to the raw axis value of 1, so the doubling follows
            // the key state on each update rather than being latched.
            Input.ReleaseKey(KeyCode.R);
            Engine.Run(0.1f);
            Assert.Equal(1f, animator.GetFloat("Forward"));
            Play.NoErrors();
        }

        [Fact]
        public void RagdollLoadCopiesThePoseByIndexHidesTheModelAndPunchesTheHips()
        {
            // The prefab and the model are built so that matching goes by position in the
            // hierarchy: model index 1 is Hips against the prefab's mixamorig:Hips, Pelvis and
            // Spine sit at 2 and 3 in both, and the prefab's Tail at 4 has no model bone.
            Engine.Reset();
            GameObject prefabs = Engine.PrefabRoot("Prefabs");
            GameObject ragdoll = Bone("Ragdoll", prefabs.transform);
            Bone("mixamorig:Hips", ragdoll.transform).AddComponent<Rigidbody>();
            Bone("Spine", Bone("Pelvis", ragdoll.transform).transform);
            Bone("Tail", ragdoll.transform);
            GameObject world = Bone("World", null);
            GameObject model = Bone("Wolf", world.transform);
            RagdollLoader loader = model.AddComponent<RagdollLoader>();
            loader.ragdoll = ragdoll;
            model.transform.position = new Vector3(5, 0, 0);
            Transform hips = Bone("Hips", model.transform).transform;
            hips.localPosition = new Vector3(0, 1, 0);
            Transform pelvis = Bone("Pelvis", model.transform).transform;
            pelvis.localRotation = Quaternion.Euler(0, 90, 0);
            Transform spine = Bone("Spine", pelvis).transform;
            spine.localScale = new Vector3(2, 2, 2);

            // Hips ends at world (5,1,0), so a punch from (5,1,-2) points along (0,0,2);
            // normalised and scaled by 10, that gives the expected velocity of (0,0,10).
            loader.PunchLoad(new Vector3(5, 1, -2), 10f);

            // GetComponentsInChildren lists the clone root first and then its children depth
            // first, so indexes 1 to 4 are hips, pelvis, spine and tail.
            Transform[] bones = loader.newModel.GetComponentsInChildren<Transform>();
            Assert.Equal(new[] { "Ragdoll(Clone)", "mixamorig:Hips", "Pelvis", "Spine", "Tail" }, Array.ConvertAll(bones, b => b.name));
            // The clone is placed under the model's own parent, World, and takes on the model's
            // bone positions, rotations and scales.
            Assert.Same(world.transform, loader.newModel.transform.parent);
            Assert.Equal("(5.0, 1.0, 0.0)", bones[1].position.ToString());
            Assert.True(bones[2].rotation == pelvis.rotation);
            Assert.Equal("(2.0, 2.0, 2.0)", bones[3].localScale.ToString());
            // Tail has no bone at index 4 in the model, so it keeps the zero local position it has
            // in the prefab.
            Assert.Equal("(0.0, 0.0, 0.0)", bones[4].localPosition.ToString());
            Assert.Equal("(0.0, 0.0, 10.0)", bones[1].GetComponent<Rigidbody>().velocity.ToString());
            Assert.False(model.activeSelf);
        }

        [Fact]
        public void AnActionInterruptsUnlessTheCurrentOneMustEndAndIsQueuedOtherwise()
        {
            // The object stays inactive while clips, Receiver and AnimationsHelper are set up; in
            // Unity, Awake and Start of components on an inactive object wait until activation, so
            // the helper starts up with its actions already assigned.
            Engine.Reset();
            GameObject wolf = Bone("Wolf", null);
            wolf.SetActive(false);
            Animation animation = wolf.AddComponent<Animation>();
            foreach (string clip in new[] { "idle", "attack", "howl" })
            {
                animation.clips.Add(new AnimationClip { name = clip, length = 0.5f });
            }
            animation.clip = animation.clips[0];
            Receiver receiver = wolf.AddComponent<Receiver>();
            AnimationsHelper helper = wolf.AddComponent<AnimationsHelper>();
            CharacterAction idle = Action("Idle", "idle", false);
            CharacterAction howl = Action("Howl", "howl", false);
            CharacterAction attack = Action("Attack", "attack", true);
            attack.speed = 2f;
            attack.events = new[] { new CharacterAction.AnimationEvent { functionName = "OnAttack" } };
            helper.actions = new[] { idle, howl, attack };
            wolf.SetActive(true);
            Engine.Frame();
            Assert.Same(idle, helper.currentAction);

            // Idle is not mustEnd, so Attack interrupts it at once, plays at its speed of 2 and
            // sends its undelayed OnAttack event to the Receiver on the same object.
            helper.SetTrigger("Attack");
            Assert.Same(attack, helper.currentAction);
            Assert.True(animation.IsPlaying("attack"));
            Assert.Equal(2f, animation["attack"].speed);
            Assert.Equal(1, receiver.hits);

            // Attack must end, so Howl is queued instead of played; the 0.5 s clip at speed 2
            // lasts 0.25 s, so the 0.3 s run passes its end and the queued Howl starts.
            helper.SetTrigger("Howl");
            Assert.Same(attack, helper.currentAction);
            Engine.Run(0.3f);
            Assert.True(animation.IsPlaying("howl"));
            Play.NoErrors();
        }

        [Fact]
        public void MecanimHelperPulsesTheBoolFor01SecondsAndBroadcastsTheEventAfterItsDelay()
        {
            Engine.Reset();
            GameObject wolf = Bone("Wolf", null);
            Animator animator = wolf.AddComponent<Animator>();
            Receiver receiver = Bone("Head", wolf.transform).AddComponent<Receiver>();

            // The bool is set and then cleared 0.1 s later: still true at 0.06 s, false at 0.12 s.
            MecanimHelper.SetFinitAnimation(animator, "Eat");
            // The Receiver sits on the child Head, so the event must reach children of go; with a
            // 0.3 s delay it has not fired at 0.12 s but has by 0.32 s.
            MecanimHelper.SetAnimationEvent(new CharacterAction.AnimationEvent { go = wolf, functionName = "OnAttack", delay = 0.3f });
            Engine.Run(0.06f);
            Assert.True(animator.GetBool("Eat"));
            Engine.Run(0.06f);
            Assert.False(animator.GetBool("Eat"));
            Assert.Equal(0, receiver.hits);
            Engine.Run(0.2f);
            Assert.Equal(1, receiver.hits);
        }

        [Fact]
        public void AdmanMd5IsPaddedHexAndBytesReadAsBigEndianFloats()
        {
            // The expected digest has 32 lowercase hex digits, two for each of the 16 MD5 bytes,
            // so bytes below 0x10 must keep their leading zero.
            Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", Adman.IAdman.Md5Sum(""));

            // Each group of four bytes is read most significant byte first, giving the expected 1
            // and -2.5; the two trailing bytes do not fill a group and add no value.
            byte[] bytes = { 0x3F, 0x80, 0, 0, 0xC0, 0x20, 0, 0, 0x41, 0x42 };
            Assert.Equal(new[] { 1f, -2.5f }, Adman.IAdman.BytesToFloat(bytes));
        }

        static GameObject Bone(string name, Transform parent)
        {
            // SetParent with worldPositionStays false keeps the identity local transform under the
            // parent; a null parent leaves the object at the scene root.
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        static CharacterAction Action(string name, string clip, bool mustEnd)
        {
            // Every action built here may interrupt and starts with an empty event array, so tests
            // set speed or events only where they need them.
            return new CharacterAction { name = name, animationName = clip, interrupt = true, mustEnd = mustEnd, events = new CharacterAction.AnimationEvent[0] };
        }
    }

    /// <summary>
    /// Counts OnAttack calls; Unity's message calls find the private method by name, so no public
    /// access is needed.
    /// </summary>
    public class Receiver : MonoBehaviour
    {
        public int hits;

        void OnAttack()
        {
            hits++;
        }
    }
}
