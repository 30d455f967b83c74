/*
 * Feeds the controller on the same object from two steering valves each tick. Each valve's
 * attach-material forward becomes a wheel direction, and a group's motor is 1 while any limb holds
 * that valve.
 */
using UnityEngine;

namespace Biped
{
    public class MovingPlatformInput : EntityLogicComponent
    {
        MovingPlatformController target;

        public VehicleValve frontSteer;
        public VehicleValve backSteer;

        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_MovingPlatformInput; }
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            // The controller is looked up only at Init.
            if (target == null)
            {
                target = GetComponent<MovingPlatformController>();
            }


        }

        public override void Tick(int tickID)
        {
            base.Tick(tickID);

            if (target == null)
            {
                return;
            }

            // Without both valves set, the controller keeps its last values.
            if (frontSteer == null || backSteer == null)
            {
                return;
            }

            target.frontValveForward = frontSteer.attachMat.transform.forward;
            target.backValveForward = backSteer.attachMat.transform.forward;

            target.frontMotor = frontSteer.attachMat.limbCount > 0 ? 1 : 0;
            target.backMotor = backSteer.attachMat.limbCount > 0 ? 1 : 0;
        }

    }
}
