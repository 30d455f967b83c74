/*
 * Each render pass turns a head transform, two leg transforms and two foot transforms toward
 * target orientations, easing each step with a Slerp whose fraction is a damp value times one
 * sixtieth. Render picks the targets: the head follows horizontal core velocity or eases back to
 * the core's forward, the legs follow stick input or their ragdoll part's forward, and the feet
 * follow ground contact normals or the foot rig's up. The cached rotations headRotate, legRotates
 * and footRotates store the last eased values and are the start of the next Slerp, so easing
 * continues from the previous output rather than from the transforms. LegForward writes foot
 * rotations too, and FootNormal runs after it in Render, so when both are on a foot ends each pass
 * with FootNormal's result.
 */
using UnityEngine;
using Biped;

namespace Biped
{
public class CreatureBodyBehaviour : CreatureBehaviourComponent
{
	public bool headDirBehaviour = true;
	public bool legDirBehaviour = true;
	public bool footNormalBehaviour = true;
	
	public Transform source;

    public override EntityComponentType ComponentType => EntityComponentType.ECT_CreatureBodyBehaviour;

	[LabelOverride("Head To Target Damp")]
	public float toTargetDamp;
	[LabelOverride("Head To Source Damp")]
	public float toSourceDamp;
	[LabelOverride("Head Lost Target Time")]
	public FloatTimer lostTargetTimer;

	public float velocityThrehold;

	public Transform[] foots = new Transform[2];

	public Transform[] legs = new Transform[2];
	
	public float legDamp;

	public float footDamp;
		
	Quaternion[] footRotates = new Quaternion[2];

	Quaternion[] legRotates = new Quaternion[2];
	
	private Quaternion headRotate;

	public void LookAtForward(Vector3 targetForward)
	{
		if(source == null)
			return;
		
		var corePart = creature.ragdoll.corePart.transform;
		Vector3 up = corePart.up;

		// Crossing up with the target and then crossing that axis with up projects the target onto
		// the plane at right angles to up, so the head turns about the core's up without tilting.
		// For example, up (0,1,0) and target (1,0,0) give (0,0,-1), then (1,0,0) again.
		var cross = Vector3.Cross(corePart.up, targetForward);
		cross = Vector3.Cross(cross.normalized, up);
		var r = Quaternion.LookRotation(cross.normalized, up);
		var q = Quaternion.Slerp(headRotate, r, toTargetDamp * TimeUtil.ONE_DIVIDED_BY_SIXTY);

		source.rotation = q;
		headRotate = q;
		// Every look resets the timer, so Restore cannot ease the head back until the timer runs
		// out with no look in between.
		lostTargetTimer.Reset();
	}

	public void FootNormal(Vector3 normal, int index)
	{
		if (foots.Length <= index || foots[index] == null) return;
		
		Transform foot = foots[index];
		CreatureLimbRagdoll limbCore = creature.ragdoll.limbs[index];
        
		var corePart = limbCore.footPart.transform;

		Vector3 forward = corePart.forward;

		// x is a sideways axis at right angles to both the surface normal and the foot's forward.
		// When the normal nearly lines up with forward the cross product is too short to trust, so
		// the foot part's right is used instead.
		var x = Vector3.Cross(normal, forward);
		if (x.magnitude < 0.1f)
		{
			x = corePart.right;
		}
		// y is a forward that lies in the surface plane, so LookRotation(y, normal) lines the
		// foot's up with the normal.
		var y = Vector3.Cross(x, normal);
		var r = Quaternion.LookRotation(y, normal);

		var q = Quaternion.Slerp(footRotates[index], r, legDamp * TimeUtil.ONE_DIVIDED_BY_SIXTY);

		foot.rotation = q;

		footRotates[index] = q;

	}


	public void OnDrawGizmos()
	{
		// Draws the red, green and blue unit axes of each foot's cached rotation from the foot's
		// position.
		for (int i = 0; i < 2; i++)
		{
			var foot = foots[i];
			
			Gizmos.color = Color.red;
			Gizmos.DrawLine(foot.transform.position, foot.transform.position + footRotates[i] * Vector3.right * 1);
			Gizmos.color = Color.green;
			Gizmos.DrawLine(foot.transform.position, foot.transform.position + footRotates[i] * Vector3.up * 1);
			Gizmos.color = Color.blue;
			Gizmos.DrawLine(foot.transform.position, foot.transform.position + footRotates[i] * Vector3.forward * 1);
		}
	}
	
