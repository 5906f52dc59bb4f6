// Plain stand-in for the Unity engine (UnityEngine): objects, components and the transform tree.
// Nothing is drawn; the host (EngineHost) runs their life cycle one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

    /// <summary>
    /// Holds the object, component and transform classes that the game code uses. Instantiate
    /// copies a whole tree, and SendMessage calls methods by name through EngineHost.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object {
        static int _lastId;
        int _id = ++_lastId;
        internal bool destroyed;
        string _name = string.Empty;

        public virtual string name { get { return _name; } set { _name = value; } }

        /// <summary>A destroyed object compares equal to null, as in Unity.</summary>
        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b) {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && destroyed; }
        public override int GetHashCode() { return _id; }
        public override string ToString() { return name; }

        /// <summary>A copy with a new id, not yet destroyed.</summary>
        internal Object CloneObject() {
            // MemberwiseClone copies every field, including private and unserialized ones, and
            // leaves lists and arrays shared with the original; Unity copies only serialized
            // fields and gives the copy its own arrays.
            Object copy = (Object)MemberwiseClone();
            copy._id = ++_lastId;
            copy.destroyed = false;
            return copy;
        }

        public static void Destroy(Object obj) { EngineHost.Destroy(obj, false); }
        public static void DestroyImmediate(Object obj) { EngineHost.Destroy(obj, true); }

        /// <summary>
        /// In this stub a child object marks its root to be kept. Unity instead warns and keeps
        /// nothing unless the target is a root object or a component on one.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectOfType(typeof(T)) as T; }

        public static Object FindObjectOfType(Type type) {
            foreach (Object found in EngineHost.FindAll(type)) return found;
            return null;
        }

        /// <summary>Active objects only; the array's element type is the type asked for.</summary>
        public static Object[] FindObjectsOfType(Type type) {
            List<Object> found = new List<Object>(EngineHost.FindAll(type));
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            Object copy = Instantiate(original);
            Transform t = copy is GameObject ? ((GameObject)copy).transform : ((Component)copy).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        /// <summary>
        /// Copies the whole tree of the original. Fields of the copied components that pointed inside
        /// the tree point at the copies; fields that pointed outside it stay.
        /// </summary>
        public static Object Instantiate(Object original) {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject root = Copy(source, copies);
            root.name = source.name + "(Clone)";
            foreach (Object copy in copies.Values) {
                if (copy is Component && !(copy is Transform)) Remap(copy, copies);
            }
            foreach (Object copy in copies.Values) {
                if (copy is Behaviour) EngineHost.Awake((Behaviour)copy);
            }
            return copies[original];
        }

        static GameObject Copy(GameObject source, Dictionary<Object, Object> copies) {
            GameObject go = new GameObject(source.name);
            go.tag = source.tag;
            go.active = source.activeSelf;
            copies[source] = go;
            copies[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localScale = source.transform.localScale;
            go.transform.localEulerAngles = source.transform.localEulerAngles;
            foreach (Component component in source.components) {
                if (component is Transform || component.destroyed) continue;
                Component copy = (Component)component.CloneObject();
                if (copy is Behaviour) ((Behaviour)copy).started = false;
                copy.Attach(go);
                copies[component] = copy;
            }
            foreach (Transform child in source.transform) {
                Transform childCopy = Copy(child.gameObject, copies).transform;
                childCopy._parent = go.transform;
                go.transform._children.Add(childCopy);
            }
            return go;
        }

        static void Remap(Object copy, Dictionary<Object, Object> copies) {
            for (Type type = copy.GetType(); type != typeof(Component); type = type.BaseType) {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (!typeof(Object).IsAssignableFrom(field.FieldType)) continue;
                    Object value = field.GetValue(copy) as Object;
                    Object mapped;
                    if (!ReferenceEquals(value, null) && copies.TryGetValue(value, out mapped)) field.SetValue(copy, mapped);
                }
            }
        }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool keepOnLoad;
        readonly Transform _transform;

        public string tag = "Untagged";

        public GameObject(string name) {
            this.name = name;
            _transform = new Transform();
            _transform.Attach(this);
            EngineHost.Register(this);
        }

        public GameObject() : this("New Game Object") { }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy {
            get { return active && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// This stub only sets the flag; Unity also runs OnEnable or OnDisable on the object's
        /// behaviours.
        /// </summary>
        public void SetActive(bool value) { active = value; }

        /// <summary>
        /// In this stub a tag that was never defined just compares unequal, where Unity reports an
        /// error that the tag is not defined.
        /// </summary>
        public bool CompareTag(string value) { return tag == value; }

        public T GetComponent<T>() where T : Component { return GetComponent(typeof(T)) as T; }

        public Component GetComponent(Type type) {
            foreach (Component component in components) {
                if (!component.destroyed && type.IsInstanceOfType(component)) return component;
            }
            return null;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>Awake runs at once, as the component is added.</summary>
        public Component AddComponent(Type type) {
            Component component = (Component)Activator.CreateInstance(type);
            component.Attach(this);
            if (component is Behaviour) EngineHost.Awake((Behaviour)component);
            return component;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        /// <summary>
        /// Calls the method of that name, private ones too, on every behaviour of this object. A
        /// method without a parameter is called even when a value is sent.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options) {
            bool received = false;
            foreach (Component component in components.ToArray()) {
                if (component.destroyed || !(component is Behaviour)) continue;
                MethodInfo method = EngineHost.FindMethod(component.GetType(), methodName, true);
                if (method == null) continue;
                received = true;
                EngineHost.Call(component, method, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver) {
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name + "!");
            }
        }
    }

    public class Component : Object {
        GameObject _gameObject;

        internal void Attach(GameObject go) {
            _gameObject = go;
            go.components.Add(this);
        }

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject.transform; } }
        public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public T GetComponent<T>() where T : Component { return _gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
        public bool CompareTag(string value) { return _gameObject.CompareTag(value); }
        public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { _gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { _gameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) {
            _gameObject.SendMessage(methodName, value, options);
        }
    }

    /// <summary>
    /// position is the parent's position plus localPosition, and eulerAngles likewise; scale and
    /// rotation do not reach the children.
    /// </summary>
    public class Transform : Component, IEnumerable {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; }
        public Vector3 localEulerAngles { get; set; }
        /// <summary>
        /// Here rotation is stored apart from localEulerAngles and eulerAngles and never follows
        /// them, while in Unity both describe the same rotation.
        /// </summary>
        public Quaternion rotation { get; set; }

        public Transform() {
            localScale = Vector3.one;
            rotation = Quaternion.identity;
        }

        public Vector3 position {
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        public Vector3 eulerAngles {
            get { return _parent == null ? localEulerAngles : _parent.eulerAngles + localEulerAngles; }
            set { localEulerAngles = _parent == null ? value : value - _parent.eulerAngles; }
        }

        /// <summary>Setting the parent keeps the world position.</summary>
        public Transform parent {
            get { return _parent; }
            set {
                Vector3 world = position;
                if (_parent != null) _parent._children.Remove(this);
                _parent = value;
                if (value != null) value._children.Add(this);
                position = world;
            }
        }

        public Transform root { get { return _parent == null ? this : _parent.root; } }
        public int childCount { get { return _children.Count; } }

        public Transform GetChild(int index) { return _children[index]; }
        public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }
    }

    public class Behaviour : Component {
        internal bool started;

        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        public void Invoke(string methodName, float time) { EngineHost.Invoke(this, methodName, time); }

        public Coroutine StartCoroutine(string methodName) {
            return StartCoroutine((IEnumerator)EngineHost.FindMethod(GetType(), methodName, false).Invoke(this, null));
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }
    }

    public class Coroutine {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeAt;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Collider : Component {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class Renderer : Component {
        public bool enabled = true;
    }

    /// <summary>Orthographic, looking along +z; one world unit is one pixel.</summary>
    public class Camera : Behaviour {
        public Vector3 WorldToScreenPoint(Vector3 position) {
            Vector3 eye = transform.position;
            return new Vector3(position.x - eye.x + Screen.width / 2f, position.y - eye.y + Screen.height / 2f, position.z - eye.z);
        }

        public Ray ScreenPointToRay(Vector3 position) {
            Vector3 eye = transform.position;
            return new Ray(new Vector3(position.x + eye.x - Screen.width / 2f, position.y + eye.y - Screen.height / 2f, eye.z), Vector3.forward);
        }
    }

    /// <summary>No audio device: time runs while the source plays.</summary>
    public class AudioSource : Behaviour {
        public bool mute;
        public float volume = 1;
        public float time;

        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }

        void Update() {
            if (isPlaying) time += Time.deltaTime;
        }
    }

    public class TextAsset : Object {
        public string text { get; private set; }

        public TextAsset(string text) { this.text = text; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute {
        public AddComponentMenu(string menuName) { }
    }
}
