// Stand-in for the Unity player loop: the scene, messages in Unity's order, coroutines, deferred Destroy, and the
// host side that player/ and the tests drive (load a scene, step frames, keep prefabs, tap, unload, count errors).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> pendingDestroys = new List<Object>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static float fixedAccumulator;

        public static bool Loading { get; private set; }
        public static int ErrorCount { get; internal set; }
        public static readonly List<string> Log = new List<string>();
        public static IEnumerable<GameObject> SceneObjects { get { return objects.Where(go => go.InScene).ToList(); } }

        internal static IEnumerable<T> Active<T>() where T : Component
        {
            return objects.Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<T>()).ToList();
        }

        /// <summary>Objects made from here to StartScene get no messages until the scene starts.</summary>
        public static void BeginScene() { Unload(); Loading = true; }

        public static void StartScene()
        {
            Loading = false;
            foreach (var go in objects.ToList()) if (go.transform.parent == null && go.activeInHierarchy) Activate(go);
        }

        /// <summary>Takes the object out of the scene: found by nothing, updated by nothing, until copied.</summary>
        public static GameObject KeepAsPrefab(GameObject go)
        {
            go.isPrefab = true;
            go.transform.SetParent(null, false);
            return go;
        }

        public static void SetScreen(int width, int height, float dpi) { Screen.width = width; Screen.height = height; Screen.dpi = dpi; }
        public static void Tap(float x, float y) { Input.mousePosition = new Vector3(x, y, 0f); Input.tapped = true; }

        public static void Unload()
        {
            // Unload marks every object and component destroyed without sending OnDisable or
            // OnDestroy, and its PlayerPrefs.Reset drops values not yet saved. Unity sends both
            // messages when it unloads a scene, and it keeps PlayerPrefs across scene loads.
            foreach (var go in objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            objects.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            Physics.Reset();
            Time.Reset();
            fixedAccumulator = 0f;
            Input.tapped = false;
            PlayerPrefs.Reset();
            ErrorCount = 0;
            Log.Clear();
            Loading = false;
        }

        public static void Step(float deltaTime)
        {
            Time.frameCount++;
            Time.unscaledTime += deltaTime;
            // There is no maximumDeltaTime cap here. With timeScale 1, Step(1f) gives deltaTime 1
            // and runs FixedUpdate 50 times (1 / 0.02). Unity clamps deltaTime to
            // Time.maximumDeltaTime, a third of a second by default.
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            SendStarts();
            fixedAccumulator += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            while (Time.timeScale > 0f && fixedAccumulator >= Time.fixedDeltaTime)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
            }
            Time.deltaTime = frameDelta;
            SendStarts();
            Broadcast("Update");
            ResumeCoroutines(false);
            ResumeCoroutines(true);
            var due = pendingDestroys.ToList();
            pendingDestroys.Clear();
            foreach (var obj in due) DestroyNow(obj);
            Input.tapped = false;
        }

        /// <summary>OnApplicationQuit, then the scene is unloaded: every script disabled, then destroyed.</summary>
        public static void Quit()
        {
            Broadcast("OnApplicationQuit");
            var scripts = objects.Where(go => go.InScene).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
            foreach (var behaviour in scripts) Disable(behaviour);
            foreach (var behaviour in scripts.Where(b => b.awoken)) { Send(behaviour, "OnDestroy"); behaviour.awoken = false; }
            foreach (var go in objects.ToList()) if (go.transform.parent == null && go.InScene) DestroyNow(go);
        }

        private static void SendStarts()
        {
            foreach (var behaviour in Scripts())
            {
                if (behaviour.started || !behaviour.enableSent) continue;
                behaviour.started = true;
                Send(behaviour, "Start");
            }
        }

        private static List<MonoBehaviour> Scripts()
        {
            return objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
        }

        private static void Broadcast(string message)
        {
            foreach (var behaviour in Scripts())
            {
                if (behaviour.destroyed || !behaviour.isActiveAndEnabled) continue;
                if (message != "OnApplicationQuit" && !behaviour.started) continue;
                Send(behaviour, message);
            }
        }

        internal static void Send(MonoBehaviour behaviour, string message, object argument = null)
        {
            var method = Find(behaviour.GetType(), message);
            if (method == null || behaviour.destroyed) return;
            try
            {
                var result = method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { argument });
                if (result is IEnumerator routine) behaviour.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        private static MethodInfo Find(Type type, string message)
        {
            string key = type.FullName + ":" + message;
            if (methods.TryGetValue(key, out var found)) return found;
            for (var t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
            }
            methods[key] = found;
            return found;
        }

        internal static void SendToObject(GameObject go, string message, object argument)
        {
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (behaviour.isActiveAndEnabled) Send(behaviour, message, argument);
            }
        }

        internal static void Activate(GameObject go)
        {
            if (Loading || !go.activeInHierarchy) return;
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (!go.activeInHierarchy) return;
                if (!behaviour.awoken) { behaviour.awoken = true; Send(behaviour, "Awake"); }
                if (behaviour.enabledValue && !behaviour.enableSent && !behaviour.destroyed && go.activeInHierarchy)
                {
                    behaviour.enableSent = true;
                    Send(behaviour, "OnEnable");
                }
            }
            foreach (Transform child in go.transform) Activate(child.gameObject);
        }

        private static void Deactivate(GameObject go)
        {
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList()) Disable(behaviour);
            foreach (Transform child in go.transform) if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        private static void Disable(MonoBehaviour behaviour)
        {
            foreach (var c in coroutines) if (c.owner == (object)behaviour) c.done = true;
            if (!behaviour.enableSent) return;
            behaviour.enableSent = false;
            Send(behaviour, "OnDisable");
        }

        internal static void ActivityChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (Loading || now == wasActive) return;
            if (now) Activate(go); else Deactivate(go);
        }

        internal static void EnabledChanged(Behaviour component)
        {
            if (!(component is MonoBehaviour behaviour) || Loading || !component.gameObject.activeInHierarchy) return;
            if (behaviour.enabledValue) Activate(component.gameObject); else if (behaviour.enableSent) { behaviour.enableSent = false; Send(behaviour, "OnDisable"); }
        }

        internal static void ComponentAdded(Component component)
        {
            if (component is MonoBehaviour && component.gameObject.InScene) Activate(component.gameObject);
        }

        internal static void ScheduleDestroy(Object obj)
        {
            if (obj is null) return;
            pendingDestroys.Add(obj);
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var component in go.components.ToList()) if (!(component is Transform)) DestroyNow(component);
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                go.transform.destroyed = true;
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour behaviour)
                {
                    Disable(behaviour);
                    if (behaviour.awoken) Send(behaviour, "OnDestroy");
                }
                component.destroyed = true;
                component.gameObject.components.Remove(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        internal static void Advance(Coroutine coroutine)
        {
            coroutine.steppedFrame = Time.frameCount;
            try
            {
                if (!coroutine.routine.MoveNext()) { coroutine.done = true; return; }
                if (coroutine.routine.Current is WaitForSeconds wait) coroutine.resumeAt = Time.time + wait.seconds;
            }
            catch (Exception e)
            {
                coroutine.done = true;
                Debug.LogException(e);
            }
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var coroutine in coroutines.ToList())
            {
                if (coroutine.done || coroutine.owner.destroyed) { coroutines.Remove(coroutine); continue; }
                var current = coroutine.routine.Current;
                if ((current is WaitForEndOfFrame) != endOfFrame) continue;
                if (!endOfFrame && coroutine.steppedFrame == Time.frameCount) continue;
                if (current is WaitForSeconds && Time.time < coroutine.resumeAt) continue;
                if (current is Coroutine inner && !inner.done) continue;
                Advance(coroutine);
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float deltaTime { get; internal set; }
        internal static int frameCount;
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;

        internal static void Reset()
        {
            time = unscaledTime = deltaTime = 0f;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Until the host calls SetScreen, the screen is a fixed 480 by 800 at 160 dpi. Unity
        /// reports the device's real screen.
        /// </summary>
        public static int width { get; internal set; } = 480;
        public static int height { get; internal set; } = 800;
        public static float dpi { get; internal set; } = 160f;
    }

    public static class Input
    {
        internal static bool tapped;
        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Only button 0 can report a press here, and only for a Tap made before the frame is
        /// stepped, since Step clears the flag at its end. Unity reports each mouse button from
        /// real input.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && tapped; }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        /// <summary>
        /// Here persistentDataPath is a writable field that the tests set, and by default it points
        /// to a folder under local application data. In Unity it is a read-only property chosen by
        /// the platform.
        /// </summary>
        public static string persistentDataPath = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LabOutbreak");
    }

    public static class Debug
    {
        public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { EngineHost.ErrorCount++; Write("Error: " + message); }
        public static void LogException(Exception exception) { EngineHost.ErrorCount++; Write(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace); }

        private static void Write(string line)
        {
            EngineHost.Log.Add(line);
            Console.WriteLine(line);
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        private static string FilePath { get { return System.IO.Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (System.IO.File.Exists(FilePath))
                {
                    foreach (var line in System.IO.File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
                }
                return values;
            }
        }

        internal static void Reset() { values = null; }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) ? int.Parse(v) : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out var v) ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
        }
        public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture); }

        /// <summary>
        /// Values reach the file only through Save here, and Quit never calls it. Unity also writes
        /// preferences to disk when the application quits.
        /// </summary>
        public static void Save()
        {
            System.IO.Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllLines(FilePath, Values.Select(kv => kv.Key + "\t" + kv.Value));
        }
    }
}
