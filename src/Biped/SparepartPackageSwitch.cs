/*
 * Fires senseEvent with the number of sensed spareparts when the package's senseTag falls from
 * true to false while its state is SENSED. The record starts true, so a package whose tag is false
 * on the first tick while SENSED fires at once.
 */
using System;
using UnityEngine;

namespace Biped
{
    [SwitchSynchronizeClass]
    public class SparepartPackageSwitch : Switch
    {
        // hot load not support prop
        public override EntityComponentType ComponentType => EntityComponentType.ECT_SparepartPackageSwitch;
        public SwitchEvent senseEvent;
        [NonSerialized]
        public SparepartPackage package;
        [NonSerialized]
        public bool senseTagRecord = true;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            package = GetComponent<SparepartPackage>();
        }

        public override void Tick(int tickID)
        {
            base.Tick(tickID);
            EventFixedUpdate();
        }

        void EventFixedUpdate()
        {
            if (!package)
            {
                return;
            }
            if (senseTagRecord == package.senseTag)
            {
                return;
            }

            // Only the true-to-false edge in the SENSED state fires. Any other change of senseTag
            // just updates the record below.
            if (!package.senseTag && package.state == ESparepartPackageState.SENSED)
            {
                senseEvent.Invoke(package.senseSparepartList.Count);
            }
            senseTagRecord = package.senseTag;
        }
    }
}
