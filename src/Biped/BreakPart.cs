/*
 * Makes every ConfigurableJoint on this GameObject breakable by any force by setting its break
 * force to zero.
 */
using UnityEngine;

namespace Biped
{
    public class BreakPart : MonoBehaviour
    {
        public void Break()
        {
            ConfigurableJoint[] joints = gameObject.GetComponents<ConfigurableJoint>();
            for(int tempI=0;tempI<joints.Length;tempI++)
            {
                joints[tempI].breakForce = 0;
            }
        }
    }
}