	public void LegForward(Vector3 targetForward, int index)
	{
		if (legs.Length <= index) return;

		if (legs[index] == null) return;
		
		var limbCore = creature.ragdoll.limbs[index];
		
		var corePart = limbCore.legPart.transform;

        Vector3 up = corePart.up;
        Vector3 cross = Vector3.Cross(corePart.up, targetForward);
        Vector3 crossZ = Vector3.zero;
        // When the target nearly lines up with the leg's up, the cross product is shorter than
        // 0.2. The forward is then built from world up instead: it is taken sideways of the leg's
        // up and then projected at right angles to it.
        if (cross.magnitude > 0.2f)
        {
            crossZ = Vector3.Cross(cross.normalized, up).normalized;
        }
        else
        {
            cross = Vector3.Cross(up, Vector3.up).normalized;
            crossZ = Vector3.Cross(cross, up).normalized;
        }

        var r = Quaternion.LookRotation(crossZ, up);

        Transform leg = legs[index];

		var q = Quaternion.Slerp(legRotates[index], r, legDamp * TimeUtil.ONE_DIVIDED_BY_SIXTY);

		leg.rotation = q;

		legRotates[index] = q;

		Transform foot = foots[index];

		// The foot gets the same target r as the leg but eases from its own cached rotation, so
		// the two can differ while they catch up.
		q = Quaternion.Slerp(footRotates[index], r, legDamp * TimeUtil.ONE_DIVIDED_BY_SIXTY);

		foot.rotation = q;

		footRotates[index] = q;
	}


	public void Restore()
	{
		if(source == null)
			return;
		
		// The head eases back only on passes where lostTargetTimer.Tick returns true;
		// LookAtForward resets that timer.
		if (lostTargetTimer.Tick(TimeCounter.DeltaTime))
		{
			var corePart = creature.ragdoll.corePart.transform;
			// This eases the head's current forward toward the core's forward, then rebuilds a
			// rotation around the core's up.
			var forward = Vector3.Slerp(headRotate * Vector3.forward, corePart.forward, toSourceDamp * TimeUtil.ONE_DIVIDED_BY_SIXTY);
			Vector3 up = corePart.up;
			var q = Quaternion.LookRotation(forward, up);
			source.rotation = q;
			headRotate = q;
		}
	}

    public override void Render(float deltaTime, float mix)
    {
        if (headDirBehaviour)
        {
            var forward = creature.ragdoll.corePart.forewardVelocity;
            // y is zeroed so only horizontal speed is measured against velocityThrehold.
            forward.y = 0;
            if (forward.magnitude > velocityThrehold)
            {
                LookAtForward(forward.normalized);
            }
            else
            {
                Restore();
            }
        }
        
        if (legDirBehaviour)
        {
            var motion = creature.motion;

            // With no motion component the whole leg step is skipped for this pass.
            if(motion)
            for (int i = 0; i < 2; i++)
            {
                // Any positive stick magnitude makes the leg face the camera-space stick
                // direction. Otherwise the leg faces its own ragdoll leg part's forward.
                if (motion.limbs[i].inputStickCamMagnitude > 0)
                {
                    LegForward(motion.limbs[i].inputStickCamDirection, i);
                }
                else
                {
                    LegForward(motion.limbs[i].legPart.ragdoll.transform.forward, i);
                }
            }
        }
        
        if (footNormalBehaviour)
        {
            var motion = creature.motion;
            // The loop runs over creature.limbs, but FootNormal returns at once for any index past
            // the foots array or a foot that is not set.
            for (int i = 0; i < creature.limbs.Length; ++i)
            {
                var limb = creature.limbs[i];
                // A grounded foot aligns to the contact normal; an airborne foot follows the foot
                // rig's up.
                if (limb.groundChecker.contactType != GroundCheckerContactType.NONE)
                {
                    FootNormal(limb.groundChecker.contactNormal, i);
                    continue;
                }
                FootNormal(limb.footRig.transform.up, i);
            }
        }

    }
}


} // namespace Biped
