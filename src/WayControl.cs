using UnityEngine;

/// <summary>
/// Clicking shows or hides the label. The tempHelpBtn it adds also writes the save on the same
/// click.
/// </summary>
public class WayControl : MonoBehaviour {
    UILabel way;
	// Use this for initialization
	void Start () {
        way = GetComponent<UILabel>();
		gameObject.AddComponent<tempHelpBtn>();
	}
	
	// Update is called once per frame
	void Update () {
	}

    void OnClick() {
        way.enabled = !way.enabled;
    }
}
