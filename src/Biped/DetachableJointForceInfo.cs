/*
 * A value type holding one force record: its kind, a count, a distance, and stress and shear
 * vectors. The constructor copies each argument into the matching field.
 */
using UnityEngine;

namespace Biped
{
    public struct DetachableJointForceInfo
    {
        public DetachableJointForceType type;
        public int count;
        public float distance;
        public Vector3 stress;
        public Vector3 shear;

        public DetachableJointForceInfo(DetachableJointForceType forceType, int forceCount, float forceDistance, Vector3 forceStress, Vector3 forceShear)
        {
            this.type = forceType;
            this.count = forceCount;
            this.distance = forceDistance;
            this.stress = forceStress;
            this.shear = forceShear;
        }
    }
}
