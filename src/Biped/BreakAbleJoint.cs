/*
 * Reports whether this entity's joint has broken. On the authoritative side it checks whether the
 * ConfigurableJoint component is gone; on other sides it returns breakFlag, which this code never
 * sets itself. Init fills TrackTransform with this object's transform only when none was assigned
 * and the side is authoritative.
 */
using UnityEngine;

namespace Biped
{
    public class BreakAbleJoint : EntityLogicComponent
    {
        public override EntityComponentType ComponentType
        {
            get
            {
                return EntityComponentType.ECT_BreakAbleJoint;
            }
        }

        public override void Init (EntityID id, int tickID)
        {
            base.Init(id,tickID);
            if (!TrackTransform && gameAuthority)
            {
                TrackTransform = this.transform;
            }
        }

        public bool breakFlag = false;
        public Transform TrackTransform;
        public bool IsBreak
        {
            get
            {
                if (gameAuthority)
                {
                    return(GetComponent<ConfigurableJoint>() == null);
                }
                else
                {
                    return breakFlag;
                }
            }
        }
    }
}
