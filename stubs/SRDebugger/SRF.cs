// Stand-in for SRDebugger / SRF (Stompy Robot), namespace SRF: the MonoBehaviour bases that the game's debug
// pages derive from. No debug panel is shown.
using UnityEngine;

namespace SRF
{
    public abstract class SRMonoBehaviour : MonoBehaviour
    {
    }

    public abstract class SRMonoBehaviourEx : SRMonoBehaviour
    {
    }
}
