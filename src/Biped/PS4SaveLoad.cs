/*
 * Declares an empty MonoBehaviour that can be added to a GameObject but defines no behavior.
 */
using UnityEngine;

namespace Biped
{
    public class PS4SaveLoad : MonoBehaviour { }
}
