/*
 * Shows the story or tutorial panel that matches the current level pack when the scene starts. Its
 * public methods step from a story to its tutorial or load the pack's level scene, and Escape
 * returns to ChooseScene.
 */
using UnityEngine;

public class TutorialControl : MonoBehaviour {

    public UIPanel Story;
    public UIPanel Story4;
    public UIPanel Tutorial1;
    public UIPanel Tutorial2;
    public UIPanel Tutorial3;
    public UIPanel Tutorial4;
    
	void Start () {
        // No panel is switched on here unless a Settings instance exists.
        if (Settings.Instance != null) {
            switch (Settings.CurrentLevelPack) {
                // Pack 1 opens on the story, and SkipStory then leads to Tutorial1.
                case 1:
                    NGUITools.SetActive(Story.gameObject, true);
                    break;
                case 2:
                    NGUITools.SetActive(Tutorial2.gameObject, true);
                    break;
                case 3:
                    NGUITools.SetActive(Tutorial3.gameObject, true);
                    break;
                case 4:
                    NGUITools.SetActive(Tutorial4.gameObject, true);
                    break;
                // Pack values outside 1–4, including 0, fall back to the first tutorial.
                default:
                    NGUITools.SetActive(Tutorial1.gameObject, true);
                    break;
            }
        }
	    
	}
	
	void Update () {
	    if (Input.GetKeyUp(KeyCode.Escape)) {
            Application.LoadLevel("ChooseScene");
        }
	}

    public void SkipStory() {
        NGUITools.SetActive(Story.gameObject, false);
        NGUITools.SetActive(Tutorial1.gameObject, true);
    }

    /// <summary>
    /// Story4 is never activated in this class; this method only hides it and shows Tutorial4.
    /// </summary>
    public void SkipStory4()
    {
        NGUITools.SetActive(Story4.gameObject, false);
        NGUITools.SetActive(Tutorial4.gameObject, true);
    }

    public void SkipTutorial1() {
        Application.LoadLevel("LevelPack1");
    }

    public void SkipTutorial2() {
        Application.LoadLevel("LevelPack2");
    }

    public void SkipTutorial3() {
        Application.LoadLevel("LevelPack3");
    }

    public void SkipTutorial4() {
        Application.LoadLevel("LevelPack4");
    }
}
