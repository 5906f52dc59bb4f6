using UnityEngine;

/// <summary>
/// Lists this subclass in the component menu. It adds nothing to UIButtonSound.
/// </summary>
[AddComponentMenu("NGUI/Interaction/My Button Sound")]

public class MyUISound : UIButtonSound {

	// Use this for initialization
	void Start () {
	
	}
}
