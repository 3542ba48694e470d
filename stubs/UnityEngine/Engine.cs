// Stand-in for the Unity engine's player loop, scenes, time, input, application, logging and
// player prefs. Engine is not a Unity API: it is the stand-in's own small frame loop, which the
// player and the tests drive, and the place where the host registers the code that builds each
// scene, since engine scenes are not written.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<Component> s_PendingAwake = new List<Component>();
        private static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        internal static readonly List<AsyncOperation> s_Loads = new List<AsyncOperation>();
        internal static HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_KeysPressed = new HashSet<KeyCode>();
        private static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        private static bool s_Building;
        internal static NetworkReachability? s_Reachability;

        /// <summary>Set by Application.Quit: the host's frame loop ends.</summary>
        public static bool HasQuit { get; internal set; }

        public static void AddScene(string name, Action build)
        {
            s_Scenes[name] = build;
        }

        internal static bool HasScene(string name)
        {
            return name != null && s_Scenes.ContainsKey(name);
        }

        /// <summary>The host presses a key: Input.GetKeyUp sees it during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            s_KeysPressed.Add(key);
        }

        /// <summary>A test's own setting of the reachability; null reads the machine again.</summary>
        public static void SetReachability(NetworkReachability? value)
        {
            s_Reachability = value;
        }

        /// <summary>Ends everything, kept objects too, as a fresh start of the player would.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray())
                go.DestroyNow();
            s_Coroutines.Clear();
            s_Loads.Clear();
            s_KeysUp.Clear();
            s_KeysPressed.Clear();
            s_Reachability = null;
            HasQuit = false;
            Debug.logger.logEnabled = true;
        }

        /// <summary>Runs frames for the given real seconds, paced by Application.targetFrameRate.</summary>
        public static void Run(float seconds)
        {
            double end = s_Clock.Elapsed.TotalSeconds + seconds;
            do
            {
                double frameEnd = s_Clock.Elapsed.TotalSeconds + 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
                Tick();
                int wait = (int)((frameEnd - s_Clock.Elapsed.TotalSeconds) * 1000);
                if (wait > 0)
                    Thread.Sleep(wait);
            } while (s_Clock.Elapsed.TotalSeconds < end && !HasQuit);
        }

        /// <summary>One frame: Start, Update, coroutines, then scene loads.</summary>
        public static void Tick()
        {
            Time.time = (float)s_Clock.Elapsed.TotalSeconds;
            Time.frameCount++;
            s_KeysUp = s_KeysPressed;
            s_KeysPressed = new HashSet<KeyCode>();
            foreach (GameObject go in s_Objects.ToArray())
            {
                foreach (Component comp in go.m_Components.ToArray())
                {
                    if (!(comp is MonoBehaviour) || comp.m_Destroyed || !go.activeInHierarchy)
                        continue;
                    if (!comp.m_Started)
                    {
                        comp.m_Started = true;
                        Send(comp, "Start", null);
                    }
                    if (!comp.m_Destroyed)
                        Send(comp, "Update", null);
                }
            }
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                // A coroutine here stops only when its owner is destroyed or it is stopped; Unity
                // also stops every coroutine of an object when that object is deactivated.
                if (co.m_Owner == null)
                    s_Coroutines.Remove(co);
                else if (Time.frameCount > co.m_Frame && Time.time >= co.m_ResumeAt && !Step(co))
                    s_Coroutines.Remove(co);
            }
            foreach (AsyncOperation op in s_Loads.ToArray())
            {
                if (op.progress >= 0.9f && op.allowSceneActivation)
                {
                    s_Loads.Remove(op);
                    LoadNow(op.m_Scene, op.m_Additive);
                    op.isDone = true;
                }
                else
                {
                    // Progress climbs by 0.3 each frame up to 0.9, whatever the scene holds, so a
                    // load becomes ready on the fourth frame; Unity's progress follows the real
                    // loading work.
                    op.progress = Math.Min(0.9f, op.progress + 0.3f);
                }
            }
            s_KeysUp.Clear();
        }

        // An additive load keeps the scene that is open, and it stays the active one.
        internal static void LoadNow(string name, bool additive = false)
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (ReferenceEquals(go.transform.parent, null) && !go.m_KeepOnLoad && !additive)
                    go.DestroyNow();
            }
            s_Building = true;
            try
            {
                s_Scenes[name]();
            }
            finally
            {
                s_Building = false;
            }
            if (!additive)
                SceneManager.s_Active = new Scene(name);
            Component[] pending = s_PendingAwake.ToArray();
            s_PendingAwake.Clear();
            foreach (Component comp in pending)
                Awake(comp);
        }

        internal static void Added(Component comp)
        {
            // Awake goes out even when the object is inactive in this stub; Unity holds Awake back
            // until the object first becomes active.
            if (!(comp is MonoBehaviour) || comp.gameObject.m_IsAsset)
                return;
            if (s_Building)
                s_PendingAwake.Add(comp);
            else
                Awake(comp);
        }

        private static void Awake(Component comp)
        {
            if (comp.m_Awoken || comp.m_Destroyed)
                return;
            comp.m_Awoken = true;
            // Only Awake is sent here; Unity follows it with OnEnable on an active object, and
            // this stub never sends OnEnable.
            Send(comp, "Awake", null);
        }

        /// <summary>Makes an object an asset, as a prefab is: out of every scene and never found.</summary>
        public static void MakeAsset(GameObject go)
        {
            go.m_IsAsset = true;
            go.m_KeepOnLoad = true;
            s_Objects.Remove(go);
            foreach (Transform child in go.transform)
                MakeAsset(child.gameObject);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine };
            if (Step(co))
                s_Coroutines.Add(co);
            return co;
        }

        private static bool Step(Coroutine co)
        {
            try
            {
                if (!co.m_Routine.MoveNext())
                    return false;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
            // Any yield other than WaitForSeconds, such as a nested IEnumerator or an
            // AsyncOperation, waits one frame here; Unity waits for that routine or operation to
            // finish.
            WaitForSeconds wait = co.m_Routine.Current as WaitForSeconds;
            co.m_ResumeAt = wait == null ? 0 : Time.time + wait.m_Seconds;
            co.m_Frame = Time.frameCount;
            return true;
        }

        // Calls the named method, public or private, with no parameter or with the value.
        internal static bool Send(Component comp, string method, object value)
        {
            for (Type type = comp.GetType(); type != null; type = type.BaseType)
            {
                foreach (MethodInfo info in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (info.Name != method)
                        continue;
                    ParameterInfo[] ps = info.GetParameters();
                    object[] args = null;
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                        args = new object[] { value };
                    else if (ps.Length != 0)
                        continue;
                    try
                    {
                        info.Invoke(comp, args);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogError(e.InnerException);
                    }
                    return true;
                }
            }
            return false;
        }
    }

    public sealed class AsyncOperation
    {
        internal string m_Scene;
        internal bool m_Additive;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public static class Time
    {
        /// <summary>Real seconds since start, read at the start of each frame.</summary>
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        public static bool GetKeyUp(KeyCode key)
        {
            return Engine.s_KeysUp.Contains(key);
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        public static string dataPath
        {
            // This stub gives the program's base folder; in Unity, dataPath points at the
            // project's Assets folder or the player's data folder.
            get { return AppContext.BaseDirectory.TrimEnd('/'); }
        }

        public static NetworkReachability internetReachability
        {
            get
            {
                if (Engine.s_Reachability.HasValue)
                    return Engine.s_Reachability.Value;
                // Any interface that is up and not loopback counts as a local network, so this
                // stub never reports ReachableViaCarrierDataNetwork, as Unity can.
                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                        return NetworkReachability.ReachableViaLocalAreaNetwork;
                }
                return NetworkReachability.NotReachable;
            }
        }

        public static void Quit()
        {
            Engine.HasQuit = true;
        }
    }

    public class Logger
    {
        public bool logEnabled = true;
    }

    public static class Debug
    {
        public static readonly Logger logger = new Logger();

        public static void Log(object message)
        {
            if (logger.logEnabled)
                Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            if (logger.logEnabled)
                Console.Error.WriteLine(message);
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live in memory for this process only, unlike Unity, which saves player prefs to
        /// disk so they last between runs.
        /// </summary>
        private static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            return s_Values.TryGetValue(key, out object value) && value is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            s_Values[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return s_Values.TryGetValue(key, out object value) && value is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            s_Values[key] = value;
        }

        public static bool HasKey(string key)
        {
            return s_Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            s_Values.Remove(key);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        internal static Scene s_Active;

        public static Scene GetActiveScene()
        {
            return s_Active;
        }

        public static void LoadScene(string sceneName)
        {
            // The load happens at once, inside the call, and an unknown name throws from the scene
            // table; Unity finishes the load in the next frame and logs an error for an unknown
            // scene.
            Engine.LoadNow(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!Engine.HasScene(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded");
                return null;
            }
            AsyncOperation op = new AsyncOperation { m_Scene = sceneName, m_Additive = mode == LoadSceneMode.Additive };
            Engine.s_Loads.Add(op);
            return op;
        }
    }
}
