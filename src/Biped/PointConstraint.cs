/*
 * Keeps this transform at a fixed point in the target's local space. CalulateConstraint captures
 * that point once: in Awake when updateExecuteTag is set, in Init otherwise. With updateExecuteTag
 * the position is applied in Render, either directly or interpolated by TimeCounter.MixValue
 * between the last two Tick samples; without it, Tick applies the position.
 */
using System;
using UnityEngine;

namespace Biped
{

	public class PointConstraint : EntityLogicComponent
	{
		//-*************************************************
		//- 设置
		//- Header("Execute")
		[Header("Execute")]
		public bool                                     updateExecuteTag = true;

		//- Header("Reference")
		[Header("Reference")]
		public Transform                                targetTrans;

		public bool                                     updateInterpolateTag;

		public bool                                     debugTag;

		//-*************************************************
		//- 引用
		//- NonSerialized
		[NonSerialized]
		public Vector3                                  baseOffset = Vector3.zero;
		[NonSerialized]
		public Vector3                                  interpolatePositionCurrent = Vector3.zero;
		[NonSerialized]
		public Vector3                                  interpolatePositionPrev = Vector3.zero;

		[NonSerialized]
		bool                                            constraintInitializeTag;
		/// <summary>
		/// Set only in Init; Tick and Render do nothing until it is true.
		/// </summary>
		[NonSerialized]
		bool                                            hasTarget;
		//-*************************************************
		//- 函数集
		//- ECT_PointConstraint
		public override EntityComponentType ComponentType {
			get { return EntityComponentType.ECT_PointConstraint; }
		}

		//- init
		public override void Init(EntityID id, int tickID)
		{
			base.Init(id, tickID);

			hasTarget = targetTrans                                             != null;

			if( hasTarget && updateExecuteTag && updateInterpolateTag )
			{
				// Seeds both samples with the same point, so the first Render does not interpolate
				// from zero.
				interpolatePositionCurrent = targetTrans.position               + targetTrans.TransformVector(baseOffset);
				interpolatePositionPrev = interpolatePositionCurrent;
			}

			if (!updateExecuteTag && !constraintInitializeTag)
			{
				CalulateConstraint();
			}
		}

		//- tick
		public override void Tick(int tickID)
		{
			if( hasTarget )
			{
				if (updateExecuteTag)
				{
					if (updateInterpolateTag)
					{
						interpolatePositionPrev                                 = interpolatePositionCurrent;
						interpolatePositionCurrent                              = targetTrans.position + targetTrans.TransformVector(baseOffset);
					}
				}
				else
				{
					this.transform.position = targetTrans.position + targetTrans.TransformVector(baseOffset);
				}
			}
		}

		//- constraint
		public void DoConstraint()
		{
			this.transform.position = targetTrans.position + targetTrans.TransformVector(baseOffset);
		}

		//- awake
		void Awake()
		{
			if (updateExecuteTag && !constraintInitializeTag)
			{
				CalulateConstraint();
			}
		}

		//- render
		public override void Render(float deltaTime, float mix)
		{
			if (!updateExecuteTag || !hasTarget)
			{
				return;
			}

			if (!updateInterpolateTag)
			{
				this.transform.position = targetTrans.position + targetTrans.TransformVector(baseOffset);
				return;
			}

			// Steps with a squared length of 1 or more snap instead of sliding: a 0.5 unit step
			// (0.25) is interpolated, while a 2 unit step (4) snaps.
			if (Vector3.SqrMagnitude(interpolatePositionCurrent - interpolatePositionPrev) < 1.0f)
			{
				this.transform.position = Vector3.Lerp(interpolatePositionPrev, interpolatePositionCurrent, TimeCounter.MixValue);
			}
			else
			{
				this.transform.position = interpolatePositionCurrent;
			}
		}

		//- calculate
		public void CalulateConstraint()
		{
			if (!targetTrans)
			{
				return;
			}

			interpolatePositionPrev = this.transform.position;
			interpolatePositionCurrent = this.transform.position;
			// This object's position as a point in the target's local space; the target's position
			// plus TransformVector of it gives the same world point back while the target stays
			// put.
			baseOffset = targetTrans.InverseTransformPoint(this.transform.position);

			constraintInitializeTag = true;
		}
	}
}
