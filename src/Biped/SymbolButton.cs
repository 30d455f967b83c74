/*
 * Entity component whose Init caches the first child Rigidbody, that Rigidbody's attach material
 * and a non-trigger mesh collider beneath it; its Tick does nothing.
 */
using System;
using UnityEngine;

namespace Biped
{
    public class SymbolButton : EntityLogicComponent
    {
        public override EntityComponentType ComponentType => EntityComponentType.ECT_SymbolButton;

        [NonSerialized]
        public Rigidbody rig;
        [NonSerialized]
        public MeshCollider meshCol;
        [NonSerialized]
        public CreatureAttachMaterial attachMat;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            rig = GetComponentInChildren<Rigidbody>();

            attachMat = rig.GetComponent<CreatureAttachMaterial>();

            // When several non-trigger mesh colliders exist, the last one found is kept.
            foreach (var meshCollider in rig.GetComponentsInChildren<MeshCollider>())
            {
                if (!meshCollider.isTrigger)
                {
                    this.meshCol = meshCollider;
                }
            }
        }


        public override void Tick(int tickID)
        {
            
        }
    }
}
