using System;
using UnityEngine;

public class Shownumber : MonoBehaviour {
    public int status;
    public UILabel Number;
    public GameObject Lock;
    public GameObject White;
    public GameObject Green;
    public GameObject Gold;
    public GameObject Medal;

    /// <summary>
    /// state follows StatusLevel: Lock shows the lock, Open white with the number, Pass green, and
    /// Well gold with the medal. White is only ever switched on here, and any other value leaves
    /// just White visible.
    /// </summary>
    public void ShowNum(int state) {

        NGUITools.SetActive(Lock, false);
        NGUITools.SetActive(Green, false);
        NGUITools.SetActive(Gold, false);
        NGUITools.SetActive(Medal, false);

        NGUITools.SetActive(Number.gameObject, false);

        status = state;
        switch (state) {
            case (int)Settings.StatusLevel.Lock:
                NGUITools.SetActive(White, true);
                NGUITools.SetActive(Lock, true);
                break;
            case (int)Settings.StatusLevel.Open:
                NGUITools.SetActive(White, true);
                NGUITools.SetActive(Number.gameObject, true);
                break;
            case (int)Settings.StatusLevel.Pass:
                NGUITools.SetActive(Green, true);
                NGUITools.SetActive(Number.gameObject, true);
                break;
            case (int)Settings.StatusLevel.Well:
                NGUITools.SetActive(Gold, true);
                NGUITools.SetActive(Number.gameObject, true);
                NGUITools.SetActive(Medal, true);
                break;
        }
    }

    /// <summary>
    /// Locked buttons ignore clicks. The level number is parsed from the label text, and level 1
    /// goes to the Tutorial scene.
    /// </summary>
    void OnClick() {
        if (status > (int)Settings.StatusLevel.Lock) {
            try {
                Settings.CurrentLevel = Convert.ToInt32(Number.text);
                if (Settings.CurrentLevel == 1) {
                    Application.LoadLevel("Tutorial");
                } else {
                    Application.LoadLevel("LevelPack" + Settings.CurrentLevelPack);
                }

            } catch (Exception) {
                Settings.CurrentLevel = 100;
                Settings.CurrentLevelPack = 4;
                Application.LoadLevel("LevelPack4");

            }
        }
    }
}
