/*
 * Drives the level-pack selector. The checked child selects the current pack, and a set of buttons
 * shows each level's status for that pack. After a pack changes, the children's box colliders are
 * switched off, the buttons are refreshed 0.5 s later, and the colliders come back on 0.5 s after
 * that.
 */
using UnityEngine;

public class ParentCheckbox : MonoBehaviour
{
    public Shownumber[] buttons;
    public GameObject Root;

    Transform _trans;

    void Start()
    {
        // SetStateButtons runs before _trans is assigned, but it only schedules ActiveBoxColliders
        // 0.5 s ahead, by which time _trans has been set.
        SetStateButtons();
        _trans = transform;

        for (int i = 0; i < _trans.childCount; i++) {
            // Checks the child whose index matches the current pack (pack 1 is child 0).
            if (i == Settings.CurrentLevelPack-1) {
                _trans.GetChild(i).GetComponent<UICheckbox>().isChecked = true;
            }
        }

        Root.GetComponent<UIGrid>().Reposition();
    }

    void SetStateButtons()
    {
        Invoke("ActiveBoxColliders", 0.5f);
        int i = 0;
        // Button i shows level i + 1's status and is renamed with two digits, for example "03" for
        // the third button.
        foreach (var button in buttons) {
            button.ShowNum((int)Settings.GetStatusLevel(i + 1));
            button.name = string.Format("{0:D2}",i+1);

            if (button.Number != null) {
                button.Number.text = (i+1).ToString();
            }
            i += 1;
        }
    }

    void ActiveBoxColliders()
    {
        for (int i = 0; i < _trans.childCount; i++) {
            _trans.GetChild(i).GetComponent<BoxCollider>().enabled = true;
        }
    }

    void ToggleBoxColliders(bool state)
    {
        for (int i = 0; i < _trans.childCount; i++) {
            _trans.GetChild(i).GetComponent<BoxCollider>().enabled = state;
        }
    }


    // Update is called once per frame
    void Update()
    {
    }

    void OnActivate1(bool state)
    {
        // Only the checking event (state true) switches the pack. The pack's child colliders stay
        // off until the refresh re-enables them.
        if (state) {
            Settings.CurrentLevelPack = 1;
            ToggleBoxColliders(false);
            Invoke("SetStateButtons",0.5f);
        }
    }

    void OnActivate2(bool state)
    {
        if (state) {
            Settings.CurrentLevelPack = 2;
            ToggleBoxColliders(false);
            Invoke("SetStateButtons",0.5f);
        }
    }

    void OnActivate3(bool state)
    {
        if (state) {
            Settings.CurrentLevelPack = 3;
            ToggleBoxColliders(false);
            Invoke("SetStateButtons",0.5f);
        }
    }

    void OnActivate4(bool state)
    {
        if (state) {
            Settings.CurrentLevelPack = 4;
            ToggleBoxColliders(false);
            Invoke("SetStateButtons",0.5f);
        }
    }
}
