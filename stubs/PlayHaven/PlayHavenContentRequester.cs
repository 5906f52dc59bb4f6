// Plain stand-in for the PlayHaven ad plug-in: the level scripts hold requesters but never call
// them.
using UnityEngine;

namespace PlayHaven {

    public class PlayHavenContentRequester : MonoBehaviour { }
}
