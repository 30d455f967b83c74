/*
 * Declares an empty component that carries no fields or behaviour.
 */
using UnityEngine;

namespace Biped
{
    public class StaticMeshLayerConverter : MonoBehaviour
    {
    }
}
