/*
 * At Init, stores the drag and angular drag of each local ragdoll part's rigidbody in dragParams,
 * one entry per CreaturePart index from 0 to CP_NUM. Tick does nothing, so the stored values stay
 * as they were at Init.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureDrag : CreatureLogicComponent
    {
        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_CreatureDrag; }
        }

        DragParam[] dragParams;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            dragParams = new DragParam[(int) CreaturePart.CP_NUM];
            for (int i = 0; i < dragParams.Length; ++i)
            {

                var ragdoll = creature.localRagdoll;
                var rig = ragdoll.GetPart(i).rigidbody;
                dragParams[i].drag = rig.drag;
                dragParams[i].angularDrag = rig.angularDrag;

            }
        }

        public override void Tick(int tickID)
        {

        }
    }
}
