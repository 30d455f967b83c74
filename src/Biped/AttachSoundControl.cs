/*
 * Each frame, rebuilds the group effect's ignore list from the creatures currently attached
 * through child CreatureAttachMaterial components. As a result, CollisionSoundGroupEffect.Play
 * skips hits against any ragdoll part of a creature holding this object. Updates stop whenever the
 * area-of-interest flag disables the component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
	[RequireComponent(typeof(CollisionSoundGroupEffect))]
	public class AttachSoundControl : AOIBehaviour
	{
		private CollisionSoundGroupEffect groupEffect;

		private CreatureAttachMaterial[] attachMaterialArray;

		private List<Creature> creatureList = new List<Creature>();

		private void Awake()
		{
			this.groupEffect = base.GetComponent<CollisionSoundGroupEffect>();
			this.attachMaterialArray = base.GetComponentsInChildren<CreatureAttachMaterial>();
		}

		public override void DoAOIUpdate(bool flag)
		{
			base.DoAOIUpdate(flag);
			base.enabled = flag;
		}

		/// <summary>
		/// Both lists are cleared first so a creature that lets go drops out on the same frame;
		/// creatureList keeps each creature once even when several of its limbs are attached.
		/// </summary>
		public void Update()
		{
			this.creatureList.Clear();
			this.groupEffect.ignoreRbs.Clear();
			for (int i = 0; i < this.attachMaterialArray.Length; i++)
			{
				if (this.attachMaterialArray[i].Attached())
				{
					for (int j = 0; j < this.attachMaterialArray[i].limbList.Count; j++)
					{
						CreatureLimb creatureLimb = this.attachMaterialArray[i].limbList[j];
						if (!this.creatureList.Contains(creatureLimb.creature))
						{
							this.creatureList.Add(creatureLimb.creature);
						}
					}
				}
			}
			for (int k = 0; k < this.creatureList.Count; k++)
			{
				RagdollPart[] allParts = this.creatureList[k].localRagdoll.GetAllParts();
				for (int l = 0; l < allParts.Length; l++)
				{
					this.groupEffect.ignoreRbs.Add(allParts[l].rigidbody);
				}
			}
		}
	}
}
