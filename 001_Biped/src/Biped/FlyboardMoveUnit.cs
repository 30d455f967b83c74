using UnityEngine;

namespace Biped;

/// <summary>
/// Hover-board movement: aligns the legs to stick input, pushes the legs up by their distance to
/// the ground, and launches water jets from the feet.
/// </summary>
public class FlyboardMoveUnit : MoveUniversalUnit
{
    public enum RocketForceAddMode
    {
        RFA_CORE,
        RFA_FOOT,
        RFA_MIX
    }

    [Header("Rocket")]
    public bool rocketEnable = true;

    public float rocketForce = 40f;

    public float forwardForce = 50f;

    public float rocketKneeTorque = 100f;

    public float anitGravityForceScale = 1f;

    [Header("Control")]
    public float minAngleOpt;

    public RocketForceAddMode rocketForceAddMode;

    public LayerMask traceLayer;

    public AnimationCurve rocketCurve;

    public AnimationCurve forwardForceCurve;

    public float maxDistance;

    public float legTorque;

    [Header("DebugView")]
    public float forceScale = 0.1f;

    public float peeLeftAtomlaunchTimeRuntime;

    public float peeRightAtomlaunchTimeRuntime;

    public GameObject missilePrefab;

    [Header("Fly board")]
    public float impluse = 1f;

    public float peeAtomlaunchTime = 0.2f;

    public float peeSpeed = 10f;

    public float pullRadius = 1f;

    public float alignTorque = 300f;

    public bool relative = true;

    public float alignSpring;

    public bool invert = false;

    public bool debug = false;

    public ForceMode forceMode;

    public AnimationCurve floatCurve;

    public bool simple = false;

    public float impluseValue;

    public bool keepCore = false;

    /// <summary>
    /// Leg alignment happens first, then balance, acceleration and lift; water jets fire last, each
    /// with its own cooldown.
    /// </summary>
    public override void Process(Creature creature, MotionMode motionMode)
	{
		CalculateLimbMoveDir(creature);
		switch (motionMode)
		{
		case MotionMode.MM_ZERO:
			IdleLimb(creature, creature.leftLimb);
			IdleLimb(creature, creature.rightLimb);
			AddFootForce(creature);
			break;
		case MotionMode.MM_LEFT_LIMB:
			MoveLimb(creature, creature.leftLimb);
			IdleLimb(creature, creature.rightLimb);
			AddFootForce(creature);
			break;
		case MotionMode.MM_RIGHT_LIMB:
			IdleLimb(creature, creature.leftLimb);
			MoveLimb(creature, creature.rightLimb);
			AddFootForce(creature);
			break;
		case MotionMode.MM_TWO_LIMB:
			AllMove(creature);
			SpinMove(creature);
			AddFootForce(creature);
			break;
		}
		AddBalance(creature);
		AddAcc(creature, motionMode);
		AddImpluse(creature, motionMode);
		if (creature.input.LeftButtonTwo > 0f)
		{
			// Full trigger gives no extra delay; a light press adds up to 0.2 s between jets.
			Pee(creature.leftLimb.footPart.rigidbody, ref peeLeftAtomlaunchTimeRuntime, (1f - creature.input.LeftButtonTwo) * 0.2f);
		}
		if (creature.input.RightButtonTwo > 0f)
		{
			Pee(creature.rightLimb.footPart.rigidbody, ref peeRightAtomlaunchTimeRuntime, (1f - creature.input.RightButtonTwo) * 0.2f);
		}
	}

	/// <summary>
	/// Fires once the cooldown reaches zero, then resets it to peeAtomlaunchTime plus power;
	/// otherwise counts down one fixed 60 Hz step.
	/// </summary>
	public void Pee(Rigidbody rb, ref float peeAtomlaunchTimeRuntime, float power)
	{
		if (peeAtomlaunchTimeRuntime <= 0f)
		{
			Transform transform = rb.transform;
			Vector3 vector = -transform.up * peeSpeed;
			Vector3 velocity = rb.velocity;
			// The jet inherits the foot's velocity so it leaves relative to the moving foot.
			Vector3 vector2 = vector + velocity;
			UnityEngine.Object.Instantiate(missilePrefab, transform.position, transform.rotation, null).GetComponent<WaterspoutEffect>().Launch(vector2);
			peeAtomlaunchTimeRuntime = peeAtomlaunchTime + power;
		}
		else
		{
			peeAtomlaunchTimeRuntime -= 0.016666668f;
		}
	}

