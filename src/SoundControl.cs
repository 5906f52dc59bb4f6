/*
 * Syncs a sound checkbox with Settings.Mute: it starts checked when muted, and toggling it sets
 * Mute through its setter.
 */
using UnityEngine;

public class SoundControl : MonoBehaviour {
    public UICheckbox SoundCheckbox;

    void Start()
    {
        if (Settings.Mute)
        {
            SoundCheckbox.isChecked = true;
        } else
        {
            SoundCheckbox.isChecked = false;
        }

        SoundCheckbox.onStateChange = OnChangeSound;
    }


    void OnChangeSound(bool state)
    {
        Settings.Mute = state;
    }
}
