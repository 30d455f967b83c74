/*
 * Switch with no behaviour of its own; its value changes only through calls to the inherited
 * ValueChanged.
 */
using UnityEngine;

namespace Biped
{
    public class ToggleSwitch : Switch
    {
        // hot load not support prop
        public override EntityComponentType ComponentType => EntityComponentType.ECT_ToggleSwitch;
        public override void Tick(int tickID)
        {
            base.Tick(tickID);

        }
    }
}
