// Working replacement for HOTween (Holoville.HOTween), written for this project: it tweens named
// fields and properties (float, Vector2, Vector3, Color) on game time, with the calls the game
// makes. Tweens advance every frame of the engine stand-in.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween.Core {

    public static class TweenDelegate {
        public delegate void TweenCallback();
        public delegate void TweenCallbackWParms(TweenEvent data);
    }
}

namespace Holoville.HOTween {

    /// <summary>
    /// Only four ease types exist here, while HOTween's EaseType also has many others, such as
    /// EaseInQuad and EaseInOutSine.
    /// </summary>
    public enum EaseType { Linear, EaseOutCubic, EaseInOutBounce, EaseOutExpo }

    /// <summary>
    /// HOTween also offers Incremental and YoyoInverse loops; this copy has only Restart and Yoyo.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    public class TweenEvent {
        public Tweener tween;
        public object parms;
    }

    public class TweenParms {
        internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
        internal readonly List<bool> relative = new List<bool>();
        internal EaseType ease = EaseType.Linear;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal bool autoKill = true;
        internal int intId = -1;
        internal string id;
        internal TweenDelegate.TweenCallback onComplete;
        internal TweenDelegate.TweenCallbackWParms onCompleteWParms;
        internal object[] completeParms;
        internal GameObject messageTarget;
        internal string messageMethod;
        internal object messageValue;
        internal SendMessageOptions messageOptions;
        internal TweenDelegate.TweenCallback onRewinded;

        public TweenParms Prop(string propName, object endValue) { return Prop(propName, endValue, false); }

        public TweenParms Prop(string propName, object endValue, bool isRelative) {
            props.Add(new KeyValuePair<string, object>(propName, endValue));
            relative.Add(isRelative);
            return this;
        }

        public TweenParms Ease(EaseType easeType) { ease = easeType; return this; }
        public TweenParms Delay(float seconds) { delay = seconds; return this; }
        public TweenParms Loops(int count, LoopType type) { loops = count; loopType = type; return this; }
        public TweenParms AutoKill(bool active) { autoKill = active; return this; }
        public TweenParms IntId(int value) { intId = value; return this; }
        public TweenParms Id(string value) { id = value; return this; }
        public TweenParms OnComplete(TweenDelegate.TweenCallback function) { onComplete = function; return this; }
        public TweenParms OnRewinded(TweenDelegate.TweenCallback function) { onRewinded = function; return this; }

        public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms function, params object[] funcParms) {
            onCompleteWParms = function;
            completeParms = funcParms;
            return this;
        }

        /// <summary>On completion sends the message to the GameObject.</summary>
        public TweenParms OnComplete(GameObject sendMessageTarget, string methodName, object value, SendMessageOptions options) {
            messageTarget = sendMessageTarget;
            messageMethod = methodName;
            messageValue = value;
            messageOptions = options;
            return this;
        }
    }

    public class Tweener {
        readonly object _target;
        readonly float _duration;
        readonly TweenParms _parms;
        readonly MemberInfo[] _members;
        object[] _start;
        object[] _end;
        float _time;
        float _delayLeft;
        bool _backwards;

        internal Tweener(object target, float duration, TweenParms parms) {
            _target = target;
            _duration = Math.Max(duration, 1e-4f);
            _parms = parms;
            _delayLeft = parms.delay;
            _members = new MemberInfo[parms.props.Count];
            for (int i = 0; i < _members.Length; i++) {
                string name = parms.props[i].Key;
                Type type = target.GetType();
                _members[i] = (MemberInfo)type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public) ?? type.GetField(name, BindingFlags.Instance | BindingFlags.Public);
                if (_members[i] == null) throw new ArgumentException("HOTween: " + type.Name + " has no property " + name);
            }
        }

        public object target { get { return _target; } }
        public string id { get { return _parms.id; } }
        public int intId { get { return _parms.intId; } }
        public bool isPaused { get; private set; }
        public bool isComplete { get; private set; }
        internal bool isKilled { get; private set; }

        /// <summary>Playing, finite and not yet at its end.</summary>
        internal bool isRunning { get { return !isPaused && !isComplete && !isKilled && _parms.loops >= 0; } }

        public void Play() { isPaused = false; }
        public void Pause() { isPaused = true; }

        public void Kill() {
            isKilled = true;
            HOTween.tweens.Remove(this);
        }

        /// <summary>Puts the start values back and plays again from the beginning.</summary>
        public void Restart() {
            _time = 0;
            _delayLeft = _parms.delay;
            _backwards = false;
            isComplete = false;
            isPaused = false;
            if (_start != null) Apply(0, false);
        }

        /// <summary>Plays from where it is back to the start, then calls OnRewinded.</summary>
        public void PlayBackwards() {
            _backwards = true;
            isComplete = false;
            isPaused = false;
        }

        internal void Update(float dt) {
            if (isPaused || isComplete || isKilled) return;
            if (_delayLeft > 0) {
                _delayLeft -= dt;
                if (_delayLeft > 0) return;
                dt = -_delayLeft;
            }
            if (_start == null) Startup();
            float total = _duration * _parms.loops;
            if (_backwards) {
                _time = Math.Max(0, _time - dt);
                Apply(_time, false);
                if (_time <= 0) {
                    isPaused = true;
                    Callback(_parms.onRewinded);
                }
            } else {
                _time += dt;
                bool done = _parms.loops >= 0 && _time >= total;
                if (done) _time = total;
                Apply(_time, done);
                if (done) Complete();
            }
        }

        void Startup() {
            _start = new object[_members.Length];
            _end = new object[_members.Length];
            for (int i = 0; i < _members.Length; i++) {
                Type type = MemberType(_members[i]);
                _start[i] = Get(_members[i]);
                _end[i] = Convert(_parms.props[i].Value, type);
                if (_parms.relative[i]) _end[i] = Lerp(_start[i], _end[i], 1, true);
            }
        }

        void Apply(float time, bool atEnd) {
            int loop = (int)(time / _duration);
            float local = time - loop * _duration;
            if (atEnd && _parms.loops > 0) {
                loop = _parms.loops - 1;
                local = _duration;
            }
            float t = local / _duration;
            if (_parms.loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
            float eased = Ease(_parms.ease, t);
            for (int i = 0; i < _members.Length; i++) Set(_members[i], Lerp(_start[i], _end[i], eased, false));
        }

        void Complete() {
            isComplete = true;
            if (_parms.autoKill) Kill();
            Callback(_parms.onComplete);
            if (_parms.onCompleteWParms != null) {
                TweenEvent data = new TweenEvent { tween = this, parms = _parms.completeParms };
                try {
                    _parms.onCompleteWParms(data);
                } catch (Exception e) {
                    Debug.LogException(e);
                }
            }
            if (_parms.messageTarget != null) _parms.messageTarget.SendMessage(_parms.messageMethod, _parms.messageValue, _parms.messageOptions);
        }

        static void Callback(TweenDelegate.TweenCallback callback) {
            if (callback == null) return;
            try {
                callback();
            } catch (Exception e) {
                Debug.LogException(e);
            }
        }

        internal static float Ease(EaseType ease, float t) {
            switch (ease) {
                case EaseType.EaseOutCubic:
                    return (t - 1) * (t - 1) * (t - 1) + 1;
                case EaseType.EaseOutExpo:
                    return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
                case EaseType.EaseInOutBounce:
                    return t < 0.5f ? (1 - BounceOut(1 - 2 * t)) / 2 : (1 + BounceOut(2 * t - 1)) / 2;
            }
            return t;
        }

        static float BounceOut(float t) {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
            if (t < 2.5 / 2.75) return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
            return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
        }

        /// <summary>a + (b - a) * t, or a + b when adding.</summary>
        static object Lerp(object a, object b, float t, bool add) {
            if (a is float) return add ? (float)a + (float)b : (float)a + ((float)b - (float)a) * t;
            if (a is Vector2) return add ? (Vector2)a + (Vector2)b : (Vector2)a + ((Vector2)b - (Vector2)a) * t;
            if (a is Vector3) return add ? (Vector3)a + (Vector3)b : (Vector3)a + ((Vector3)b - (Vector3)a) * t;
            // Any value that is not a float, Vector2 or Vector3 is cast to Color here, so a tween
            // of any other type throws on its first frame. HOTween itself also tweens ints,
            // quaternions, rects and strings through its plugins.
            Color x = (Color)a, y = (Color)b;
            if (add) return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
            return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        }

        static object Convert(object value, Type type) {
            if (type == typeof(Vector2) && value is Vector3) return (Vector2)(Vector3)value;
            if (type == typeof(Vector3) && value is Vector2) return (Vector3)(Vector2)value;
            if (type == typeof(float) && !(value is float)) return System.Convert.ToSingle(value);
            return value;
        }

        static Type MemberType(MemberInfo member) {
            return member is PropertyInfo ? ((PropertyInfo)member).PropertyType : ((FieldInfo)member).FieldType;
        }

        object Get(MemberInfo member) {
            return member is PropertyInfo ? ((PropertyInfo)member).GetValue(_target, null) : ((FieldInfo)member).GetValue(_target);
        }

        void Set(MemberInfo member, object value) {
            if (member is PropertyInfo) ((PropertyInfo)member).SetValue(_target, value, null);
            else ((FieldInfo)member).SetValue(_target, value);
        }
    }

    public static class HOTween {
        internal static readonly List<Tweener> tweens = new List<Tweener>();
        static GameObject _driver;

        static HOTween() {
            EngineHost.BusyChecks.Add(() => tweens.Exists(t => t.isRunning));
            EngineHost.Resetting += () => tweens.Clear();
        }

        public static Tweener To(object target, float duration, TweenParms parms) {
            if (_driver == null) {
                _driver = new GameObject("HOTween");
                _driver.AddComponent<Driver>();
                UnityEngine.Object.DontDestroyOnLoad(_driver);
            }
            Tweener tweener = new Tweener(target, duration, parms);
            tweens.Add(tweener);
            return tweener;
        }

        public static void Play() { tweens.ForEach(t => t.Play()); }
        public static void Pause() { tweens.ForEach(t => t.Pause()); }
        public static void Pause(string id) { Each(t => t.id == id, t => t.Pause()); }
        public static void Restart(string id) { Each(t => t.id == id, t => t.Restart()); }
        public static void Kill(int intId) { Each(t => t.intId == intId, t => t.Kill()); }
        public static void PlayBackwards(int intId) { Each(t => t.intId == intId, t => t.PlayBackwards()); }

        /// <summary>
        /// includeNestedTweens is ignored. There are no sequences here, whereas HOTween uses the
        /// flag to include tweens nested inside sequences.
        /// </summary>
        public static List<Tweener> GetTweenersByTarget(object target, bool includeNestedTweens) {
            return tweens.FindAll(t => t.target == target);
        }

        static void Each(Predicate<Tweener> match, Action<Tweener> action) { tweens.FindAll(match).ForEach(action); }

        /// <summary>
        /// Advances the tweens once a frame. A tween whose target has been destroyed is dropped
        /// without its callbacks.
        /// </summary>
        class Driver : MonoBehaviour {
            void Update() {
                foreach (Tweener tweener in tweens.ToArray()) {
                    UnityEngine.Object unityTarget = tweener.target as UnityEngine.Object;
                    if (!ReferenceEquals(unityTarget, null) && unityTarget == null) {
                        tweens.Remove(tweener);
                        continue;
                    }
                    tweener.Update(Time.deltaTime);
                }
            }
        }
    }
}
