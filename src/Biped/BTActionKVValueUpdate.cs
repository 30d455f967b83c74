/*
 * Applies one integer operation to the entry named key in the shared ECS.Current.simpleKV store
 * when the task starts. It combines the stored value with opValue and writes the result back.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Action = BehaviorDesigner.Runtime.Tasks.Action;

namespace Biped
{
	[TaskCategory("Biped Action/SubLevel")]
	public class BTActionKVValueUpdate : Action
	{
		public string key; 
		public int opValue;
		public ValueOp op;
		
		public override void OnStart()
		{
			// Starts at 0, so a missing key acts as 0: ValueAdd with opValue 5 on an absent key
			// stores 5.
			int tempValue = 0;
			ECS.Current.simpleKV.TryGetValue(this.key, out tempValue);

			switch (this.op)
			{
				case ValueOp.ValueSet:
				{
					ECS.Current.simpleKV[this.key] = opValue ;
					break;
				}
				case ValueOp.ValueAdd:
				{
					ECS.Current.simpleKV[this.key] = opValue + tempValue;
					break;
				}
				case ValueOp.ValueDec:
				{
					ECS.Current.simpleKV[this.key] = tempValue - opValue;
					break;
				}

				case ValueOp.ValueMult:
				{
					ECS.Current.simpleKV[this.key] = tempValue * opValue;
					break;
				}
				case ValueOp.ValueDiv:
				{
					// Integer division truncates toward zero, so 7 with opValue 2 stores 3.
					ECS.Current.simpleKV[this.key] = tempValue / opValue;
					break;
				}
			}
		}

		public override void OnEnd()
		{
			base.OnEnd();
		}
	}
}
