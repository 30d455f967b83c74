/*
 * Sets boostTick to the current TimeCounter.TickID on every tick in which the BoostZone on the
 * same object holds any enter record; TrampolineEffect watches for the value to change.
 */
using UnityEngine;

namespace Biped
{
    public class Trampoline : EntityLogicComponent
    {
        [System.NonSerialized]
        public BoostZone boostZone;
        [System.NonSerialized]
        public int boostTick;


        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_Trampoline; }
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            boostZone = GetComponent<BoostZone>();
        }

        public override void Tick(int tickID)
        {
            BoostFixedUpdate();
        }

        private void BoostFixedUpdate()
        {
            if (boostZone.boostRigEnterRecordList.Count > 0)
            {
                // While a body stays recorded, this value moves on every tick.
                boostTick = TimeCounter.TickID;
            }
        }
    }
}
