/*
 * Sets up a single color block: Init finds the child rigidbody, its attach material and its
 * non-trigger box collider, then disables that collider so the block starts without solid
 * collision. ColorBlockCluster later toggles boxCol and attachMat. Tick does nothing.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Biped
{
    [SelectionBase]
    public class ColorBlock : EntityLogicComponent
    {
        [NonSerialized]
        public Rigidbody rig;
        [NonSerialized]
        public BoxCollider boxCol;
        [NonSerialized]
        public CreatureAttachMaterial attachMat;

        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_ColorBlock; }
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            rig = GetComponentInChildren<Rigidbody>();
            attachMat = rig.GetComponent<CreatureAttachMaterial>();

            var boxColliders = rig.GetComponentsInChildren<BoxCollider>();
            foreach (var boxCollider in boxColliders)
            {
                // If there are several non-trigger boxes, the last one found is kept.
                if(!boxCollider.isTrigger)
                {
                    boxCol = boxCollider;
                }
            }

            boxCol.enabled = false;
        }

        public override void Tick(int tickID)
        {

        }
    }
}
