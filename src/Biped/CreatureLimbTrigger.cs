/*
 * Only exposes a CreatureLimbChecker reference; adds no behaviour of its own.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureLimbTrigger : AOIBehaviour
    {
        public CreatureLimbChecker limbChecker;
    }
}
