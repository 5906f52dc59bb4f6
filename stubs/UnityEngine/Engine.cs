// Plain stand-in for the Unity engine (UnityEngine): the frame loop, scenes, input and the small
// static services. EngineHost is the surface for the host program (the example and the tests): it
// registers the scenes, loads one, steps frames and gives input for one frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine {

    /// <summary>
    /// EngineHost drives every frame itself. Step advances Time.time by FixedStep and runs Start on
    /// each behaviour not yet started, repeating until none are left. It then broadcasts
    /// FixedUpdate and Update by reflection, runs due Invoke calls and coroutines, and broadcasts
    /// OnGUI. Deferred destroys and a requested scene load come last, so LoadLevel takes effect
    /// only after the rest of the frame. Input given through PressKey, Touch or ReleaseMouse lasts
    /// a single Step. Reset clears every shared list and raises Resetting.
    /// </summary>
    public static class EngineHost {
        public const float FixedStep = 0.02f;

        static readonly List<KeyValuePair<string, Action>> _scenes = new List<KeyValuePair<string, Action>>();
        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<Object> _toDestroy = new List<Object>();
        static readonly List<KeyValuePair<Behaviour, string>> _invokes = new List<KeyValuePair<Behaviour, string>>();
        static readonly List<float> _invokeTimes = new List<float>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
        static string _pendingLoad;
        static bool _justLoaded;

        /// <summary>Checks that other stand-ins add: true while they still have motion to finish.</summary>
        public static readonly List<Func<bool>> BusyChecks = new List<Func<bool>>();

        /// <summary>Raised by Reset, so other stand-ins drop their state too.</summary>
        public static event Action Resetting;

        /// <summary>Every line the game logged, exceptions included.</summary>
        public static readonly List<string> Log = new List<string>();

        public static string SceneName { get; private set; }
        public static int SceneIndex { get; private set; }

        public static IEnumerable<GameObject> Objects {
            get { foreach (GameObject go in _objects.ToArray()) if (!go.destroyed) yield return go; }
        }

        /// <summary>Scenes take their build index in the order they are added.</summary>
        public static void AddScene(string name, Action build) { _scenes.Add(new KeyValuePair<string, Action>(name, build)); }

        public static bool HasScene(string name) { return _scenes.FindIndex(s => s.Key == name) >= 0; }

        /// <summary>Loads a scene now, as Application.LoadLevel does at the end of a frame.</summary>
        public static void LoadScene(string name) {
            _pendingLoad = name;
            LoadPending();
        }

        public static bool Busy {
            get { return _pendingLoad != null || _invokes.Count > 0 || BusyChecks.Exists(check => check()); }
        }

        /// <summary>One frame: Start, FixedUpdate, Update, invokes, coroutines, OnGUI, destroys, loads.</summary>
        public static void Step() {
            Time.time += FixedStep;
            _justLoaded = false;
            RunStarts();
            Broadcast("FixedUpdate");
            Broadcast("Update");
            RunInvokes();
            RunCoroutines();
            GUI.Captions.Clear();
            Broadcast("OnGUI");
            Input.Clear();
            FlushDestroys();
            LoadPending();
        }

        /// <summary>Steps until nothing is pending, at least once and at most maxSeconds of game time.</summary>
        public static void Settle(float maxSeconds = 10f) {
            float end = Time.time + maxSeconds;
            do {
                Step();
            } while ((Busy || _justLoaded) && Time.time < end);
            Step();
        }

        public static void Run(float seconds) {
            float end = Time.time + seconds - FixedStep / 2;
            while (Time.time < end) Step();
        }

        public static void PressKey(KeyCode key) { Input.keys.Add(key); }

        public static void Touch(Vector2 position, TouchPhase phase) {
            Input.touches = new[] { new Touch { position = position, phase = phase } };
        }

        public static void ReleaseMouse(int button) { Input.mouseUp.Add(button); }

        /// <summary>A click on an object with an enabled collider sends it OnClick; false when it has none.</summary>
        public static bool Click(GameObject go) {
            Collider collider = go.GetComponent<Collider>();
            if (collider == null || !collider.enabled) return false;
            go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            return true;
        }

        /// <summary>Sends OnApplicationQuit to every behaviour, as Unity does when the program ends.</summary>
        public static void Quit() {
            foreach (GameObject go in Objects) go.SendMessage("OnApplicationQuit", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>Destroys every object, those kept across loads too, and starts the clock again.</summary>
        public static void Reset() {
            foreach (GameObject go in Objects) if (go.transform.parent == null) DestroyNow(go);
            _objects.Clear();
            _toDestroy.Clear();
            _invokes.Clear();
            _invokeTimes.Clear();
            _coroutines.Clear();
            _pendingLoad = null;
            Input.Clear();
            Log.Clear();
            Random.Reset();
            Time.time = 0;
            Application.lastOpenedURL = null;
            if (Resetting != null) Resetting();
        }

        internal static void Register(GameObject go) { _objects.Add(go); }

        internal static void RequestLoad(string name) {
            if (HasScene(name)) _pendingLoad = name;
            else Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
        }

        static void LoadPending() {
            if (_pendingLoad == null) return;
            string name = _pendingLoad;
            _pendingLoad = null;
            foreach (GameObject go in Objects) {
                if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            }
            SceneIndex = _scenes.FindIndex(s => s.Key == name);
            SceneName = name;
            _scenes[SceneIndex].Value();
            foreach (GameObject go in Objects) {
                if (go.activeInHierarchy) go.SendMessage("OnLevelWasLoaded", SceneIndex, SendMessageOptions.DontRequireReceiver);
            }
            _justLoaded = true;
        }

        internal static IEnumerable<Object> FindAll(Type type) {
            foreach (GameObject go in Objects) {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component component in go.components.ToArray()) {
                    if (!component.destroyed && type.IsInstanceOfType(component)) yield return component;
                }
            }
        }

        static IEnumerable<Behaviour> Behaviours() {
            foreach (GameObject go in Objects) {
                foreach (Component component in go.components.ToArray()) {
                    if (component is Behaviour) yield return (Behaviour)component;
                }
            }
        }

        static bool Runs(Behaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        static void RunStarts() {
            List<Behaviour> waiting;
            do {
                waiting = new List<Behaviour>(Behaviours()).FindAll(b => !b.started && Runs(b));
                foreach (Behaviour b in waiting) {
                    if (b.started || !Runs(b)) continue;
                    b.started = true;
                    CallLifeCycle(b, "Start");
                }
            } while (waiting.Count > 0);
        }

        static void Broadcast(string message) {
            foreach (Behaviour b in new List<Behaviour>(Behaviours())) {
                if (b.started && Runs(b)) CallLifeCycle(b, message);
            }
        }

        internal static void Awake(Behaviour b) { CallLifeCycle(b, "Awake"); }

        static void CallLifeCycle(Behaviour b, string message) {
            MethodInfo method = FindMethod(b.GetType(), message, false);
            if (method != null) Call(b, method, null);
        }

        /// <summary>
        /// The most derived method of that name, of any visibility, without parameters or, when
        /// withValue is set, with one.
        /// </summary>
        internal static MethodInfo FindMethod(Type type, string name, bool withValue) {
            string key = type.FullName + ":" + name + ":" + withValue;
            MethodInfo found;
            if (_methods.TryGetValue(key, out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(Component); t = t.BaseType) {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    int count = m.GetParameters().Length;
                    if (m.Name == name && (count == 0 || (withValue && count == 1))) {
                        found = m;
                        break;
                    }
                }
            }
            _methods[key] = found;
            return found;
        }

        /// <summary>An exception is logged and the frame goes on, as in Unity.</summary>
        internal static object Call(object target, MethodInfo method, object value) {
            object[] args = null;
            ParameterInfo[] parameters = method.GetParameters();
            if (parameters.Length == 1) {
                Type type = parameters[0].ParameterType;
                args = new[] { value == null && type.IsValueType ? Activator.CreateInstance(type) : value };
            }
            try {
                return method.Invoke(target, args);
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException);
            } catch (ArgumentException e) {
                Debug.LogException(e);
            }
            return null;
        }

        internal static void Invoke(Behaviour b, string methodName, float delay) {
            _invokes.Add(new KeyValuePair<Behaviour, string>(b, methodName));
            _invokeTimes.Add(Time.time + delay);
        }

        static void RunInvokes() {
            for (int i = 0; i < _invokes.Count; i++) {
                if (_invokeTimes[i] > Time.time + 1e-4f) continue;
                KeyValuePair<Behaviour, string> call = _invokes[i];
                _invokes.RemoveAt(i);
                _invokeTimes.RemoveAt(i--);
                if (call.Key.destroyed) continue;
                MethodInfo method = FindMethod(call.Key.GetType(), call.Value, false);
                if (method != null) Call(call.Key, method, null);
                else Debug.LogError("Trying to Invoke method: " + call.Key.GetType().Name + "." + call.Value + " couldn't be called.");
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
            Coroutine coroutine = new Coroutine { owner = owner, routine = routine };
            if (Advance(coroutine)) _coroutines.Add(coroutine);
            return coroutine;
        }

        static bool Advance(Coroutine coroutine) {
            try {
                if (!coroutine.routine.MoveNext()) return false;
            } catch (Exception e) {
                Debug.LogException(e);
                return false;
            }
            // Only WaitForSeconds delays here: any other yielded value, a nested coroutine
            // included, resumes on the next frame, whereas Unity waits for a yielded coroutine to
            // finish.
            WaitForSeconds wait = coroutine.routine.Current as WaitForSeconds;
            coroutine.resumeAt = Time.time + (wait != null ? wait.seconds : 0);
            return true;
        }

        static void RunCoroutines() {
            foreach (Coroutine coroutine in _coroutines.ToArray()) {
                if (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy) {
                    _coroutines.Remove(coroutine);
                } else if (coroutine.resumeAt <= Time.time + 1e-4f && !Advance(coroutine)) {
                    _coroutines.Remove(coroutine);
                }
            }
        }

        internal static void Destroy(Object obj, bool now) {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (now) DestroyNow(obj);
            else if (!_toDestroy.Contains(obj)) _toDestroy.Add(obj);
        }

        static void FlushDestroys() {
            while (_toDestroy.Count > 0) {
                Object obj = _toDestroy[0];
                _toDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        static void DestroyNow(Object obj) {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go == null) {
                Component component = (Component)obj;
                if (component is Behaviour) CallLifeCycle((Behaviour)component, "OnDestroy");
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                return;
            }
            foreach (Transform child in go.transform) DestroyNow(child.gameObject);
            foreach (Component component in go.components.ToArray()) {
                if (component is Behaviour) CallLifeCycle((Behaviour)component, "OnDestroy");
                component.destroyed = true;
            }
            go.destroyed = true;
            if (go.transform.parent != null) go.transform.parent._children.Remove(go.transform);
            _objects.Remove(go);
        }
    }

    public static class Time {
        public static float time { get; internal set; }
        /// <summary>
        /// Always FixedStep (0.02), whatever the frame, unlike Unity, where deltaTime is the
        /// measured frame time scaled by timeScale.
        /// </summary>
        public static float deltaTime { get { return EngineHost.FixedStep; } }
        public static float timeScale = 1f;
        /// <summary>
        /// Equals game time, so it moves only through Step, unlike Unity, where it counts real
        /// seconds.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }
    }

    public static class Screen {
        /// <summary>
        /// A fixed portrait size of 720 by 1280, unlike Unity, which reports the real screen or
        /// window size.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    public enum KeyCode { Space, Escape, UpArrow, DownArrow, LeftArrow, RightArrow }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch {
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>What the host gave for this one frame: a key goes down and up in the same frame.</summary>
    public static class Input {
        internal static readonly List<KeyCode> keys = new List<KeyCode>();
        internal static readonly List<int> mouseUp = new List<int>();

        public static Touch[] touches { get; internal set; }
        public static int touchCount { get { return touches.Length; } }

        static Input() { touches = new Touch[0]; }

        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
        /// <summary>
        /// Reads the same list as GetKeyDown, while in Unity the release of a key comes in a later
        /// frame than the press.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) { return keys.Contains(key); }
        public static bool GetMouseButtonUp(int button) { return mouseUp.Contains(button); }

        internal static void Clear() {
            keys.Clear();
            mouseUp.Clear();
            touches = new Touch[0];
        }
    }

    public enum SystemLanguage { English, French, German, Russian, Spanish, Unknown }

    public static class Application {
        /// <summary>The last address OpenURL was given, for the host.</summary>
        public static string lastOpenedURL;

        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadLevel(string name) { EngineHost.RequestLoad(name); }

        public static void OpenURL(string url) {
            lastOpenedURL = url;
            Debug.Log("OpenURL: " + url);
        }

        /// <summary>The folder in PERSISTENT_DATA_PATH, else persistent/ in the current folder.</summary>
        public static string persistentDataPath {
            get {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                // Unity uses a fixed folder for each platform; here the folder comes from an
                // environment variable or sits under the working directory, and it is created on
                // every read.
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static SystemLanguage systemLanguage {
            get {
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName) {
                    case "en": return SystemLanguage.English;
                    case "fr": return SystemLanguage.French;
                    case "de": return SystemLanguage.German;
                    case "ru": return SystemLanguage.Russian;
                    case "es": return SystemLanguage.Spanish;
                }
                // Any other language, Italian for example, gives Unknown here, while Unity reports
                // it by name.
                return SystemLanguage.Unknown;
            }
        }
    }

    public static class Resources {
        /// <summary>Reads Resources/path.xml beside the program as a TextAsset; null when missing.</summary>
        public static Object Load(string path) {
            // Unity loads any asset type from Resources folders in the build; here only an .xml
            // file beside the program is read, and always as a TextAsset.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".xml");
            return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) : null;
        }
    }

    public static class Debug {
        public static void Log(object message) { Write(Convert.ToString(message)); }
        public static void LogError(object message) { Write("Error: " + message); }
        public static void LogException(Exception exception) { Write(exception.GetType().Name + ": " + exception.Message); }

        static void Write(string line) {
            EngineHost.Log.Add(line);
            Console.WriteLine(line);
        }
    }

    public static class SystemInfo {
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        /// <summary>
        /// A fixed "Host" in place of the device's model name.
        /// </summary>
        public static string deviceModel { get { return "Host"; } }
    }

    /// <summary>Draws nothing; it keeps the captions of this frame's buttons for the host's view.</summary>
    public static class GUI {
        public static readonly List<string> Captions = new List<string>();

        public static bool Button(Rect position, string text) {
            Captions.Add(text);
            // Always false, since nothing is drawn or clicked, unlike Unity, which returns true in
            // the frame the button is clicked.
            return false;
        }
    }
}
