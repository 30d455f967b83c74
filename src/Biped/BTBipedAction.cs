/*
 * Base for the action tasks: runs the InitNode hook at awake and draws a new command id at each
 * start.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Action = BehaviorDesigner.Runtime.Tasks.Action;

namespace Biped
{
	public class BTBipedAction : Action
	{
		/// <summary>
		/// Static, so one counter is shared by all subclasses: successive starts get 1, 2, 3.
		/// </summary>
		protected static int commandID;
		
		protected int command;

		public override void OnAwake()
		{
			base.OnAwake();
			this.InitNode(gameObject);
		}

		public virtual void InitNode(GameObject obj)
		{

		}

		public override void OnStart()
		{
			base.OnStart();
			++commandID;
			command = commandID;
		}
	}
}
