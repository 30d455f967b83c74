/*
 * Area of type DEAD that also stores a DeadType chosen per instance.
 */
using UnityEngine;

namespace Biped
{
    public class DeadArea : Area
    {
        public DeadType type_;

        public override AreaType areaType { get { return AreaType.DEAD; } }
    }
}
