/*
 * Component whose Awake is empty, so attaching it does nothing.
 */
using UnityEngine;

public class RemoveAd : MonoBehaviour {
	void Awake() {
	}
}
