using UnityEngine;

/// <summary>
/// Marker type for finding the loading overlay. Help.Start looks for it with FindObjectOfType.
/// </summary>
public class loading : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}
}
