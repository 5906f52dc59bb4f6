/*
 * Hides BackPause while this object's checkbox is checked, and shows it again when unchecked.
 */
using UnityEngine;

public class DisableSprite : MonoBehaviour {

    public GameObject BackPause;
	

	void Start () {
        GetComponent<UICheckbox>().onStateChange = OnChangeState;
	}
	
	void Update () {
	
	}

    void OnChangeState(bool mCheck) {
        NGUITools.SetActive(BackPause, !mCheck);
    }
}
