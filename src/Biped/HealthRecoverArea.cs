/*
 * Area of type HEALTH storing a recovery amount field and a team ID.
 */
using UnityEngine;

namespace Biped
{
    public class HealthRecoverArea : Area
    {
        public float recoverHealthPreTime;
        public int   teamID;

        public override AreaType areaType
        {
            get { return AreaType.HEALTH; }
        }
    }
}
