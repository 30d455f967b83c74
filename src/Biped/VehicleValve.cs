/*
 * Controls a rotating valve handle on a ConfigurableJoint and converts its angle into a ratio from
 * -1 to 1. While a limb holds it, TickValveHandle limits the joint to fullAngle, measures the
 * signed angle, caps angular speed and vibrates the holder. When it is released, StickValveHandle
 * pins the joint near the last angle. SetValveAngleRatio sets that pinned angle directly.
 */
using System;
using UnityEngine;

namespace Biped
{
	public class VehicleValve : EntityLogicComponent
	{
		public Rigidbody valveRig;

		public Transform valveReferenceTrans;

		public CreatureAttachMaterial attachMat;

		[NonSerialized]
		public float pointAngle;

		/// <summary>
		/// pointAngle scaled by half of fullAngle: with fullAngle 240, an angle of 60 gives 0.5.
		/// </summary>
		public float angleRatio;

		public float maxAngularVelocity;

		public float minAngularVelocity;

		public float fullAngle = 240f;

		public Vector3 offset = Vector3.zero;

		public override EntityComponentType ComponentType
		{
			get
			{
				return EntityComponentType.ECT_VehicleValve;
			}
		}

		public override void Init(EntityID id, int tickID)
		{
			base.Init(id, tickID);
		}

		public override void Tick(int tickID)
		{
			base.Tick(tickID);
		}

		public void LimitValveHandle()
		{
			SoftJointLimit lowLimit = default(SoftJointLimit);
			lowLimit.limit = -0.5f * fullAngle;
			SoftJointLimit highLimit = default(SoftJointLimit);
			highLimit.limit = 0.5f * fullAngle;
			// A multiple of 360, including 0, leaves the axis free; otherwise it is limited to
			// ±fullAngle/2, such as ±120 for 240.
			if (fullAngle % 360f == 0f)
			{
				valveRig.GetComponent<ConfigurableJoint>().angularXMotion = ConfigurableJointMotion.Free;
			}
			else
			{
				valveRig.GetComponent<ConfigurableJoint>().angularXMotion = ConfigurableJointMotion.Limited;
			}
			valveRig.GetComponent<ConfigurableJoint>().lowAngularXLimit = lowLimit;
			valveRig.GetComponent<ConfigurableJoint>().highAngularXLimit = highLimit;
		}

		public void FreeValveHandle()
		{
			valveRig.GetComponent<ConfigurableJoint>().angularXMotion = ConfigurableJointMotion.Free;
		}

		public void StickValveHandle()
		{
			SoftJointLimit lowLimit = default(SoftJointLimit);
			// Holds the joint within one degree on either side of the negated point angle and
			// stops its spin.
			lowLimit.limit = 0f - pointAngle - 1f;
			SoftJointLimit highLimit = default(SoftJointLimit);
			highLimit.limit = 0f - pointAngle + 1f;
			valveRig.GetComponent<ConfigurableJoint>().angularXMotion = ConfigurableJointMotion.Limited;
			valveRig.GetComponent<ConfigurableJoint>().lowAngularXLimit = lowLimit;
			valveRig.GetComponent<ConfigurableJoint>().highAngularXLimit = highLimit;
			valveRig.angularVelocity = Vector3.zero;
		}

		public void TickValveHandle()
		{
			LimitValveHandle();
			// Vector3.Angle gives 0 to 180, and the side of the reference up on which the cross
			// product falls supplies the sign, so rawAngle lies in -180..180. The wrap below only
			// swaps the two endpoints.
			float rawAngle = Vector3.Angle(valveReferenceTrans.forward, valveRig.transform.forward) * Mathf.Sign(Vector3.Dot(Vector3.Cross(valveReferenceTrans.forward, valveRig.transform.forward), valveReferenceTrans.up));
			float wrappedAngle = 0f;
			if (rawAngle >= 180f)
			{
				wrappedAngle = rawAngle % 360f - 360f;
			}
			else if (rawAngle <= -180f)
			{
				wrappedAngle = rawAngle % 360f + 360f;
			}
			else
			{
				wrappedAngle = rawAngle;
			}
			// Vibration grows with the change since the last tick: with fullAngle 240, a 10 degree
			// step gives 0.5 and a step of 20 or more gives full strength.
			float vibrationStrength = Mathf.Clamp01(12f * Mathf.Abs(wrappedAngle - pointAngle) / fullAngle);
			attachMat.limbList[0].creature.vibration.Vibrate(4, 0f, 4, 0.4f * vibrationStrength, VibrationPriority.MEDIUM);
			float inputStickShiftAccumulation = attachMat.limbList[0].motion.inputStickShiftAccumulation;
			// Stick input lerps the speed cap between the minimum and maximum angular velocity;
			// Lerp clamps the input to 0..1.
			float maxLength = Mathf.Lerp(minAngularVelocity, maxAngularVelocity, inputStickShiftAccumulation);
			valveRig.angularVelocity = Vector3.ClampMagnitude(valveRig.angularVelocity, maxLength);
			pointAngle = wrappedAngle;
			angleRatio = Mathf.Clamp(2f * pointAngle / fullAngle, -1f, 1f);
		}

		public void TickValveUnHandle()
		{
			StickValveHandle();
		}

		public void SetValveAngleRatio(float valveAngleRatio)
		{
			// Inverts the 2 * angle / fullAngle mapping used by TickValveHandle, so this angle
			// reads back as the same ratio.
			pointAngle = 0.5f * valveAngleRatio * fullAngle;
		}
	}
}
