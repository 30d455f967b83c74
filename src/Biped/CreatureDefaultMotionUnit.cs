/*
 * Base for motion unit components; the default Assign does nothing, so a unit that sets values
 * overrides it.
 */
using UnityEngine;

namespace Biped
{
    public abstract class CreatureDefaultMotionUnit : MonoBehaviour
    {
        public virtual void Assign(ref CreatureDefaultMotion motion)
        {

        }
    }
}
