// Stand-in for the Unity player's main loop (the Unity engine is not here). A host (Player, the
// tests) builds scenes in code and drives the game one frame at a time: Start, FixedUpdate with
// the physics step, Update, Invoke timers, LateUpdate, then destroys and scene loads, as Unity
// orders them. Messages are the scripts' own (often private) methods, found by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal class SceneData
        {
            public string name;
            public readonly List<GameObject> roots = new List<GameObject>();
        }

        private class PendingInvoke
        {
            public MonoBehaviour target;
            public string method;
            public float dueTime;
            public float repeatRate;
        }

        private static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        private static readonly List<Object> pendingDestroys = new List<Object>();
        private static readonly List<MonoBehaviour> pendingAwakes = new List<MonoBehaviour>();
        private static readonly Dictionary<Type, int> executionOrder = new Dictionary<Type, int>();
        private static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        private static int buildDepth;
        private static int prefabDepth;
        private static string pendingScene;
        internal static SceneData activeScene = new SceneData { name = "" };

        internal static float time, unscaledTime, fixedTime, deltaTime, unscaledDeltaTime;
        internal static float timeScale = 1;
        internal static float fixedDeltaTime = 0.02f;
        internal static int frameCount;
        internal static bool inFixedStep;
        private static float fixedAccumulator;

        /// <summary>Frames a second the host runs at; each frame advances unscaled time by 1/frameRate.</summary>
        public static float frameRate = 60;

        /// <summary>Where Application.persistentDataPath points (saves, PlayerPrefs).</summary>
        public static string persistentDataPath = DefaultDataPath("UNITY_PERSISTENT_DATA_PATH", "persistent");

        /// <summary>Where Application.dataPath points (GamepadConfigs, StreamingAssets).</summary>
        public static string dataPath = DefaultDataPath("UNITY_DATA_PATH", "data");

        /// <summary>Set once Application.Quit has been called and OnApplicationQuit sent.</summary>
        public static bool hasQuit;
        private static bool quitRequested;

        /// <summary>Every line Debug wrote, for a host to read.</summary>
        public static readonly List<string> log = new List<string>();

        /// <summary>A file Debug also appends its lines to (Unity's player log); none when null.</summary>
        public static string logFile;

        private static string DefaultDataPath(string variable, string folder)
        {
            string path = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(path))
            {
                path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "marble-game", folder);
            }
            return path;
        }

        /// <summary>Unity's Script Execution Order (a project setting): scripts of a lower order get each message first; 0 by default.</summary>
        public static void SetExecutionOrder(Type type, int order)
        {
            executionOrder[type] = order;
        }

        private static int OrderOf(MonoBehaviour behaviour)
        {
            return executionOrder.TryGetValue(behaviour.GetType(), out int order) ? order : 0;
        }

        private static void Register(MonoBehaviour behaviour)
        {
            int order = OrderOf(behaviour);
            int index = behaviours.Count;
            while (index > 0 && OrderOf(behaviours[index - 1]) > order)
            {
                index--;
            }
            behaviours.Insert(index, behaviour);
        }

        /// <summary>Registers the code that fills a scene when it loads (by name).</summary>
        public static void RegisterScene(string name, Action build)
        {
            sceneBuilders[name] = build;
        }

        /// <summary>Unloads the active scene and loads the named one now, as SceneManager.LoadScene does at the end of a frame.</summary>
        public static void StartScene(string name)
        {
            pendingScene = null;
            foreach (GameObject root in new List<GameObject>(activeScene.roots))
            {
                DestroyNow(root);
            }
            invokes.RemoveAll(i => Object.IsNull(i.target));
            behaviours.RemoveAll(b => b.destroyed);
            activeScene = new SceneData { name = name };
            sceneBuilders.TryGetValue(name, out Action build);
            Build(build ?? (() => { }));
        }

        /// <summary>Runs code that creates objects as a scene load does: Awake and OnEnable come after it, once every field is set.</summary>
        public static void Build(Action build)
        {
            buildDepth++;
            try
            {
                build();
            }
            finally
            {
                buildDepth--;
            }
            if (buildDepth == 0)
            {
                List<MonoBehaviour> queued = new List<MonoBehaviour>(System.Linq.Enumerable.OrderBy(pendingAwakes, OrderOf));
                pendingAwakes.Clear();
                foreach (MonoBehaviour behaviour in queued)
                {
                    if (!behaviour.destroyed && behaviour.owner.scene != null && behaviour.owner.activeInHierarchy)
                    {
                        AwakeAndEnable(behaviour);
                    }
                }
            }
        }

        /// <summary>Creates a prefab: a GameObject outside every scene, which only Instantiate brings to life. Objects made inside build are part of it.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build = null)
        {
            GameObject prefab = new GameObject(name, null);
            prefabDepth++;
            try
            {
                build?.Invoke(prefab);
            }
            finally
            {
                prefabDepth--;
            }
            return prefab;
        }

        /// <summary>Clears every scene, object, timer, key and the time, for a fresh start (tests).</summary>
        public static void Reset()
        {
            foreach (GameObject root in new List<GameObject>(activeScene.roots))
            {
                DestroyNow(root);
            }
            activeScene = new SceneData { name = "" };
            sceneBuilders.Clear();
            executionOrder.Clear();
            behaviours.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            pendingAwakes.Clear();
            pendingScene = null;
            time = unscaledTime = fixedTime = deltaTime = unscaledDeltaTime = fixedAccumulator = 0;
            timeScale = 1;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
            hasQuit = quitRequested = false;
            log.Clear();
            Input.ResetState();
            PlayerPrefs.Reload();
            ResetHooks?.Invoke();
        }

        internal static event Action ResetHooks;

        /// <summary>Holds these keys (Unity key names, e.g. "space", "left ctrl", "mouse 0") from the next frame on; no argument releases all.</summary>
        public static void Hold(params string[] keys)
        {
            Input.SetHeld(keys);
        }

        /// <summary>Sets an input axis ("Mouse X", "J1A2"...) from the next frame on.</summary>
        public static void SetAxis(string axis, float value)
        {
            Input.SetAxis(axis, value);
        }

        /// <summary>Sets the mouse position in screen pixels.</summary>
        public static void SetMousePosition(Vector3 position)
        {
            Input.SetMousePosition(position);
        }

        /// <summary>Runs the given number of frames.</summary>
        public static void Frames(int count)
        {
            for (int i = 0; i < count && !hasQuit; i++)
            {
                Frame();
            }
        }

        /// <summary>Runs one frame of the loop.</summary>
        public static void Frame()
        {
            frameCount++;
            // A frame always lasts exactly 1/frameRate of unscaled time, about 0.0167 s at the
            // default 60, however long it really took; Unity measures the real time between
            // frames.
            unscaledDeltaTime = 1f / frameRate;
            deltaTime = Mathf.Min(unscaledDeltaTime * timeScale, 1f / 3f);
            unscaledTime += unscaledDeltaTime;
            time += deltaTime;
            Input.NextFrame();

            RunStarts();
            fixedAccumulator += deltaTime;
            while (fixedDeltaTime > 0 && fixedAccumulator >= fixedDeltaTime * 0.9999f)
            {
                fixedAccumulator -= fixedDeltaTime;
                fixedTime += fixedDeltaTime;
                inFixedStep = true;
                try
                {
                    RunStarts();
                    Broadcast("FixedUpdate");
                    Physics.Step(fixedDeltaTime);
                }
                finally
                {
                    inFixedStep = false;
                }
            }
            Input.SendMouseEvents();
            RunStarts();
            Broadcast("Update");
            RunInvokes();
            Broadcast("LateUpdate");
            FrameEnded?.Invoke(deltaTime);
            ProcessDestroys();
            if (pendingScene != null)
            {
                StartScene(pendingScene);
            }
            if (quitRequested)
            {
                Quit();
            }
        }

        /// <summary>Ends the game as closing the player does: OnApplicationQuit to every script of the scene, once.</summary>
        public static void Quit()
        {
            if (hasQuit)
            {
                return;
            }
            hasQuit = true;
            // Only OnApplicationQuit is sent and every object stays alive; Unity goes on to
            // disable and destroy the scene's objects as the player closes, sending OnDisable and
            // OnDestroy.
            foreach (MonoBehaviour behaviour in new List<MonoBehaviour>(behaviours))
            {
                if (!behaviour.destroyed && behaviour.owner.scene != null)
                {
                    Send(behaviour, "OnApplicationQuit");
                }
            }
        }

        internal static event Action<float> FrameEnded;

        internal static void RequestQuit()
        {
            quitRequested = true;
        }

        internal static void RequestScene(string name)
        {
            pendingScene = name;
        }

        internal static SceneData CurrentSceneForNewObjects()
        {
            return prefabDepth > 0 ? null : activeScene;
        }

        private static void RunStarts()
        {
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour behaviour = behaviours[i];
                if (!behaviour.started && behaviour.awoken && !behaviour.destroyed && behaviour.enabled
                    && behaviour.owner.scene != null && behaviour.owner.activeInHierarchy)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
        }

        // As Unity's update lists: a script enabled or activated during the pass waits for the next one
        private static void Broadcast(string message)
        {
            List<MonoBehaviour> due = behaviours.FindAll(IsRunning);
            foreach (MonoBehaviour behaviour in due)
            {
                if (IsRunning(behaviour))
                {
                    Send(behaviour, message);
                }
            }
        }

        private static bool IsRunning(MonoBehaviour behaviour)
        {
            return behaviour.started && !behaviour.destroyed && behaviour.enabled
                && behaviour.owner.scene != null && behaviour.owner.activeInHierarchy;
        }

        private static void RunInvokes()
        {
            foreach (PendingInvoke invoke in new List<PendingInvoke>(invokes))
            {
                if (Object.IsNull(invoke.target))
                {
                    invokes.Remove(invoke);
                    continue;
                }
                if (invoke.dueTime > time)
                {
                    continue;
                }
                if (invoke.repeatRate > 0)
                {
                    invoke.dueTime += invoke.repeatRate;
                }
                else
                {
                    invokes.Remove(invoke);
                }
                Send(invoke.target, invoke.method);
            }
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay, float repeatRate)
        {
            invokes.Add(new PendingInvoke { target = target, method = method, dueTime = time + delay, repeatRate = repeatRate });
        }

        /// <summary>Sends a message to one script, as Unity does: a method of that name with no parameter or with the argument.</summary>
        internal static void Send(MonoBehaviour target, string message, object argument = null)
        {
            MethodInfo method = FindMessage(target.GetType(), message);
            if (method == null)
            {
                return;
            }
            try
            {
                // A message method that returns IEnumerator only creates its iterator here, so its
                // body never runs; Unity starts such a method, such as Start, as a coroutine.
                method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            if (messageCache.TryGetValue((type, message), out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == message && method.GetParameters().Length <= 1 && !method.IsGenericMethodDefinition)
                    {
                        found = method;
                        break;
                    }
                }
            }
            messageCache[(type, message)] = found;
            return found;
        }

        /// <summary>Sends a message to every script on a GameObject (enabled or not, as Unity does for physics messages).</summary>
        internal static void SendToObject(GameObject go, string message, object argument)
        {
            foreach (Component component in go.components.ToArray())
            {
                if (component is MonoBehaviour behaviour && !behaviour.destroyed && behaviour.awoken)
                {
                    Send(behaviour, message, argument);
                }
            }
        }

        private static void AwakeAndEnable(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.enabledCalled && !behaviour.destroyed && behaviour.owner.activeInHierarchy)
            {
                behaviour.enabledCalled = true;
                Send(behaviour, "OnEnable");
            }
        }

        private static void Disable(MonoBehaviour behaviour)
        {
            if (behaviour.enabledCalled)
            {
                behaviour.enabledCalled = false;
                Send(behaviour, "OnDisable");
            }
        }

        internal static void ComponentAdded(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                Register(behaviour);
                if (component.owner.scene != null && component.owner.activeInHierarchy)
                {
                    if (buildDepth > 0)
                    {
                        pendingAwakes.Add(behaviour);
                    }
                    else
                    {
                        AwakeAndEnable(behaviour);
                    }
                }
            }
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            if (go.scene == null)
            {
                return;
            }
            foreach (Component component in go.components.ToArray())
            {
                if (component is MonoBehaviour behaviour && !behaviour.destroyed)
                {
                    if (!nowActive)
                    {
                        Disable(behaviour);
                    }
                    else if (buildDepth > 0)
                    {
                        pendingAwakes.Add(behaviour);
                    }
                    else if (go.activeInHierarchy)
                    {
                        AwakeAndEnable(behaviour);
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    ActivationChanged(child.gameObject, nowActive);
                }
            }
        }

        internal static void EnabledChanged(Behaviour changed)
        {
            if (changed is MonoBehaviour behaviour && behaviour.awoken && !behaviour.destroyed
                && behaviour.owner.scene != null && behaviour.owner.activeInHierarchy)
            {
                if (behaviour.enabled)
                {
                    AwakeAndEnable(behaviour);
                }
                else
                {
                    Disable(behaviour);
                }
            }
        }

        internal static void MoveToScene(GameObject go, SceneData scene)
        {
            go.scene = scene;
            foreach (Transform child in go.transform.children)
            {
                MoveToScene(child.gameObject, scene);
            }
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            Stack<GameObject> stack = new Stack<GameObject>();
            for (int i = activeScene.roots.Count - 1; i >= 0; i--)
            {
                stack.Push(activeScene.roots[i]);
            }
            while (stack.Count > 0)
            {
                GameObject go = stack.Pop();
                if (go.destroyed)
                {
                    continue;
                }
                yield return go;
                for (int i = go.transform.children.Count - 1; i >= 0; i--)
                {
                    stack.Push(go.transform.children[i].gameObject);
                }
            }
        }

        internal static IEnumerable<T> FindAll<T>() where T : Object
        {
            foreach (GameObject go in new List<GameObject>(AllGameObjects()))
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T self)
                {
                    yield return self;
                }
                foreach (Component component in go.components.ToArray())
                {
                    if (component is T found && !component.destroyed)
                    {
                        yield return found;
                    }
                }
            }
        }

        internal static void DestroyLater(Object obj)
        {
            if (!Object.IsNull(obj) && !pendingDestroys.Contains(obj))
            {
                pendingDestroys.Add(obj);
            }
        }

        private static void ProcessDestroys()
        {
            while (pendingDestroys.Count > 0)
            {
                Object obj = pendingDestroys[0];
                pendingDestroys.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                Transform parent = go.transform.parent;
                if (parent != null)
                {
                    parent.children.Remove(go.transform);
                    go.transform.parentTransform = null;
                }
                else if (go.scene != null)
                {
                    go.scene.roots.Remove(go);
                }
                DestroyTree(go);
            }
            else if (obj is Component component && !(obj is Transform))
            {
                DestroyComponent(component);
                component.owner.components.Remove(component);
            }
            else if (!(obj is Transform))
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            foreach (Component component in go.components.ToArray())
            {
                DestroyComponent(component);
            }
            go.destroyed = true;
        }

        private static void DestroyComponent(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                if (component.owner.scene != null)
                {
                    Disable(behaviour);
                    if (behaviour.awoken)
                    {
                        Send(behaviour, "OnDestroy");
                    }
                }
                behaviours.Remove(behaviour);
            }
            component.destroyed = true;
        }

        internal static T Clone<T>(T original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation) where T : Object
        {
            if (original is Component component && !(original is Transform))
            {
                GameObject copy = Clone(component.gameObject, parent, worldSpace, position, rotation);
                return (T)(Object)copy.components[component.owner.components.IndexOf(component)];
            }
            if (!(original is GameObject source))
            {
                // Unity can instantiate any Object, such as a ScriptableObject or a material; here
                // anything but a GameObject or a component throws.
                throw new ArgumentException("The stand-in instantiates GameObjects and components only.");
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CopyTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    ObjectCopier.CopyFields(from, (Component)pair.Value, map);
                }
            }
            SceneData scene = parent != null ? parent.gameObject.scene : CurrentSceneForNewObjects();
            if (parent != null)
            {
                clone.transform.parentTransform = parent;
                parent.children.Add(clone.transform);
                if (worldSpace)
                {
                    clone.transform.position = source.transform.position;
                    clone.transform.rotation = source.transform.rotation;
                }
            }
            else if (scene != null)
            {
                scene.roots.Add(clone);
            }
            MoveToScene(clone, scene);
            if (position.HasValue)
            {
                clone.transform.position = position.Value;
                clone.transform.rotation = rotation.Value;
            }
            foreach (Object copied in map.Values)
            {
                if (copied is MonoBehaviour behaviour)
                {
                    Register(behaviour);
                }
            }
            if (scene != null && clone.activeInHierarchy)
            {
                ActivationChanged(clone, true);
            }
            return (T)(Object)clone;
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, null);
            copy.SetActiveSilently(source.activeSelf);
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component component in source.components)
            {
                if (component is Transform || component.destroyed)
                {
                    continue;
                }
                Component added = (Component)Activator.CreateInstance(component.GetType());
                added.owner = copy;
                copy.components.Add(added);
                map[component] = added;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }
    }
}
