// Plain stand-in for Orthello 2D (OT, OTObject, OTSprite, OTAnimatingSprite): sprites are
// GameObjects and nothing is drawn. It keeps what the game relies on: prototypes, overlap
// collisions, drag and drop, clicks; animations and sounds only record their names.
using System.Collections.Generic;
using UnityEngine;

public static class OT {
    static int _created;

    /// <summary>
    /// A copy of the prototype of that name among the children of the scene's "Prototypes"
    /// object. The copy is active, its protoType is that name and its own name is unique.
    /// </summary>
    public static OTSprite CreateSprite(string protoName) {
        foreach (GameObject go in EngineHost.Objects) {
            if (go.name != "Prototypes" || go.transform.parent != null) continue;
            foreach (Transform child in go.transform) {
                if (child.name != protoName) continue;
                GameObject copy = (GameObject)Object.Instantiate(child.gameObject);
                copy.name = protoName + " " + ++_created;
                copy.SetActive(true);
                OTSprite sprite = copy.GetComponent<OTSprite>();
                sprite.protoType = protoName;
                return sprite;
            }
        }
        Debug.LogError("Orthello: no prototype " + protoName);
        return null;
    }

    /// <summary>The host's drag: start, move to the point, find the drop target, end.</summary>
    public static bool Drag(OTObject sprite, Vector2 to) {
        if (!sprite.draggable || !sprite.registerInput) return false;
        if (sprite.onDragStart != null) sprite.onDragStart(sprite);
        sprite.position = to;
        sprite.dropTarget = null;
        foreach (OTObject other in OTObject.all) {
            if (other == sprite || !other.registerInput || !other.gameObject.activeInHierarchy) continue;
            if (other.collider == null || !other.collider.enabled || !other.worldRect.Contains(to)) continue;
            if (sprite.dropTarget == null || other.depth <= sprite.dropTarget.depth) sprite.dropTarget = other;
        }
        if (sprite.onDragEnd != null) sprite.onDragEnd(sprite);
        return true;
    }

    /// <summary>The host's click: the mouse button goes up this frame over the sprite.</summary>
    public static bool Click(OTObject sprite) {
        if (!sprite.registerInput) return false;
        EngineHost.ReleaseMouse(0);
        if (sprite.onInput != null) sprite.onInput(sprite);
        return true;
    }
}

public class OTObject : MonoBehaviour {
    public delegate void ObjectDelegate(OTObject owner);

    internal static readonly List<OTObject> all = new List<OTObject>();
    HashSet<OTObject> _touching;

    public string protoType = string.Empty;
    public bool collidable;
    public bool registerInput;
    public bool draggable;
    public bool passive;
    public float dragAlpha = 1;
    public int dragDepth;

    public ObjectDelegate onDragStart;
    public ObjectDelegate onDragEnd;
    public ObjectDelegate onInput;
    public ObjectDelegate onCollision;
    public ObjectDelegate onStay;
    public OTObject collisionObject;
    public OTObject dropTarget;

    void Awake() {
        if (GetComponent<Renderer>() == null) gameObject.AddComponent<Renderer>();
        if (GetComponent<Collider>() == null) gameObject.AddComponent<BoxCollider>();
        _touching = new HashSet<OTObject>();
        all.Add(this);
    }

    void OnDestroy() { all.Remove(this); }

    public Transform otTransform { get { return transform; } }
    public Renderer otRenderer { get { return renderer; } }

    public Vector2 position {
        get { return transform.position; }
        set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
    }

    public Vector2 worldPosition { get { return position; } set { position = value; } }

    public Vector2 size {
        get { return transform.localScale; }
        set { transform.localScale = new Vector3(value.x, value.y, transform.localScale.z); }
    }

    public Vector2 worldSize { get { return size; } set { size = value; } }

    public int depth {
        get { return (int)transform.position.z; }
        set { transform.position = new Vector3(transform.position.x, transform.position.y, value); }
    }

    public float rotation {
        get { return transform.localEulerAngles.z; }
        set { transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, value); }
    }

    public bool visible { get { return otRenderer.enabled; } set { otRenderer.enabled = value; } }

    public Rect worldRect {
        get { return new Rect(position.x - size.x / 2, position.y - size.y / 2, size.x, size.y); }
    }

    public void ChildOf(GameObject parent) { transform.parent = parent.transform; }

    bool Collides { get { return collidable && collider != null && collider.enabled && gameObject.activeInHierarchy; } }

    /// <summary>
    /// onCollision once when this sprite's rectangle starts to overlap another collidable one,
    /// then onStay while the overlap lasts.
    /// </summary>
    void FixedUpdate() {
        if (!Collides) {
            _touching.Clear();
            return;
        }
        foreach (OTObject other in all.ToArray()) {
            if (other == this || this == null) continue;
            bool overlaps = other.Collides && worldRect.Overlaps(other.worldRect);
            if (!overlaps) {
                _touching.Remove(other);
                continue;
            }
            collisionObject = other;
            if (_touching.Add(other)) {
                if (onCollision != null) onCollision(this);
            } else if (onStay != null) {
                onStay(this);
            }
        }
    }
}

public class OTSprite : OTObject {
    public float alpha = 1;
    public Color tintColor = Color.white;
    public string frameName = string.Empty;
}

public class OTAnimatingSprite : OTSprite {
    /// <summary>The animation last asked for, and whether it plays.</summary>
    public string animationName = string.Empty;
    public bool isPlaying;

    public void PlayOnce(string name) { Play(name); }
    public void PlayLoop(string name) { Play(name); }
    public void Stop() { isPlaying = false; }
    public void ShowFrame(int index) { frameName = animationName + "_" + (index + 1); }
    public void Pauze() { isPlaying = false; }
    public void Resume(bool fromPause) { isPlaying = true; }

    void Play(string name) {
        animationName = name;
        isPlaying = true;
    }
}

public class OTSound {
    public readonly string name;

    public OTSound(string name) { this.name = name; }
}

public class OTTween { }
