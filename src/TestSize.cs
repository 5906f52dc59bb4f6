using UnityEngine;

public class TestSize : MonoBehaviour {

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Shows the screen size as "width=height" on every GUI pass.
    /// </summary>
    void OnGUI()
    {
        GUI.Button(new Rect(10, 10, 400, 50),  "" + Screen.width + "=" + Screen.height);
    }
}
