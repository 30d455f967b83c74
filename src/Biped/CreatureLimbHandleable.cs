/*
 * Collects the limbs that hold one object and keeps the average of their moveDir in handleDir,
 * recomputed on each add and each physics step. The component destroys itself at the first
 * FixedUpdate after its list becomes empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class CreatureLimbHandleable : MonoBehaviour {
        public List<CreatureLimb> handleLimbs = new List<CreatureLimb>();

        public Vector3 handleDir;

        public void AddLimb(CreatureLimb limb) {
            handleLimbs.Add(limb);
            UpdateHandleDir();
        }
        public void RemoveLimb(CreatureLimb limb) {
            handleLimbs.Remove(limb);
        }
        public void FixedUpdate() {
            if (handleLimbs.Count == 0) {
                Destroy(this);
            } else {
                UpdateHandleDir();
            }
        }

        private void UpdateHandleDir() {
            handleDir = Vector3.zero;
            foreach (var l in handleLimbs) {
                handleDir += l.moveDir;
            }
            // Never divides by zero: AddLimb adds before calling, and FixedUpdate checks Count
            // first. Two limbs with moveDir (1,0,0) and (0,0,1) give (0.5,0,0.5).
            handleDir /= handleLimbs.Count;
        }
    }
}
