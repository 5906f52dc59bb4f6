// Plain stand-in for Google Analytics for Unity: events and screens are printed, not sent. The
// first instance lives across scenes; later ones remove themselves.
using UnityEngine;

public class GoogleAnalytics : MonoBehaviour {
    public static GoogleAnalytics instance;

    void Awake() {
        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void LogEvent(string category, string action, string label, string screen) {
        Debug.Log("Analytics event: " + category + " / " + action + " / " + label + " / " + screen);
    }

    public void LogScreen(string screen) {
        Debug.Log("Analytics screen: " + screen);
    }
}
