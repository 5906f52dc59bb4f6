/*
 * Plays the attached audio source from the first instance to start.
 */
using UnityEngine;

public class LevelMelody : MonoBehaviour {
	public static LevelMelody Instance = null;

	void Start () {

		if (Instance == null)
		{
			Instance = this;

			GetComponent<AudioSource>().Play();
		}

	}	
}
