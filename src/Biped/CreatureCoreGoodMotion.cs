/*
 * Gives per-creature core data: the first part of the motion's part list plus live views of the
 * creature core's attach material and collision collector.
 */
using UnityEngine;


namespace Biped
{
    public class CreatureCoreGoodMotion
    {
        public CreatureGoodMotion motion;
        /// <summary>
        /// Taken from partList[0] in the constructor, so the list must be non-empty.
        /// </summary>
        public CreaturePartGoodMotion corePart;

        public float alignCoreAngle;

        /// <summary>
        /// Both properties read through motion.creature.core on each access; nothing is cached.
        /// </summary>
        public CreatureAttachMaterial coreAttachMat
        {
            get { return motion.creature.core.coreAttachMat; }
        }

        public CollisionCollector coreCollisionCollector
        {
            get { return motion.creature.core.collisionCollector; }
        }

        public CreatureCoreGoodMotion(CreatureGoodMotion cGM)
        {
            this.motion = cGM;
            this.corePart = cGM.partList[0];
        }
    }
}
