// Host side of the Unity stand-in, written for this project: the object registry, the lifecycle
// messages, the frame loop and coroutines, scenes, Instantiate's copy, and the calls the player and
// the tests make (input, clicks, the log). Unity itself is not available here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityHost
{
    public static class Engine
    {
        // One simulated frame lasts this long, so runs are repeatable.
        public static float FrameTime = 0.02f;
        public static bool Echo;
        public static bool QuitRequested;
        public static readonly List<string> Log = new List<string>();
        public static readonly List<string> Errors = new List<string>();

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Component> ticking = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<UnityEngine.Object, float>> destroyQueue = new List<KeyValuePair<UnityEngine.Object, float>>();
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static readonly List<GameObject> prefabRoots = new List<GameObject>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        static int deferDepth;
        static int pendingScene = -1;
        static string prefsFile;

        // ---- host calls -------------------------------------------------------------------

        public static void Reset(int seed = 1)
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            behaviours.Clear();
            ticking.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            scenes.Clear();
            prefabRoots.Clear();
            Physics.colliders.Clear();
            Physics.contacts.Clear();
            deferDepth = 0;
            pendingScene = -1;
            PlayerPrefs.DeleteAll();
            prefsFile = null;
            Input.Reset();
            Time.Reset();
            UnityEngine.Random.InitState(seed);
            Screen.orientation = ScreenOrientation.Portrait;
            Application.loadedLevel = 0;
            RenderSettings.skybox = null;
            Log.Clear();
            Errors.Clear();
            QuitRequested = false;
        }

        // The player keeps the prefs in a file between runs: after Reset, which leaves them in memory
        // only (as the tests have them), this reads the file, if it is there, and names it for SavePrefs.
        public static void UsePrefsFile(string path)
        {
            prefsFile = path;
            PlayerPrefs.Load(path);
        }

        // Writes the prefs to the file UsePrefsFile named, if any: on Application.Quit and at the player's end.
        public static void SavePrefs()
        {
            if (prefsFile != null)
            {
                PlayerPrefs.Save(prefsFile);
            }
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        public static int SceneIndex(string name)
        {
            return scenes.FindIndex(s => s.Key == name);
        }

        public static string SceneName(int index)
        {
            return index >= 0 && index < scenes.Count ? scenes[index].Key : null;
        }

        // Loads now, outside a frame: the way the player starts.
        public static void LoadScene(string name)
        {
            int index = SceneIndex(name);
            if (index < 0)
            {
                throw new ArgumentException("No scene named " + name);
            }
            LoadSceneNow(index);
        }

        internal static void RequestScene(int index)
        {
            if (index < 0 || index >= scenes.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded: it is not registered");
                return;
            }
            pendingScene = index;
        }

        // Objects under this root are prefabs: after the scene is built and validated the root is
        // switched off, so they only run as copies made by Instantiate.
        public static GameObject PrefabRoot(string name)
        {
            GameObject root = new GameObject(name);
            if (deferDepth > 0)
            {
                prefabRoots.Add(root);
            }
            else
            {
                root.SetActive(false);
            }
            return root;
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            Time.BeginFrame(FrameTime);
            RunStarts();
            int steps = 0;
            // At most ten fixed steps run in one frame, however much fixed time is owed. Unity
            // bounds that catch-up by Time.maximumDeltaTime instead.
            while (Time.fixedTimeValue + Time.fixedDeltaTime <= Time.timeValue + 1e-7 && steps++ < 10)
            {
                Time.fixedTimeValue += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Broadcast("FixedUpdate");
                Physics.Step();
                RunCoroutines(typeof(WaitForFixedUpdate));
                Time.inFixedStep = false;
            }
            Broadcast("Update");
            foreach (Component c in ticking.ToArray())
            {
                if (!c.destroyed && c.gameObject.activeInHierarchy)
                {
                    ((ITick)c).Tick();
                }
            }
            RunCoroutines(null);
            Broadcast("LateUpdate");
            RunCoroutines(typeof(WaitForEndOfFrame));
            Input.EndFrame();
            ProcessDestroys();
            if (pendingScene >= 0)
            {
                LoadSceneNow(pendingScene);
            }
        }

        public static GameObject Find(string name, bool includeInactive = false)
        {
            foreach (GameObject go in objects)
            {
                if ((includeInactive || go.activeInHierarchy) && NameMatches(go, name))
                {
                    return go;
                }
            }
            return null;
        }

        public static IEnumerable<GameObject> Objects()
        {
            return objects.ToArray();
        }

        // A click reaches the button only while its object is active and it is enabled and
        // interactable, as through Unity's event system.
        public static bool Click(string name, int index = 0)
        {
            // The button is picked by name, and by index among matches, with no raycast. An
            // element drawn over it does not stop the click, unlike Unity's event system, where
            // only the topmost raycast target under the pointer receives it.
            RunStarts(); // the event system handles a click in a frame, after that frame's Starts
            List<Button> found = new List<Button>();
            foreach (GameObject go in objects)
            {
                Button b = go.GetComponent<Button>();
                if ((object)b != null && go.activeInHierarchy && NameMatches(go, name))
                {
                    found.Add(b);
                }
            }
            if (index >= found.Count)
            {
                Debug.Log("click " + name + ": no such button on screen");
                return false;
            }
            Button button = found[index];
            if (!button.enabled || !button.interactable)
            {
                Debug.Log("click " + name + ": the button is not interactable");
                return false;
            }
            Debug.Log("click " + name);
            button.onClick.Invoke();
            return true;
        }

        static GameObject pressed;

        // Presses the pointer at a screen position, on the named object when one is given: its
        // EventTrigger gets Pointer Down, and Pointer Up when the pointer is released.
        public static void PointerDown(Vector2 position, string name = null)
        {
            Input.PressMouse(position);
            pressed = name == null ? null : Find(name);
            EventTrigger trigger = pressed ? pressed.GetComponent<EventTrigger>() : null;
            if ((object)trigger != null)
            {
                trigger.pointerDown.Invoke();
            }
        }

        public static void PointerUp(Vector2 position)
        {
            Input.ReleaseMouse(position);
            EventTrigger trigger = pressed ? pressed.GetComponent<EventTrigger>() : null;
            pressed = null;
            if ((object)trigger != null)
            {
                trigger.pointerUp.Invoke();
            }
        }

        // Drags an active, interactable slider to a value.
        public static bool Slide(string name, float value)
        {
            GameObject go = Find(name);
            Slider slider = go ? go.GetComponent<Slider>() : null;
            if ((object)slider == null || !slider.interactable)
            {
                Debug.Log("slide " + name + ": no such slider on screen");
                return false;
            }
            slider.value = value;
            return true;
        }

        // What is on screen: active texts, buttons and sliders, in hierarchy order.
        public static List<string> Describe()
        {
            List<string> lines = new List<string>();
            foreach (GameObject go in objects)
            {
                if (go.transform.parentTransform == null)
                {
                    Describe(go, lines);
                }
            }
            return lines;
        }

        static void Describe(GameObject go, List<string> lines)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            Text text = go.GetComponent<Text>();
            if ((object)text != null && text.enabled && !string.IsNullOrEmpty(text.text) && text.color.a > 0f)
            {
                lines.Add(go.name + ": " + text.text.Replace("\n", " | "));
            }
            Button button = go.GetComponent<Button>();
            if ((object)button != null)
            {
                lines.Add("[" + go.name + "]" + (button.enabled && button.interactable ? "" : " (locked)"));
            }
            Slider slider = go.GetComponent<Slider>();
            if ((object)slider != null)
            {
                lines.Add(go.name + " = " + slider.value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Describe(child.gameObject, lines);
            }
        }

        // What the editor does when a listener is set in the inspector: a persistent call that
        // Instantiate copies with its target pointed at the copy.
        public static void AddPersistentListener(UnityEventBase unityEvent, UnityEngine.Object target, string method, object argument = null)
        {
            unityEvent.AddPersistentCall(target, method, argument);
        }

        internal static void Write(string line, bool error)
        {
            Log.Add(line);
            if (error)
            {
                Errors.Add(line);
            }
            if (Echo)
            {
                Console.WriteLine(line);
            }
        }

        // ---- registry and lifecycle -------------------------------------------------------

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void AttachTransform(GameObject go, Transform transform)
        {
            transform.owner = go;
            if (go.components.Count == 0)
            {
                go.components.Add(transform);
            }
            else
            {
                go.components[0] = transform;
            }
            go.transform = transform;
        }

        internal static bool NameMatches(GameObject go, string path)
        {
            string[] parts = path.Split('/');
            Transform t = go.transform;
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if ((object)t == null || t.name != parts[i])
                {
                    return false;
                }
                t = t.parentTransform;
            }
            return true;
        }

        internal static IEnumerable<T> ActiveObjectsOfType<T>()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (c is T found && !c.destroyed)
                    {
                        yield return found;
                    }
                }
            }
        }

        // Adding a UI component turns the object's Transform into a RectTransform, as in Unity.
        internal static void EnsureRectTransform(GameObject go)
        {
            Transform old = go.transform;
            if (old is RectTransform)
            {
                return;
            }
            RectTransform rect = new RectTransform();
            rect.localPositionValue = old.localPositionValue;
            rect.localRotationValue = old.localRotationValue;
            rect.localScaleValue = old.localScaleValue;
            rect.parentTransform = old.parentTransform;
            if ((object)old.parentTransform != null)
            {
                List<Transform> siblings = old.parentTransform.children;
                siblings[siblings.IndexOf(old)] = rect;
            }
            rect.children.AddRange(old.children);
            foreach (Transform child in rect.children)
            {
                child.parentTransform = rect;
            }
            AttachTransform(go, rect);
            old.destroyed = true;
        }

        internal static Component AddComponent(GameObject go, Type type, bool fillDefaults)
        {
            if (go.destroyed)
            {
                return null;
            }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (require.m_Type0 == typeof(RectTransform))
                {
                    EnsureRectTransform(go);
                }
            }
            if (type == typeof(RectTransform))
            {
                EnsureRectTransform(go);
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return go.transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = go;
            go.components.Add(c);
            if (fillDefaults)
            {
                Serializer.FillDefaults(c, 0);
            }
            if (c is Collider collider)
            {
                Physics.colliders.Add(collider);
            }
            if (c is ITick)
            {
                ticking.Add(c);
            }
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (deferDepth == 0 && go.activeInHierarchy)
                {
                    Wake(mb);
                }
            }
            return c;
        }

        static void Wake(MonoBehaviour mb)
        {
            mb.awoken = true;
            Call(mb, "Awake", null);
            if (!mb.destroyed && mb.enabled && !mb.enableDelivered && mb.gameObject.activeInHierarchy)
            {
                mb.enableDelivered = true;
                Call(mb, "OnEnable", null);
            }
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (nowActive)
            {
                Awaken(go);
            }
            else
            {
                Deactivate(go);
            }
        }

        // Awake and OnEnable for a hierarchy that is active now, parents first.
        static void Awaken(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed && go.activeInHierarchy)
                {
                    if (!mb.awoken)
                    {
                        if (deferDepth == 0)
                        {
                            Wake(mb);
                        }
                    }
                    else if (mb.enabled && !mb.enableDelivered)
                    {
                        mb.enableDelivered = true;
                        Call(mb, "OnEnable", null);
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Awaken(child.gameObject);
                }
            }
        }

        // OnDisable for a hierarchy that stopped being active; its coroutines stop.
        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.enableDelivered)
                    {
                        mb.enableDelivered = false;
                        Call(mb, "OnDisable", null);
                    }
                    StopCoroutines(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour mb = behaviour as MonoBehaviour;
            if ((object)mb == null || !mb.awoken || !mb.gameObject.activeInHierarchy)
            {
                return;
            }
            if (mb.enabled && !mb.enableDelivered)
            {
                mb.enableDelivered = true;
                Call(mb, "OnEnable", null);
            }
            else if (!mb.enabled && mb.enableDelivered)
            {
                mb.enableDelivered = false;
                Call(mb, "OnDisable", null);
            }
        }

        // A message is found by name on the most-derived type that declares it, private or not.
        static MethodInfo FindMessage(Type type, string name, Type argument)
        {
            string key = type.FullName + ":" + name;
            MethodInfo found;
            if (messages.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    ParameterInfo[] parameters = m.GetParameters();
                    if (m.Name == name && (parameters.Length == 0 || (parameters.Length == 1 && argument != null && parameters[0].ParameterType.IsAssignableFrom(argument))))
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            messages[key] = found;
            return found;
        }

        internal static bool HasMessage(MonoBehaviour mb, string name, Type argument)
        {
            return FindMessage(mb.GetType(), name, argument) != null;
        }

        internal static bool Call(MonoBehaviour mb, string name, object argument)
        {
            MethodInfo m = FindMessage(mb.GetType(), name, argument == null ? null : argument.GetType());
            if (m == null)
            {
                return false;
            }
            try
            {
                // Any message whose method returns an IEnumerator is started as a coroutine here,
                // whatever the message. Unity runs a message as a coroutine only for some
                // messages, such as Start.
                object result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { argument });
                if (result is IEnumerator routine)
                {
                    StartCoroutine(mb, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        internal static bool Broadcast(GameObject go, string name)
        {
            if (!go.activeInHierarchy)
            {
                return false;
            }
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                received |= c is MonoBehaviour mb && !mb.destroyed && Call(mb, name, null);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                received |= Broadcast(child.gameObject, name);
            }
            return received;
        }

        // Sends a per-frame message to every started, enabled behaviour on an active object.
        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    Call(mb, message, null);
                }
            }
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (mb.awoken && !mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
                    {
                        mb.started = true;
                        any = true;
                        Call(mb, "Start", null);
                    }
                }
                if (!any)
                {
                    break;
                }
            }
        }

        // ---- destroy and scenes -------------------------------------------------------------

        internal static void ScheduleDestroy(UnityEngine.Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<UnityEngine.Object, float>(obj, delay > 0f ? Time.time + delay : float.NegativeInfinity));
        }

        static void ProcessDestroys()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                List<UnityEngine.Object> due = new List<UnityEngine.Object>();
                for (int i = 0; i < destroyQueue.Count; i++)
                {
                    if (destroyQueue[i].Value <= Time.time)
                    {
                        due.Add(destroyQueue[i].Key);
                        destroyQueue.RemoveAt(i--);
                    }
                }
                if (due.Count == 0)
                {
                    return;
                }
                foreach (UnityEngine.Object obj in due)
                {
                    DestroyNow(obj);
                }
            }
        }

        static void DestroyNow(UnityEngine.Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    Deactivate(go);
                }
                DestroyTree(go);
                if ((object)go.transform.parentTransform != null)
                {
                    go.transform.parentTransform.children.Remove(go.transform);
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.enableDelivered)
                    {
                        mb.enableDelivered = false;
                        Call(mb, "OnDisable", null);
                    }
                    if (mb.awoken)
                    {
                        Call(mb, "OnDestroy", null);
                    }
                    StopCoroutines(mb);
                    behaviours.Remove(mb);
                }
                c.destroyed = true;
                c.owner.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                    if (mb.awoken && !mb.destroyed)
                    {
                        Call(mb, "OnDestroy", null);
                    }
                    behaviours.Remove(mb);
                }
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
        }

        static void LoadSceneNow(int index)
        {
            pendingScene = -1;
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && (object)go.transform.parentTransform == null && !go.keepOnLoad)
                {
                    DestroyNow(go);
                }
            }
            Application.loadedLevel = index;
            // This line goes into Log and, with Echo, to the console. Unity itself writes nothing
            // to the log when a scene loads.
            Debug.Log("Scene " + scenes[index].Key + " loaded");
            int first = objects.Count;
            deferDepth++;
            try
            {
                scenes[index].Value();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                deferDepth--;
            }
            List<GameObject> created = objects.GetRange(first, objects.Count - first);
            foreach (GameObject go in created)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        // OnValidate reaches every behaviour created by the scene build, active or
                        // not, before any Awake. Unity calls OnValidate only in the editor, never
                        // in a player build.
                        Call(mb, "OnValidate", null);
                    }
                }
            }
            foreach (GameObject root in prefabRoots)
            {
                root.SetActive(false);
            }
            prefabRoots.Clear();
            foreach (GameObject go in created)
            {
                if ((object)go.transform.parentTransform == null)
                {
                    Awaken(go);
                }
            }
        }

        // ---- Instantiate ------------------------------------------------------------------

        internal static T Clone<T>(T original, Transform parent, bool placed, Vector3 position, Quaternion rotation) where T : UnityEngine.Object
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject;
            if ((object)source == null && original is Component component)
            {
                source = component.gameObject;
            }
            if ((object)source == null)
            {
                return (T)original.CloneAsset();
            }
            Dictionary<UnityEngine.Object, UnityEngine.Object> map = new Dictionary<UnityEngine.Object, UnityEngine.Object>();
            GameObject copy;
            deferDepth++;
            try
            {
                copy = CopyTree(source, null, map);
                foreach (KeyValuePair<UnityEngine.Object, UnityEngine.Object> pair in new List<KeyValuePair<UnityEngine.Object, UnityEngine.Object>>(map))
                {
                    if (pair.Key is Component from)
                    {
                        Serializer.Copy(from, (Component)pair.Value, map);
                    }
                }
                copy.name = source.name + "(Clone)";
                Transform t = copy.transform;
                if ((object)parent != null)
                {
                    t.parentTransform = parent;
                    parent.children.Add(t);
                }
                else if (!placed)
                {
                    t.localPositionValue = source.transform.position;
                    t.localRotationValue = source.transform.rotation;
                }
                if (placed)
                {
                    t.position = position;
                    t.rotation = rotation;
                }
            }
            finally
            {
                deferDepth--;
            }
            if (deferDepth == 0)
            {
                Awaken(copy);
            }
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.activeSelfFlag = source.activeSelfFlag;
            go.tag = source.tag;
            go.layer = source.layer;
            if (source.transform is RectTransform)
            {
                EnsureRectTransform(go);
            }
            Transform t = go.transform;
            t.localPositionValue = source.transform.localPositionValue;
            t.localRotationValue = source.transform.localRotationValue;
            t.localScaleValue = source.transform.localScaleValue;
            map[source] = go;
            map[source.transform] = t;
            if ((object)parent != null)
            {
                t.parentTransform = parent;
                parent.children.Add(t);
            }
            foreach (Component c in source.components)
            {
                if (!(c is Transform) && !c.destroyed)
                {
                    map[c] = AddComponent(go, c.GetType(), false);
                }
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, t, map);
            }
            return go;
        }

        // ---- coroutines ---------------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co == null || co.done)
            {
                return;
            }
            co.done = true;
            coroutines.Remove(co);
            if (co.wait is Coroutine nested && nested.nestedIn == co)
            {
                StopCoroutine(nested);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (ReferenceEquals(co.owner, owner))
                {
                    StopCoroutine(co);
                }
            }
        }

        // Runs a coroutine up to its next yield; a nested IEnumerator runs as a coroutine of its
        // own that the outer one waits for.
        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                bool moved;
                try
                {
                    moved = co.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    moved = false;
                }
                if (!moved)
                {
                    Finish(co);
                    return;
                }
                object yielded = co.routine.Current;
                co.waitFrame = Time.frameCount;
                co.wait = yielded;
                if (yielded is IEnumerator nested)
                {
                    Coroutine child = new Coroutine(co.owner, nested);
                    child.nestedIn = co;
                    co.wait = child;
                    coroutines.Add(child);
                    Step(child);
                    if (child.done)
                    {
                        continue;
                    }
                    return;
                }
                if (yielded is Coroutine other && other.done)
                {
                    continue;
                }
                if (yielded is WaitForSeconds wait)
                {
                    co.waitUntil = Time.time + wait.seconds;
                }
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
            foreach (Coroutine waiting in coroutines.ToArray())
            {
                if (!waiting.done && waiting.wait == (object)co && waiting.owner && waiting.owner.gameObject.activeInHierarchy)
                {
                    Step(waiting);
                }
            }
        }

        static void RunCoroutines(Type phase)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                if (!co.owner || !co.owner.gameObject.activeInHierarchy)
                {
                    StopCoroutine(co);
                    continue;
                }
                object wait = co.wait;
                bool ready;
                if (phase != null)
                {
                    ready = wait != null && wait.GetType() == phase;
                }
                else if (wait is WaitForFixedUpdate || wait is WaitForEndOfFrame || wait is Coroutine)
                {
                    ready = false;
                }
                else if (wait is WaitForSeconds)
                {
                    ready = Time.time >= co.waitUntil && Time.frameCount > co.waitFrame;
                }
                else if (wait is WWW www)
                {
                    ready = www.WaitDone();
                }
                else
                {
                    ready = Time.frameCount > co.waitFrame;
                }
                if (ready)
                {
                    Step(co);
                }
            }
        }
    }

    // Engine-side components that advance on their own each frame (audio, legacy animation).
    internal interface ITick
    {
        void Tick();
    }

    // Unity's serializer rules, as Instantiate and AddComponent need them.
    static class Serializer
    {
        static readonly Dictionary<Type, List<FieldInfo>> fields = new Dictionary<Type, List<FieldInfo>>();

        static List<FieldInfo> Fields(Type type)
        {
            List<FieldInfo> list;
            if (fields.TryGetValue(type, out list))
            {
                return list;
            }
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(UnityEngine.Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (marked && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && IsSerializable(f.FieldType))
                    {
                        list.Add(f);
                    }
                }
            }
            fields[type] = list;
            return list;
        }

        static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && !IsList(t.GetElementType()) && IsSerializable(t.GetElementType());
            }
            if (IsList(t))
            {
                Type element = t.GetGenericArguments()[0];
                return !element.IsArray && !IsList(element) && IsSerializable(element);
            }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsValueType)
            {
                return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
            }
            return IsSerializableClass(t);
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static object Create(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
        }

        // Null lists, arrays, strings and serializable objects become empty ones, as after Unity's
        // serializer.
        internal static void FillDefaults(object target, int depth)
        {
            // Nesting stops at a depth of seven here, and deeper fields stay null. Unity's
            // serializer goes to a depth of ten before it gives up with a warning.
            if (depth > 7)
            {
                return;
            }
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (f.GetValue(target) == null)
                {
                    f.SetValue(target, DefaultValue(f.FieldType, depth));
                }
            }
        }

        static object DefaultValue(Type t, int depth)
        {
            if (t == typeof(string))
            {
                return "";
            }
            if (t.IsArray)
            {
                return Array.CreateInstance(t.GetElementType(), 0);
            }
            if (IsList(t))
            {
                return Activator.CreateInstance(t);
            }
            if (IsSerializableClass(t) && depth < 7)
            {
                object created = Create(t);
                FillDefaults(created, depth + 1);
                return created;
            }
            return null;
        }

        internal static void Copy(Component from, Component to, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, 0));
            }
        }

        static object CopyValue(object value, Type t, Dictionary<UnityEngine.Object, UnityEngine.Object> map, int depth)
        {
            if (typeof(UnityEngine.Object).IsAssignableFrom(t))
            {
                UnityEngine.Object o = value as UnityEngine.Object;
                UnityEngine.Object mapped;
                return (object)o != null && map.TryGetValue(o, out mapped) ? mapped : o;
            }
            if (t.IsValueType)
            {
                return value;
            }
            if (value == null || depth > 7)
            {
                return DefaultValue(t, depth);
            }
            if (t == typeof(string))
            {
                return value;
            }
            if (t.IsArray)
            {
                Type element = t.GetElementType();
                Array source = (Array)value;
                Array array = Array.CreateInstance(element, source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    array.SetValue(CopyValue(source.GetValue(i), element, map, depth + 1), i);
                }
                return array;
            }
            if (IsList(t))
            {
                Type element = t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, element, map, depth + 1));
                }
                return list;
            }
            object copy = Create(t);
            foreach (FieldInfo f in Fields(t))
            {
                f.SetValue(copy, CopyValue(f.GetValue(value), f.FieldType, map, depth + 1));
            }
            return copy;
        }
    }
}
