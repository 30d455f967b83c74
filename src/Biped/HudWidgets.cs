using UnityEngine;

namespace Biped
{
    /// <summary>
    /// Marks the root of the 3D objects that a cutscene menu shows in world space.
    /// </summary>
    public class WorldSpaceObjUINode : MonoBehaviour
    {
    }

    /// <summary>
    /// Notice shown while the connection to the online service is tried again.
    /// </summary>
    public class TryingReconnectPopup : MonoSingleton<TryingReconnectPopup>
    {
        public void Show()
        {
            gameObject.SetActive(true);
        }
    }
}
