/*
 * Turns a rigidbody on each logic tick to face the way masterObj faces. The master's forward and
 * up are rotated by this object's parent rotation, and the body blends toward that target from its
 * current rotation by a weight of 1 − damp. FollowUpNew replaces the tick: it clears velocities
 * first and acts only on a non-kinematic body. It also sets the transform rotation in LateUpdate.
 */
namespace Biped
{
	using UnityEngine;

	public class FollowUp : EntityLogicComponent
	{
		public Transform masterObj;

		/// <summary>
		/// The blend weight is 1 − damp. At 0 the body snaps to the target each tick, at 1 it never
		/// turns, and at 0.75 it closes a quarter of the gap.
		/// </summary>
		public float damp;

		public override EntityComponentType ComponentType
		{
			get
			{
				return EntityComponentType.ECT_FollowUp;
			}
		}

		public override void Tick(int tickID)
		{
			base.Tick(tickID);
			{
				Vector3 dir = transform.parent.rotation * masterObj.transform.forward;
				Vector3 up = transform.parent.rotation * masterObj.transform.up;
				GetComponent<Rigidbody>().MoveRotation(Quaternion.Lerp(GetComponent<Rigidbody>().rotation, Quaternion.LookRotation(dir, up), (1.0f - damp)));
			}
		}
	}

	public class FollowUpNew : FollowUp
    {
		public override void Tick(int tickID)
		{
			{
				Vector3 forward = base.transform.parent.rotation * masterObj.transform.forward;
				Vector3 upwards = base.transform.parent.rotation * masterObj.transform.up;

				Rigidbody rigid = GetComponent<Rigidbody>();
				if (rigid != null && rigid.isKinematic == false)
				{
                    // Clears velocities so the physics step adds no motion of its own on top of
                    // the rotation set below.
                    rigid.velocity = Vector3.zero;
                    rigid.angularVelocity = Vector3.zero;
					rigid.MoveRotation(Quaternion.Lerp(GetComponent<Rigidbody>().rotation, Quaternion.LookRotation(forward, upwards), 1.0f - damp));
				}
			}
		}

		void LateUpdate()
        {
			Vector3 forward = base.transform.parent.rotation * masterObj.transform.forward;
			Vector3 upwards = base.transform.parent.rotation * masterObj.transform.up;
			// Writes the transform directly with no kinematic check, blending from the rigidbody's
			// rotation rather than the transform's.
			base.transform.rotation = Quaternion.Lerp(GetComponent<Rigidbody>().rotation, Quaternion.LookRotation(forward, upwards), 1.0f - damp);
		}
	}
}
