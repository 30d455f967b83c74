/*
 * Keeps this object's local scale at a fixed per-axis ratio to the target's local scale. The ratio
 * is captured once: in Start when updateExecuteTag is set, in Init otherwise. With
 * updateExecuteTag, Render applies the ratio directly or interpolates by TimeCounter.MixValue
 * between the last two Tick samples.
 */
using System;
using UnityEngine;

namespace Biped
{

	public class SizeConstraint : EntityLogicComponent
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

		//-*************************************************
		//- 引用
		//- NonSerialized
		[NonSerialized]
		public Vector3                                  baseSizeMultiplier = Vector3.zero;
		[NonSerialized]
		public Vector3                                  interpolateScaleCurrent = Vector3.zero;
		[NonSerialized]
		public Vector3                                  interpolateScalePrev = Vector3.zero;

		[NonSerialized]
		bool                                            constraintInitializeTag;
		//-*************************************************
		//- 函数集
		//- ECT_SizeConstraint
		public override EntityComponentType ComponentType {
			get { return EntityComponentType.ECT_SizeConstraint; }
		}

		//- init
		public override void Init(EntityID id, int tickID)
		{
			base.Init(id, tickID);

			if(!updateExecuteTag && !constraintInitializeTag)
			{
				CalulateConstraint();
			}
		}

		//- tick
		public override void Tick(int tickID)
		{
			if (!targetTrans)
			{
				return;
			}

			// Samples only in interpolated mode; the direct path reads the target in Render
			// instead.
			if (updateExecuteTag && updateInterpolateTag)
			{
				interpolateScalePrev = interpolateScaleCurrent;
				interpolateScaleCurrent = new Vector3(targetTrans.localScale.x * baseSizeMultiplier.x, targetTrans.localScale.y * baseSizeMultiplier.y, targetTrans.localScale.z * baseSizeMultiplier.z);
			}
		}

		//- start
		void Start()
		{
			if (updateExecuteTag && !constraintInitializeTag)
			{
				CalulateConstraint();
			}
		}

		//- render
		public override void Render(float deltaTime, float mix)
		{
			if (!updateExecuteTag)
			{
				return;
			}

			if (!targetTrans)
			{
				return;
			}

			if (!updateInterpolateTag)
			{
				this.transform.localScale = new Vector3(targetTrans.localScale.x * baseSizeMultiplier.x, targetTrans.localScale.y * baseSizeMultiplier.y, targetTrans.localScale.z * baseSizeMultiplier.z);
				return;
			}

			// There is no snap threshold here, so any change, however large, is interpolated.
			this.transform.localScale = Vector3.Lerp(interpolateScalePrev, interpolateScaleCurrent, TimeCounter.MixValue);
		}

		//- calculate
		public void CalulateConstraint()
		{
			if(!targetTrans)
			{
				return;
			}

			// Both samples start at the current scale, so the first interpolated Render keeps it.
			interpolateScalePrev = this.transform.localScale;
			interpolateScaleCurrent = this.transform.localScale;
			// Per-axis ratio of this scale to the target's: this (2,2,2) over target (1,4,2) gives
			// (2, 0.5, 1). Every target axis must be non-zero.
			baseSizeMultiplier = new Vector3(this.transform.localScale.x / targetTrans.localScale.x, this.transform.localScale.y / targetTrans.localScale.y, this.transform.localScale.z / targetTrans.localScale.z);

			constraintInitializeTag = true;
		}
	}
}
