/*
 * Behavior Designer condition that looks up the SparepartPackage on the shared transform when the
 * task starts. On each update it succeeds only if the package's senseTag equals compareSenseTag,
 * and it fails when no package was found.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Biped
{
	#region TaskTags
	[TaskCategory("Biped Condition/GameplayObjects")]
	#endregion
	public class CompareSparepartPackageSenseTag : Conditional 
	{
		public bool compareSenseTag;

		public SharedTransform sparepartPackageTrans;


		[NonSerialized]
		public SparepartPackage sparepartPackage;

		public override void OnStart()
		{
			base.OnStart();

			if (!sparepartPackageTrans.Value)
				return;

			sparepartPackage = sparepartPackageTrans.Value.GetComponent<SparepartPackage>();
		}


		public override TaskStatus OnUpdate()
		{
			if (!sparepartPackage)
				return TaskStatus.Failure;

			if (sparepartPackage.senseTag == compareSenseTag)
				return TaskStatus.Success;

			return TaskStatus.Failure;

		}
	}
}
