/*
 * Runs a creature's two-limb default attach logic each tick and reports whether any of its own
 * attachable parts is being held. Init caches input, ragdoll and skeleton before it builds the
 * left and right CreatureLimbDefaultAttach, whose constructor reads the input and ragdoll limbs.
 * The limbs call IsSelfAttach, IsMutualAttach and IsMultiAttach before they stick to a target.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// 角色默认持拿组件
    /// </summary>
    public class CreatureDefaultAttach : CreatureComponent
    {
        [System.NonSerialized]
        public CreatureInput input;
        [System.NonSerialized]
        public CreatureRagdoll ragdoll;
        [System.NonSerialized]
        public CreatureSkeleton skeleton;
        [System.NonSerialized]
        public List<CreatureAttachable> attachableList;
        [System.NonSerialized]
        public CreatureLimbDefaultAttach leftLimb;
        [System.NonSerialized]
        public CreatureLimbDefaultAttach rightLimb;
        [System.NonSerialized]
        public CreatureLimbDefaultAttach[] limbs;
        /// <summary>
        /// 身体持拿标记,这个值反应任意四肢是否有身体接触,用于外界判断是否处于身体碰撞队列里
        /// </summary>
        [System.NonSerialized]
        public bool bodyAttachedTag;
        //投掷物体速度，垂直位移部分
        public float throwVelV = 7.2f;
        //投掷物体速度，关节物理部分
        public float throwImpulseVMax = 32f;
        //用于判定抛掷的下界速度，如果关节到身体的速度高于这个值就发生抛掷
        public float throwJointSpeedMin = 4f;
        //用于增加抛掷的下界速度，抛掷速度会根据到这个值插值
        public float throwJointSpeedMax = 48f;

        public override CreatureComponentType ComponentType
        {
            get
            {
                return CreatureComponentType.CCT_DefaultAttach;
            }
        }

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            this.input = creature.input;
            this.ragdoll = creature.ragdoll;
            this.skeleton = creature.skeleton;
            this.attachableList = new List<CreatureAttachable>(GetComponentsInChildren<CreatureAttachable>());
            // Must follow the input and ragdoll assignments above, because the limb constructor
            // indexes their limbs 0 and 1.
            this.leftLimb = new CreatureLimbDefaultAttach(this, 0);
            this.rightLimb = new CreatureLimbDefaultAttach(this, 1);
            this.limbs = new CreatureLimbDefaultAttach[2] { this.leftLimb, this.rightLimb };
        }

        public override void Tick(int tickID)
        {
            // Limbs update first, so bodyAttachedTag already reflects holds made or released in
            // this same tick.
            AttachFixedUpdate();
            AttachableFixedUpdate();
        }

        private void AttachFixedUpdate()
        {
            for (int i = 0; i < 2; i++)
            {
                this.limbs[i].OnFixedUpdate();
            }
        }

        /// <summary>
        /// ORs over every attachable's limbList; an empty attachableList leaves the tag false.
        /// </summary>
        private void AttachableFixedUpdate()
        {
            bool tempTag = false;
            foreach (CreatureAttachable aAttachable in this.attachableList)
            {
                tempTag |= aAttachable.limbList.Count > 0;
            }
            this.bodyAttachedTag = tempTag;
        }

        public bool IsSelfAttach(CreatureAttachable creatureAttachable)
        {
            for (int i = 0; i < this.attachableList.Count; i++)
            {
                if (this.attachableList[i] == creatureAttachable)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the creature that owns the target already holds one of this creature's
        /// attachables with a limb in REACH, so two creatures cannot stick to each other at once.
        /// Returns false when no CreatureDefaultAttach is found on the target or its parents.
        /// </summary>
        public bool IsMutualAttach(CreatureAttachable creatureAttachable)
        {
            CreatureDefaultAttach attachCreatureDefaultAttach = creatureAttachable.GetComponentInParent<CreatureDefaultAttach>();
            if (!attachCreatureDefaultAttach)
            {
                return false;
            }
            for (int i = 0; i < 2; i++)
            {
                if (attachCreatureDefaultAttach.limbs[i].attachState == CreatureLimbAttachState.REACH && attachableList.Contains(attachCreatureDefaultAttach.limbs[i].attachAttachable))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when one of this creature's own limbs already holds the target in REACH and the
        /// target has alignPassiveTag set; targets without that tag can be held by both limbs.
        /// </summary>
        public bool IsMultiAttach(CreatureAttachable creatureAttachable)
        {
            for (int i = 0; i < 2; i++)
            {
                if (limbs[i].attachState == CreatureLimbAttachState.REACH && limbs[i].attachAttachable == creatureAttachable && creatureAttachable.alignPassiveTag)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
