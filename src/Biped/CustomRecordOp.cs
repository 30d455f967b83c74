/*
 * Adds to, subtracts from or overwrites an integer entry named record in the simpleIntRecord store
 * of the shared AICustomRecord singleton when the task starts. Then succeeds on the first update.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Biped
{
	
	[TaskCategory("Biped Action/CustomRecord")]
	public class CustomRecordOp : BTBipedAction 
	{
		public OpType opType;
		public int opValue;
		public string record;

		public override void OnStart()
		{
			// Starts at 0, so an absent record acts as 0: OpSub with opValue 3 on a new record
			// stores -3.
			int tempValue = 0;
			SimpleSingleton<AICustomRecord>.Instance.simpleIntRecord.TryGetValue(this.record, out tempValue);
			switch(this.opType)
            {
                case OpType.OpAdd:
				{
					SimpleSingleton<AICustomRecord>.Instance.simpleIntRecord[this.record] = tempValue + opValue;
					break;
				}
                case OpType.OpSub:
				{
					SimpleSingleton<AICustomRecord>.Instance.simpleIntRecord[this.record] = tempValue - opValue;
					break;
				}
                case OpType.OpUpdate:
				{
					SimpleSingleton<AICustomRecord>.Instance.simpleIntRecord[this.record] = opValue;
					break;
				}
                // Other op types leave the store untouched.
                default:
                {
	                break;
                }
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
