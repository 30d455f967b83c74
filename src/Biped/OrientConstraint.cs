/*
 * Keeps this transform's rotation tied to targetTrans with a fixed offset, baseRotation, which
 * CalulateConstraint captures as the inverse of the target rotation times this object's own
 * rotation. With updateExecuteTag off, Tick writes the rotation directly. With it on, Render
 * writes it, either straight from the target or, with updateInterpolateTag, by blending two
 * snapshots that Tick shifts forward each tick. constraintInitializeTag guards the offset so Awake
 * or Init computes it at most once.
 */
using UnityEngine;

namespace Biped
{
	public class OrientConstraint : EntityLogicComponent
	{
		public override EntityComponentType ComponentType => EntityComponentType.ECT_OrientConstraint;

		[HeaderAttribute("Reference")]
		public Transform														targetTrans;
		public bool																updateInterpolateTag;

		[HeaderAttribute("Execute")]
		public bool																updateExecuteTag = true;

		[System.NonSerialized]
		public Quaternion														baseRotation = Quaternion.identity;

		[System.NonSerialized]
		public Quaternion														interpolateRotationCurrent = Quaternion.identity;

		[System.NonSerialized]
		public Quaternion														interpolateRotationPrev = Quaternion.identity;

		[System.NonSerialized]
		private bool															constraintInitializeTag;
		[System.NonSerialized]
		private bool															hasTarget;

		public override void Init(EntityID id, int tickID)
		{
			base.Init(id, tickID);
			if(!updateExecuteTag&&!constraintInitializeTag)
			{				
				CalulateConstraint();
			}

			// Cached here and read by Tick, so a target assigned after Init is seen only by Render
			// and DoConstraint.
			hasTarget = (targetTrans != null);
			if(hasTarget&&updateExecuteTag&&updateInterpolateTag)
			{
				interpolateRotationCurrent = targetTrans.rotation * baseRotation;
				interpolateRotationPrev = interpolateRotationCurrent;
			}
		}

		public override void Tick(int tickID)
		{
			if(hasTarget)
			{
				if(updateExecuteTag)
				{
					if(updateInterpolateTag)
					{
						interpolateRotationPrev = interpolateRotationCurrent;
						interpolateRotationCurrent = targetTrans.rotation * baseRotation;
					}
				}
				else
				{
					transform.rotation = targetTrans.rotation * baseRotation;
				}
			}
		}

		public void DoConstraint()
		{
			transform.rotation = targetTrans.rotation * baseRotation;		
		}

		void Awake()
		{
			if(!constraintInitializeTag)
			{				
				CalulateConstraint();
			}
		}

		public override void Render(float deltaTime, float mix)
		{
			if(!updateExecuteTag)
			{				
				return;
			}

			if(!targetTrans)
			{
				return;
			}

			if(!updateInterpolateTag)
			{
				transform.rotation = targetTrans.rotation * baseRotation;
			}
			else
			{
				transform.rotation=Quaternion.Lerp(interpolateRotationPrev,interpolateRotationCurrent,TimeCounter.MixValue);
			}
		}

		public void CalulateConstraint()
		{
			if(!targetTrans)
			{
				return;
			}
			interpolateRotationCurrent = transform.rotation;
			interpolateRotationPrev = transform.rotation;
			// Example: a target yawed 90 degrees and this object at 120 degrees give a 30 degree
			// offset, so a target later at 0 puts this object at 30.
			baseRotation = Quaternion.Inverse(targetTrans.rotation) * transform.rotation;

			constraintInitializeTag=true;
		}
				
	}
}
