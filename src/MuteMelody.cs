/*
 * Keeps one music player alive across scene loads and destroys later copies. It pauses in scenes
 * above index 3.
 */
using UnityEngine;

public class MuteMelody : MonoBehaviour {
	public static MuteMelody Instance = null;
	private float pos;
	void Start () {
		
		if (Instance == null)
		{
			Instance = this;
			
			GetComponent<AudioSource>().Play();

			DontDestroyOnLoad(this);
		}
		else
		{
			DestroyImmediate(gameObject);
		}
		
	}

	public void OnLevelWasLoaded (int level) {
		AudioSource audioSource = GetComponent<AudioSource> ();
		if (level <= 3 && !audioSource.isPlaying) {
			audioSource.Play ();
                // Time is set after Play, so music resumes at the time saved when it paused.
                audioSource.time = pos;
		}
		else if (level > 3 && audioSource.isPlaying) {
                pos = audioSource.time;
			audioSource.Pause();
		}
	}
}
