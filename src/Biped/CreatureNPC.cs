/*
 * NPC creature component that ensures a bubble dialog handler exists on Awake. Init finds its
 * CreatureSimpleAI and the creature's BehaviorTree. That tree is driven by hand: Tick advances it
 * through BehaviorManager only when gameAuthority is true, and OnRespawn restarts it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime;

namespace Biped
{
	[RequireComponent(typeof(NetCreature))]
	[RequireComponent(typeof(ObjectBubbleDialogHandler))]
	public class CreatureNPC : CreatureComponent
	{
		[NonSerialized]
		public CreatureSimpleAI simpleAI;
		[NonSerialized]
		public ObjectBubbleDialogHandler dialogHandler;

		public List<NpcAIData> aiChangeList = new List<NpcAIData>();
		private BehaviorTree defaultBT;
		private CheckPointArea prevCheckArea;



		public void Awake()
		{
			// GetComponentInChildren also searches this object, so a handler here or on any child
			// is reused.
			dialogHandler = GetComponentInChildren<ObjectBubbleDialogHandler>();

			if (dialogHandler == null)
			{
				// A handler is added only when none was found.
				dialogHandler = gameObject.AddComponent<ObjectBubbleDialogHandler>();
			}
		}

		
		public override void Init(EntityID id, int tickID)
		{
			base.Init(id, tickID);


			simpleAI = GetComponent<CreatureSimpleAI>();
			// defaultBT may stay null, in which case OnRespawn and Tick do nothing with the tree.
			defaultBT = creature.GetComponent<BehaviorTree>();
		}

		public void Speak(PopChatContentType type, string str)
		{
			Debug.LogError("Call from invalid source!!!!!");
		}

		public void ShutUp()
		{
			
		}

		public override void UpdateAOIFlag(bool flag)
		{
			base.UpdateAOIFlag(flag);
		}

		public override void OnRespawn()
		{
			base.OnRespawn();

			//restart behavior
			if (defaultBT != null)
			{
				BehaviorManager.instance.RestartBehavior(defaultBT);
			}
		}

		public override void Tick(int tickID)
		{
			// Only the authoritative side advances the tree; other instances never tick it here.
			if (defaultBT != null && gameAuthority == true)
			{
				BehaviorManager.instance.Tick(defaultBT);
			}
		}

		public override CreatureComponentType ComponentType
		{
			get { return CreatureComponentType.CCT_Npc; }
		}
	}
}
