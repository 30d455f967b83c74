/*
 * Defines a Unity MonoBehaviour component with a per-frame Update callback.
 */
using DG.Tweening;
using UnityEngine;

namespace Code.Debug {
    public class TrophyDebug : MonoBehaviour{
        private void Update() {

        }
    }
}
