/*
 * Replaces fixed world gravity with an acceleration along the creature's runtime up direction.
 * Init turns world gravity on or off for group 0, and each Process adds gravityAccV times up; the
 * negative default pulls toward -up.
 */
using UnityEngine;

namespace Biped;

public class GravityOnAttachDirUnit : IGravityMotionUnit
{
	public bool enableWorldGravity = true;

	public float gravityAccV = -40f;

	public override void Init(Creature creature)
	{
		creature.localRagdoll.EnableGravity(0, enableWorldGravity);
	}

	public override void Process(Creature creature, MotionMode motionMode)
	{
		Vector3 up = creature.runtimeState.Up;
		creature.localRagdoll.AddGroupForce(0, up * gravityAccV, ForceMode.Acceleration);
	}
}
