// Plain stand-in for NGUI, the UI widget framework: nothing is drawn, and a widget's size is its
// transform's scale. Clicks arrive as the OnClick message, sent by the host.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools {
    public static float soundVolume = 1f;

    public static void SetActive(GameObject go, bool state) {
        if (go != null) go.SetActive(state);
    }

    public static void Destroy(Object obj) {
        if (obj != null) Object.Destroy(obj);
    }
}

public static class NGUIMath {
    /// <summary>The bounds of the widgets under child, in the space of root.</summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child) {
        bool found = false;
        Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
        foreach (UIWidget widget in Under<UIWidget>(child, new List<UIWidget>())) {
            Bounds b = new Bounds(widget.transform.position - root.position, widget.transform.localScale);
            if (found) bounds.Encapsulate(b);
            else bounds = b;
            found = true;
        }
        return bounds;
    }

    /// <summary>The components of that type on t and everything under it.</summary>
    internal static List<T> Under<T>(Transform t, List<T> found) where T : Component {
        T component = t.GetComponent<T>();
        if (component != null) found.Add(component);
        foreach (Transform child in t) Under(child, found);
        return found;
    }
}

public class UIWidget : MonoBehaviour {
    public Color color = Color.white;
}

public class UILabel : UIWidget {
    public string text = string.Empty;
}

public class UISprite : UIWidget {
    public string spriteName = string.Empty;
}

public class UIPanel : MonoBehaviour { }

public class UIButtonSound : MonoBehaviour { }

/// <summary>
/// A change calls onStateChange and sends functionName with the state to eventReceiver. Checking a
/// box of a radio group unchecks the others under radioButtonRoot; a click does not uncheck it.
/// </summary>
public class UICheckbox : MonoBehaviour {
    public delegate void OnStateChange(bool state);

    public GameObject eventReceiver;
    public string functionName = "OnActivate";
    public Transform radioButtonRoot;
    public OnStateChange onStateChange;
    bool _checked;

    public bool isChecked {
        get { return _checked; }
        set {
            if (value == _checked) return;
            if (value && radioButtonRoot != null) {
                foreach (UICheckbox other in NGUIMath.Under<UICheckbox>(radioButtonRoot, new List<UICheckbox>())) {
                    if (other != this && other._checked) other.Change(false);
                }
            }
            Change(value);
        }
    }

    void OnClick() {
        if (enabled && !(radioButtonRoot != null && _checked)) isChecked = !isChecked;
    }

    void Change(bool state) {
        _checked = state;
        if (onStateChange != null) onStateChange(state);
        if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) {
            eventReceiver.SendMessage(functionName, state, SendMessageOptions.DontRequireReceiver);
        }
    }
}

public class UIEventListener : MonoBehaviour {
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    void OnClick() {
        if (onClick != null) onClick(gameObject);
    }

    public static UIEventListener Get(GameObject go) {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}

/// <summary>On a click sends functionName to target (or to its own object when there is none).</summary>
public class UIButtonMessage : MonoBehaviour {
    public GameObject target;
    public string functionName;

    void OnClick() {
        if (!enabled || string.IsNullOrEmpty(functionName)) return;
        (target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

/// <summary>Lays its children out in rows of maxPerLine cells, from the top left.</summary>
public class UIGrid : MonoBehaviour {
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    public void Reposition() {
        int x = 0, y = 0;
        foreach (Transform child in transform) {
            child.localPosition = new Vector3(x * cellWidth, -y * cellHeight, child.localPosition.z);
            if (maxPerLine > 0 && ++x >= maxPerLine) {
                x = 0;
                y++;
            }
        }
    }
}

/// <summary>Lays its children out in columns, each cell as large as the largest child plus padding.</summary>
public class UITable : MonoBehaviour {
    public int columns = 2;
    public Vector2 padding = Vector2.zero;

    public List<Transform> children {
        get {
            List<Transform> list = new List<Transform>();
            foreach (Transform child in transform) list.Add(child);
            return list;
        }
    }

    public void Reposition() {
        Vector2 cell = Vector2.zero;
        foreach (Transform child in children) {
            cell = new Vector2(Mathf.Max(cell.x, child.localScale.x), Mathf.Max(cell.y, child.localScale.y));
        }
        cell = cell + padding * 2;
        int i = 0;
        foreach (Transform child in children) {
            child.localPosition = new Vector3(padding.x + (i % columns) * cell.x, -padding.y - (i / columns) * cell.y, child.localPosition.z);
            i++;
        }
    }
}

/// <summary>Scales its object from "from" to "to" over duration while enabled.</summary>
public class TweenScale : MonoBehaviour {
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;
    public float duration = 1f;
    float _factor;

    public void Reset() {
        _factor = 0;
        transform.localScale = from;
    }

    void Update() {
        _factor = Mathf.Min(1, _factor + Time.deltaTime / duration);
        transform.localScale = Vector3.Lerp(from, to, _factor);
        if (_factor >= 1) enabled = false;
    }
}
