/*
 * Base MonoBehaviour whose Assign hook does nothing unless a subclass overrides it.
 */
namespace Biped
{
    using Rewired;
    using UnityEngine;

    public abstract class CreatureGoodMotionUnit : MonoBehaviour
    {
        public virtual void Assign(ref CreatureGoodMotion motion)
        {
        }
    }
}
