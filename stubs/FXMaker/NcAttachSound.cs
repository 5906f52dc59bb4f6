// Plain stand-in for FXMaker's NcAttachSound, the sound of the win stars: no audio device, it
// keeps its volume.
using UnityEngine;

public class NcAttachSound : MonoBehaviour {
    public float m_fVolume = 1f;
}
