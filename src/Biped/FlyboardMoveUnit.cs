/*
 * Moves a biped as if it rides a rocket flyboard. Each Process call first sets limb move
 * directions and per-mode limb pull. It then swings each leg toward a stick-driven target
 * direction, adds balance and acceleration, and applies upward forces scaled by how far each leg
 * or the core is from the ground. While the second button of either side is held, that foot also
 * fires waterspout projectiles, throttled by a per-foot cooldown.
 */
using UnityEngine;

namespace Biped;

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

    /// <summary>
    /// Sampled at ground distance divided by maxDistance: 0..1 when a ray hits, and 1 when nothing
    /// is within range.
    /// </summary>
    public AnimationCurve rocketCurve;

    public AnimationCurve forwardForceCurve;

    /// <summary>
    /// Ray length for every ground probe, and the divisor that normalises hit distance.
    /// </summary>
    public float maxDistance;

    public float legTorque;

    [Header("DebugView")]
    public float forceScale = 0.1f;

    /// <summary>
    /// Cooldown in seconds left before the next projectile from that foot; it is advanced only
    /// while that side's button is held.
    /// </summary>
    public float peeLeftAtomlaunchTimeRuntime;

    public float peeRightAtomlaunchTimeRuntime;

    public GameObject missilePrefab;

    [Header("Fly board")]
    public float impluse = 1f;

    public float peeAtomlaunchTime = 0.2f;

    public float peeSpeed = 10f;

    /// <summary>
    /// Scales stick magnitude into the sideways part of the leg target. InputMag*pullRadius above 1
    /// makes the downward square root NaN.
    /// </summary>
    public float pullRadius = 1f;

    public float alignTorque = 300f;

    /// <summary>
    /// True builds leg targets in the core's local axes; false uses each limb's world moveDir.
    /// </summary>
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
    /// Runs every motion step: the limb handling depends on the mode, then balance, acceleration,
    /// lift and waterspouts always follow.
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
			// A full press (1) adds no extra delay. A half press (0.5) adds 0.1 s, giving a 0.3 s
			// interval with the default base time.
			Pee(creature.leftLimb.footPart.rigidbody, ref peeLeftAtomlaunchTimeRuntime, (1f - creature.input.LeftButtonTwo) * 0.2f);
		}
		if (creature.input.RightButtonTwo > 0f)
		{
			Pee(creature.rightLimb.footPart.rigidbody, ref peeRightAtomlaunchTimeRuntime, (1f - creature.input.RightButtonTwo) * 0.2f);
		}
	}

	/// <summary>
	/// When the cooldown has run out, spawns a projectile at the foot and resets the cooldown to
	/// the base time plus power. Otherwise it subtracts one 60 Hz tick. The firing call does not
	/// count down, so a 0.2 s cooldown takes about 12 further calls.
	/// </summary>
	public void Pee(Rigidbody rb, ref float peeAtomlaunchTimeRuntime, float power)
	{
		if (peeAtomlaunchTimeRuntime <= 0f)
		{
			Transform footTransform = rb.transform;
			Vector3 jetVelocity = -footTransform.up * peeSpeed;
			Vector3 velocity = rb.velocity;
			// Adds the foot's own velocity so the jet leaves relative to the moving foot.
			Vector3 launchVelocity = jetVelocity + velocity;
			// The prefab must carry a WaterspoutEffect component to receive the launch velocity.
			UnityEngine.Object.Instantiate(missilePrefab, footTransform.position, footTransform.rotation, null).GetComponent<WaterspoutEffect>().Launch(launchVelocity);
			peeAtomlaunchTimeRuntime = peeAtomlaunchTime + power;
		}
		else
		{
			peeAtomlaunchTimeRuntime -= TimeUtil.ONE_DIVIDED_BY_SIXTY;
		}
	}

	/// <summary>
	/// Rotates each leg so its down axis (-up) points at a target made of a sideways part s =
	/// InputMag*pullRadius and a downward part sqrt(1-s²). For example, s = 0.6 gives 0.8 down, a
	/// unit vector for a unit InputDir.
	/// </summary>
	public override void AddFootForce(Creature creature)
	{
		if (relative)
		{
			Rigidbody coreBody = creature.ragdoll.corePart.rigidbody;
			Rigidbody leftLeg = creature.ragdoll.leftLegPart.rigidbody;
			float leftSideways = creature.leftLimb.InputMag * pullRadius;
			float leftDownward = 1f - leftSideways * leftSideways;
			leftDownward = Mathf.Sqrt(leftDownward);
			Vector2 leftInputDir = creature.leftLimb.InputDir;
			if (invert)
			{
				// Invert mirrors the sideways part, so the leg swings opposite to the stick.
				leftSideways = 0f - leftSideways;
			}
			Vector3 leftTargetDir = Vector3.right * leftSideways * leftInputDir.x + Vector3.down * leftDownward + Vector3.forward * leftSideways * leftInputDir.y;
			// Vector3 becomes a Vector4 with w = 0, so only the core's rotation and scale apply,
			// not its position.
			leftTargetDir = coreBody.transform.localToWorldMatrix * leftTargetDir;
			PhysicsUtility.AlignToVector(leftLeg, -leftLeg.transform.up, leftTargetDir, alignSpring, alignTorque);
			Rigidbody rightLeg = creature.ragdoll.rightLegPart.rigidbody;
			float rightSideways = creature.rightLimb.InputMag * pullRadius;
			float rightDownward = 1f - rightSideways * rightSideways;
			rightDownward = Mathf.Sqrt(rightDownward);
			if (invert)
			{
				rightSideways = 0f - rightSideways;
			}
			Vector2 rightInputDir = creature.rightLimb.InputDir;
			Vector3 rightTargetDir = Vector3.right * rightSideways * rightInputDir.x + Vector3.down * rightDownward + Vector3.forward * rightSideways * rightInputDir.y;
			rightTargetDir = coreBody.transform.localToWorldMatrix * rightTargetDir;
			PhysicsUtility.AlignToVector(rightLeg, -rightLeg.transform.up, rightTargetDir, alignSpring, alignTorque);
		}
		else
		{
			Rigidbody leftLeg = creature.ragdoll.leftLegPart.rigidbody;
			float leftSideways = creature.leftLimb.InputMag * pullRadius;
			float leftDownward = 1f - leftSideways * leftSideways;
			leftDownward = Mathf.Sqrt(leftDownward);
			if (invert)
			{
				leftSideways = 0f - leftSideways;
			}
			// Uses the world-space moveDir set by CalculateLimbMoveDir instead of core axes.
			Vector3 leftTargetDir = creature.leftLimb.moveDir * leftSideways + Vector3.down * leftDownward;
			PhysicsUtility.AlignToVector(leftLeg, -leftLeg.transform.up, leftTargetDir, alignSpring, alignTorque);
			Rigidbody rightLeg = creature.ragdoll.rightLegPart.rigidbody;
			float rightSideways = creature.rightLimb.InputMag * pullRadius;
			float rightDownward = 1f - rightSideways * rightSideways;
			rightDownward = Mathf.Sqrt(rightDownward);
			if (invert)
			{
				rightSideways = 0f - rightSideways;
			}
			Vector3 rightTargetDir = creature.rightLimb.moveDir * rightSideways + Vector3.down * rightDownward;
			PhysicsUtility.AlignToVector(rightLeg, -rightLeg.transform.up, rightTargetDir, alignSpring, alignTorque);
		}
	}

	/// <summary>
	/// Removes pull force and direction so an idle limb adds no move pull.
	/// </summary>
	public override void IdleLimb(Creature creature, CreatureLimb limb)
	{
		limb.movePullForce = 0f;
		limb.movePullDir.Value = Vector3.zero;
	}

	public override void AllMove(Creature creature)
	{
		MoveLimb(creature, creature.leftLimb);
		MoveLimb(creature, creature.rightLimb);
	}

	/// <summary>
	/// Probes ground distance with a ray along each leg's down axis. A miss counts as maxDistance.
	/// For example, a hit at 1.5 with maxDistance 3 samples the curve at 0.5.
	/// </summary>
	public void AddImpluse(Creature creature, MotionMode motionMode)
	{
		CreatureRagdoll creatureRagdoll = creature.ragdoll;
		Vector3 corePosition = creatureRagdoll.corePart.position;
		Transform leftLegTransform = creatureRagdoll.leftLegPart.transform;
		Transform rightLegTransform = creatureRagdoll.rightLegPart.transform;
		float leftGroundDistance = maxDistance;
		if (Physics.Raycast(leftLegTransform.position, -leftLegTransform.up, out var hitInfo, maxDistance, traceLayer))
		{
			leftGroundDistance = hitInfo.distance;
		}
		float rightGroundDistance = maxDistance;
		if (Physics.Raycast(rightLegTransform.position, -rightLegTransform.up, out hitInfo, maxDistance, traceLayer))
		{
			rightGroundDistance = hitInfo.distance;
		}
		// In debug mode only the core gets lift, from a ray along its own down axis; the leg
		// distances go unused.
		if (debug)
		{
			float coreGroundDistance = maxDistance;
			if (Physics.Raycast(corePosition, -creatureRagdoll.corePart.transform.up, out hitInfo, maxDistance, traceLayer))
			{
				coreGroundDistance = hitInfo.distance;
			}
			creatureRagdoll.corePart.AddForce(Vector3.up * rocketForce * rocketCurve.Evaluate(coreGroundDistance / maxDistance), ForceMode.Force);
			creatureRagdoll.corePart.AddForce(Vector3.up * rocketForce * rocketCurve.Evaluate(coreGroundDistance / maxDistance), ForceMode.Force);
		}
		else
		{
			if (keepCore)
			{
				float coreGroundDistance = maxDistance;
				if (Physics.Raycast(corePosition, -creatureRagdoll.corePart.transform.up, out hitInfo, maxDistance, traceLayer))
				{
					coreGroundDistance = hitInfo.distance;
				}
				// Core lift is scaled by the mean of both second-button values, so none is added
				// when neither is pressed.
				creatureRagdoll.corePart.AddForce(Vector3.up * rocketForce * rocketCurve.Evaluate(coreGroundDistance / maxDistance) * (creature.input.LeftButtonTwo + creature.input.RightButtonTwo) * 0.5f, ForceMode.Force);
			}
			// Simple mode pushes each leg along its own up axis, scaled by floatCurve and that
			// side's button, and returns before the mode-based rocket lift.
			if (simple)
			{
				creatureRagdoll.leftLegPart.AddForce(leftLegTransform.up * impluseValue * floatCurve.Evaluate(leftGroundDistance / maxDistance) * creature.input.LeftButtonTwo, forceMode);
				creatureRagdoll.rightLegPart.AddForce(rightLegTransform.up * impluseValue * floatCurve.Evaluate(rightGroundDistance / maxDistance) * creature.input.RightButtonTwo, forceMode);
				return;
			}
			// Legs that are not moving are lifted straight up in world space; moving legs are
			// pushed along their own up axis, so thrust follows the leg's tilt.
			switch (motionMode)
			{
			case MotionMode.MM_ZERO:
				creatureRagdoll.leftLegPart.AddForce(Vector3.up * rocketForce * rocketCurve.Evaluate(leftGroundDistance / maxDistance), ForceMode.Force);
				creatureRagdoll.rightLegPart.AddForce(Vector3.up * rocketForce * rocketCurve.Evaluate(rightGroundDistance / maxDistance), ForceMode.Force);
				break;
			case MotionMode.MM_LEFT_LIMB:
				creatureRagdoll.leftLegPart.AddForce(leftLegTransform.up * rocketForce * rocketCurve.Evaluate(leftGroundDistance / maxDistance), ForceMode.Force);
				creatureRagdoll.rightLegPart.AddForce(Vector3.up * rocketForce * rocketCurve.Evaluate(rightGroundDistance / maxDistance), ForceMode.Force);
				break;
			case MotionMode.MM_RIGHT_LIMB:
				creatureRagdoll.leftLegPart.AddForce(Vector3.up * rocketForce * rocketCurve.Evaluate(leftGroundDistance / maxDistance), ForceMode.Force);
				creatureRagdoll.rightLegPart.AddForce(rightLegTransform.up * rocketForce * rocketCurve.Evaluate(rightGroundDistance / maxDistance), ForceMode.Force);
				break;
			case MotionMode.MM_TWO_LIMB:
				creatureRagdoll.leftLegPart.AddForce(leftLegTransform.up * rocketForce * rocketCurve.Evaluate(leftGroundDistance / maxDistance), ForceMode.Force);
				creatureRagdoll.rightLegPart.AddForce(rightLegTransform.up * rocketForce * rocketCurve.Evaluate(rightGroundDistance / maxDistance), ForceMode.Force);
				break;
			}
		}
	}
}
