/*
 * Stores an integer segmentIndex on a GameObject and has no behaviour.
 */
using UnityEngine;

namespace Biped
{
    public class Segment : MonoBehaviour
    {
        public int segmentIndex;
    }
}