	public override void AddFootForce(Creature creature)
	{
		if (relative)
		{
			Rigidbody rigidbody = creature.ragdoll.corePart.rigidbody;
			Rigidbody rigidbody2 = creature.ragdoll.leftLegPart.rigidbody;
			// Input magnitude times pullRadius gives the sideways part and sqrt(1 - x^2) the
			// downward part, so the target stays a unit vector; for example 0.6 gives a down part
			// of 0.8. If the product goes above 1, the sqrt is NaN.
			float num = creature.leftLimb.InputMag * pullRadius;
			float num2 = 1f - num * num;
			num2 = Mathf.Sqrt(num2);
			Vector2 inputDir = creature.leftLimb.InputDir;
			if (invert)
			{
				num = 0f - num;
			}
			Vector3 vector = Vector3.right * num * inputDir.x + Vector3.down * num2 + Vector3.forward * num * inputDir.y;
			// In relative mode the direction is built in core-local axes and then turned into
			// world space by the core's matrix.
			vector = rigidbody.transform.localToWorldMatrix * vector;
			PhysicsUtility.AlignToVector(rigidbody2, -rigidbody2.transform.up, vector, alignSpring, alignTorque);
			Rigidbody rigidbody3 = creature.ragdoll.rightLegPart.rigidbody;
			float num3 = creature.rightLimb.InputMag * pullRadius;
			float num4 = 1f - num3 * num3;
			num4 = Mathf.Sqrt(num4);
			if (invert)
			{
				num3 = 0f - num3;
			}
			Vector2 inputDir2 = creature.rightLimb.InputDir;
			Vector3 vector2 = Vector3.right * num3 * inputDir2.x + Vector3.down * num4 + Vector3.forward * num3 * inputDir2.y;
			vector2 = rigidbody.transform.localToWorldMatrix * vector2;
			PhysicsUtility.AlignToVector(rigidbody3, -rigidbody3.transform.up, vector2, alignSpring, alignTorque);
		}
		else
		{
			Rigidbody rigidbody4 = creature.ragdoll.leftLegPart.rigidbody;
			float num5 = creature.leftLimb.InputMag * pullRadius;
			float num6 = 1f - num5 * num5;
			num6 = Mathf.Sqrt(num6);
			if (invert)
			{
				num5 = 0f - num5;
			}
			// In non-relative mode the world moveDir is used and the core's rotation is ignored.
			Vector3 vector3 = creature.leftLimb.moveDir * num5 + Vector3.down * num6;
			PhysicsUtility.AlignToVector(rigidbody4, -rigidbody4.transform.up, vector3, alignSpring, alignTorque);
			Rigidbody rigidbody5 = creature.ragdoll.rightLegPart.rigidbody;
			float num7 = creature.rightLimb.InputMag * pullRadius;
			float num8 = 1f - num7 * num7;
			num8 = Mathf.Sqrt(num8);
			if (invert)
			{
				num7 = 0f - num7;
			}
			Vector3 vector4 = creature.rightLimb.moveDir * num7 + Vector3.down * num8;
			PhysicsUtility.AlignToVector(rigidbody5, -rigidbody5.transform.up, vector4, alignSpring, alignTorque);
		}
	}

	/// <summary>
	/// Clears the pull so an idle leg is driven only by the alignment and lift forces.
	/// </summary>
	public override void IdleLimb(Creature creature, CreatureLimb limb)
	{
		float movePullForce = 0f;
		Vector3 value = Vector3.zero;
		limb.movePullForce = movePullForce;
		limb.movePullDir.Value = value;
	}

	public override void AllMove(Creature creature)
	{
		MoveLimb(creature, creature.leftLimb);
		MoveLimb(creature, creature.rightLimb);
	}

