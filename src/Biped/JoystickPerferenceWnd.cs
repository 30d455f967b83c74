using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Biped
{
    /// <summary>
    /// The LimbPanel alignment.
    /// </summary>
    public enum JoystickAlign
    {
        /// <summary>
        /// RightToLeft is pinned to 0 and is the default.
        /// </summary>
        RightToLeft = 0,
        LeftToRight,
    }
    /// <summary>
    /// Joystick Display Icon
    /// </summary>
    public enum JoystickIcon
    {
        /// <summary>
        /// ButtonA is pinned to 0; the four icons take 0 to 3 in declared order.
        /// </summary>
        ButtonA = 0,
        ButtonB,
        ButtonX,
        ButtonY,
    }
}
