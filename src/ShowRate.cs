using UnityEngine;

public class ShowRate : MonoBehaviour {
    public UILabel rate;

	void Start () {
	    if (!Settings.isPlayMoreTwoLevels && !Settings.isPushRate) {
	        rate.enabled = true;
	    }
	}

    void Rate() {
        rate.enabled = false;
	    Settings.isPushRate = true;
#if UNITY_ANDROID
        Application.OpenURL("market://details?id=com.example.cubepuzzle");
#endif
	}
}
