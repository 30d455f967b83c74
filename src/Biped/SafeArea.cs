/*
 * Area of type SAFE adding nothing to the base Area.
 */
using UnityEngine;

namespace Biped
{
    public class SafeArea : Area
    {
        public override AreaType areaType
        {
            get { return AreaType.SAFE; }
        }
    }
}
