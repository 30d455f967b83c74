/*
 * Area of type FREEZE with no data beyond the base Area.
 */
using UnityEngine;

namespace Biped
{
    public class FreezeArea : Area
    {
        public override AreaType areaType { get { return AreaType.FREEZE; } }
    }
}
