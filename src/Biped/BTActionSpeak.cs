/*
 * Shows the line in contentValue through the NPC's dialog handler when the task starts, with a
 * voice that LocalizationManager looks up from the same string. The task then succeeds on the
 * first update without waiting for the text to finish.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Biped
{
	[TaskCategory("Biped Action/NPC")]
	public class BTActionSpeak : BTBipedNPCAction
	{
		/// <summary>
		/// The default is 1/50, that is 0.02 per character.
		/// </summary>
		public float charDisplayInterval = (1f / 50f);
		public PopChatContentType contentType;
		public SharedString contentValue;
		public bool shakeTag;
		public bool bigTag;

		public override void OnStart()
		{
			base.OnStart();
			
			if(contentValue != null && contentValue.Value != "")
			{
				creatureNPC.dialogHandler.DisplayText(bigTag, 
					contentValue.Value, 
					creatureNPC.GetComponent<CreatureVoice>(), 
					SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedVoice(contentValue.Value), 
					charDisplayInterval, 
					shakeTag);
			}
		}

		public override TaskStatus OnUpdate()
		{
			return TaskStatus.Success;
		}

		public override void OnEnd()
		{
			base.OnEnd();
		}
	}
}
