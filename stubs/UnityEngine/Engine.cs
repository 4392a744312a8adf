/*
 * Stand-in of the game engine: the frame loop and the scenes. Engine is the host's side, used by
 * the example and the tests and by no script: it registers the build list, runs frames, presses
 * keys and puts touches, and clears the world.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float frameTime = 1f / 60f;

        public static bool quitCalled;

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<GameObject> doomed = new List<GameObject>();
        static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static List<(string name, Action create)> buildList = new List<(string, Action)>();
        internal static int activeScene;
        internal static int? nextScene;
        static double time;
        static int frame;

        /// <summary>
        /// Registers the scenes in build order, each with the code that creates its objects, and
        /// loads the first one.
        /// </summary>
        public static void Start(params (string name, Action create)[] scenes)
        {
            buildList = scenes.ToList();
            activeScene = 0;
            scenes[0].create();
        }

        public static void PressKey(KeyCode key)
        {
            Input.keys.Add(key);
        }

        public static void PutTouches(params Touch[] touches)
        {
            Input.touches = touches;
        }

        /// <summary>
        /// Runs one frame: Start, Update, the coroutines, then the scene load and the destroys.
        /// </summary>
        public static void Frame()
        {
            frame++;
            time += Time.deltaTime;
            foreach (MonoBehaviour behaviour in Running())
            {
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            // Each frame sends only Start and Update; Unity also sends FixedUpdate, LateUpdate,
            // OnEnable and other messages, which no script receives here.
            foreach (MonoBehaviour behaviour in Running())
            {
                if (behaviour.started)
                {
                    Send(behaviour, "Update");
                }
            }
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutine.stopped && !coroutine.owner.isDestroyed && coroutine.frame < frame && time >= coroutine.resumeAt - 1e-6)
                {
                    Step(coroutine);
                }
            }
            coroutines.RemoveAll(c => c.stopped || c.owner.isDestroyed);
            Input.keys.Clear();
            Input.touches = new Touch[0];
            if (nextScene != null)
            {
                activeScene = nextScene.Value;
                nextScene = null;
                foreach (GameObject gameObject in objects.Where(o => !o.keep).ToArray())
                {
                    Kill(gameObject);
                }
                buildList[activeScene].create();
            }
            foreach (GameObject gameObject in doomed.ToArray())
            {
                Kill(gameObject);
            }
            doomed.Clear();
        }

        /// <summary>
        /// Destroys every object and resets time, input, the platform and the random numbers.
        /// </summary>
        public static void Clear()
        {
            foreach (GameObject gameObject in objects.ToArray())
            {
                Kill(gameObject);
            }
            doomed.Clear();
            coroutines.Clear();
            nextScene = null;
            time = 0;
            Time.timeScale = 1f;
            Input.keys.Clear();
            Input.touches = new Touch[0];
            Application.platform = RuntimePlatform.WindowsPlayer;
            // A clear fixes the screen at 1000 pixels high, where Unity reports the display's real
            // height.
            Screen.height = 1000;
            // Random numbers restart from seed 1 after each clear, so runs repeat; Unity seeds its
            // generator differently on each launch.
            Random.generator = new System.Random(1);
            quitCalled = false;
        }

        internal static IEnumerable<GameObject> Active()
        {
            return objects.Where(o => o.activeInHierarchy).ToArray();
        }

        internal static void Add(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
            if (behaviour.gameObject.activeInHierarchy)
            {
                Send(behaviour, "Awake");
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in coroutines.Where(c => c.owner == owner))
            {
                coroutine.stopped = true;
            }
        }

        static IEnumerable<MonoBehaviour> Running()
        {
            return behaviours.Where(b => b.enabled && !b.isDestroyed && b.gameObject.activeInHierarchy).ToArray();
        }

        static void Kill(GameObject gameObject)
        {
            gameObject.destroyed = true;
            objects.Remove(gameObject);
            behaviours.RemoveAll(b => b.gameObject == gameObject);
        }

        static void Send(MonoBehaviour behaviour, string message)
        {
            (Type, string) key = (behaviour.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                method = messages[key] = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Error(e.InnerException);
            }
        }

        /// <summary>
        /// Runs a coroutine to its next yield; one that throws ends there.
        /// </summary>
        static void Step(Coroutine coroutine)
        {
            try
            {
                if (!coroutine.routine.MoveNext())
                {
                    coroutine.stopped = true;
                    return;
                }
            }
            catch (Exception e)
            {
                coroutine.stopped = true;
                Error(e);
                return;
            }
            WaitForSeconds wait = coroutine.routine.Current as WaitForSeconds;
            coroutine.frame = frame;
            coroutine.resumeAt = time + (wait != null ? wait.seconds : 0);
        }

        static void Error(Exception e)
        {
            Console.Error.WriteLine("[error] " + e.GetType().Name + ": " + e.Message);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    /// <summary>
    /// A load takes effect at the end of the frame.
    /// </summary>
    public static class SceneManager
    {
        public static int sceneCountInBuildSettings { get { return Engine.buildList.Count; } }

        public static Scene GetActiveScene()
        {
            return new Scene { buildIndex = Engine.activeScene };
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.nextScene = sceneBuildIndex;
        }

        public static void LoadScene(string sceneName)
        {
            int index = Engine.buildList.FindIndex(s => s.name == sceneName);
            if (index < 0)
            {
                Console.Error.WriteLine("[error] Scene '" + sceneName + "' is not in the build list");
                return;
            }
            LoadScene(index);
        }
    }
}
