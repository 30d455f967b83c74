/*
 * Groups a creature's core ragdoll part with the sensor, collision collector and attach material
 * found on its rigidbody. corePart and coreRig read through creature.ragdoll on every access, so
 * the ragdoll must exist before this constructor runs.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureCore
    {
        public Creature creature;
        public AreaSensor coreSensor;
        public CollisionCollector collisionCollector;
        public CreatureAttachMaterial coreAttachMat;
        public SimpleDoubleLeash  doubleLeash;

        public RagdollPart corePart => creature.ragdoll.corePart;
        public Rigidbody coreRig => corePart.rigidbody;

        public CreatureCore(Creature c)
        {
            creature = c;

            coreSensor = coreRig.GetComponent<AreaSensor>();
            collisionCollector = coreRig.GetComponent<CollisionCollector>();
            coreAttachMat = coreRig.GetComponent<CreatureAttachMaterial>();
        }
    }
}
