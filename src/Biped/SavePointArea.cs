/*
 * Save-point area that reports where a creature reloads. Awake logs errors when subLv or uniqueIdx
 * is not positive. Saved is true once saveFrame differs from -1. GetCreatureLoadPoint takes the
 * spawn position from a linked CheckPointArea's gender offset or, without one, from this area's
 * own offset list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    [BipedGizmo(typeof(SavePointArea),
                0.5f, 0.3f, 1f, "CheckError")]
    public class SavePointArea : Area
    {
        public int uniqueIdx;
        public int subLv;

        public CheckPointArea     loadTarget;
        public VirtualCameraBehaviour loadcamera;

        public SwitchEvent onLoad;

        public List<Vector3> offset = new List<Vector3>();
        /// <summary>
        /// -1 means not saved; any other value makes Saved true.
        /// </summary>
        [ReadOnly] public int saveFrame = -1;

        public void Awake()
        {
            if (subLv <= 0)
                Logger.LogError("savePoint area need subLv config > 0",
                                gameObject);
            if (uniqueIdx <= 0)
                Logger.LogError("savePoint area need uniqueIdx",
                                gameObject);
        }

        public override AreaType areaType { get { return AreaType.SAVEPOINT; } }

        public bool Saved
        {
            get { return saveFrame != -1; }
        }

        public Vector3 GetCreatureLoadPoint(Creature cr, int index)
        {
            if (loadTarget)
            {
                // With a load target the index is ignored, and the point is the target position
                // plus the gender offset plus half a unit up. For example, a target at (10,0,5)
                // with girl offset (0.5,0,0) gives (10.5,0.5,5).
                if (cr.playerGender == PlayerGender.PG_Girl)
                {
                    return loadTarget.transform.position + loadTarget.girlOffset
                                                         + Vector3.up / 2;
                }
                else
                {
                    return loadTarget.transform.position + loadTarget.boyOffset
                                                         + Vector3.up / 2;
                }
            }
            else
            {
                // Without a target, an index past the end of the offset list falls back to this
                // area's own position, with no upward lift.
                if (index < offset.Count)
                {
                    return transform.position + offset[index];
                }
                else
                {
                    return transform.position;
                }
            }
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
        }

        /// <summary>
        /// Returns false for any input.
        /// </summary>
        public static bool CheckError(MonoBehaviour mono)
        {
            return false;
        }
    }
}
