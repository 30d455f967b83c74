/*
 * Locks all six linear and angular motions of the assigned ConfigurableJoint when Freeze is
 * called; nothing here unlocks them.
 */
using UnityEngine;

namespace Biped
{
    public class FreezeJoint : MonoBehaviour
    {
        public ConfigurableJoint joint;

        public void Freeze()
        {
            joint.xMotion = ConfigurableJointMotion.Locked;
            joint.yMotion = ConfigurableJointMotion.Locked;
            joint.zMotion = ConfigurableJointMotion.Locked;
            joint.angularXMotion = ConfigurableJointMotion.Locked;
            joint.angularYMotion = ConfigurableJointMotion.Locked;
            joint.angularZMotion = ConfigurableJointMotion.Locked;
        }
    }
}