	public void AddImpluse(Creature creature, MotionMode motionMode)
	{
		CreatureRagdoll creatureRagdoll = creature.ragdoll;
		Vector3 position = creatureRagdoll.corePart.position;
		Transform transform = creatureRagdoll.leftLegPart.transform;
		Transform transform2 = creatureRagdoll.rightLegPart.transform;
		// With no ray hit the distance is maxDistance, so each curve is read at 1.
		float num = maxDistance;
		if (Physics.Raycast(transform.position, -transform.up, out var hitInfo, maxDistance, traceLayer))
		{
			num = hitInfo.distance;
		}
		float num2 = maxDistance;
		if (Physics.Raycast(transform2.position, -transform2.up, out hitInfo, maxDistance, traceLayer))
		{
			num2 = hitInfo.distance;
		}
		if (debug)
		{
			float num3 = maxDistance;
			if (Physics.Raycast(position, -creatureRagdoll.corePart.transform.up, out hitInfo, maxDistance, traceLayer))
			{
				num3 = hitInfo.distance;
			}
			// The same force is applied twice, so the debug lift is twice rocketForce times the
			// curve.
			creatureRagdoll.corePart.AddForce(Vector3.up * rocketForce * rocketCurve.Evaluate(num3 / maxDistance), ForceMode.Force);
			creatureRagdoll.corePart.AddForce(Vector3.up * rocketForce * rocketCurve.Evaluate(num3 / maxDistance), ForceMode.Force);
		}
		else
		{
			if (keepCore)
			{
				float num4 = maxDistance;
				if (Physics.Raycast(position, -creatureRagdoll.corePart.transform.up, out hitInfo, maxDistance, traceLayer))
				{
					num4 = hitInfo.distance;
				}
				// Core lift scales with the average of both triggers: 0.5 when one trigger is
				// fully pressed.
				creatureRagdoll.corePart.AddForce(Vector3.up * rocketForce * rocketCurve.Evaluate(num4 / maxDistance) * (creature.input.LeftButtonTwo + creature.input.RightButtonTwo) * 0.5f, ForceMode.Force);
			}
			// Simple mode replaces the motion-mode forces and returns, so nothing below runs.
			if (simple)
			{
				creatureRagdoll.leftLegPart.AddForce(transform.up * impluseValue * floatCurve.Evaluate(num / maxDistance) * creature.input.LeftButtonTwo, forceMode);
				creatureRagdoll.rightLegPart.AddForce(transform2.up * impluseValue * floatCurve.Evaluate(num2 / maxDistance) * creature.input.RightButtonTwo, forceMode);
				return;
			}
			switch (motionMode)
			{
			case MotionMode.MM_ZERO:
				creatureRagdoll.leftLegPart.AddForce(Vector3.up * rocketForce * rocketCurve.Evaluate(num / maxDistance), ForceMode.Force);
				creatureRagdoll.rightLegPart.AddForce(Vector3.up * rocketForce * rocketCurve.Evaluate(num2 / maxDistance), ForceMode.Force);
				break;
			case MotionMode.MM_LEFT_LIMB:
				// A moving leg pushes along its own up axis; an idle leg pushes straight up in
				// world space.
				creatureRagdoll.leftLegPart.AddForce(transform.up * rocketForce * rocketCurve.Evaluate(num / maxDistance), ForceMode.Force);
				creatureRagdoll.rightLegPart.AddForce(Vector3.up * rocketForce * rocketCurve.Evaluate(num2 / maxDistance), ForceMode.Force);
				break;
			case MotionMode.MM_RIGHT_LIMB:
				creatureRagdoll.leftLegPart.AddForce(Vector3.up * rocketForce * rocketCurve.Evaluate(num / maxDistance), ForceMode.Force);
				creatureRagdoll.rightLegPart.AddForce(transform2.up * rocketForce * rocketCurve.Evaluate(num2 / maxDistance), ForceMode.Force);
				break;
			case MotionMode.MM_TWO_LIMB:
				creatureRagdoll.leftLegPart.AddForce(transform.up * rocketForce * rocketCurve.Evaluate(num / maxDistance), ForceMode.Force);
				creatureRagdoll.rightLegPart.AddForce(transform2.up * rocketForce * rocketCurve.Evaluate(num2 / maxDistance), ForceMode.Force);
				break;
			}
		}
	}
}
