/*
 * An Area that reports AreaType.VEHICLE; Vehicle finds one among its children as driverArea.
 */
using UnityEngine;

namespace Biped
{
    public class VehicleArea : Area
    {
        public override AreaType areaType
        {
            get
            {
                return AreaType.VEHICLE;
            }
        }

    }
}
