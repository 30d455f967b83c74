/*
 * Store tab item component with no members of its own.
 */
using UnityEngine;

namespace Biped
{
    public class StoreUITabItem : MonoBehaviour
    {
    }
}
