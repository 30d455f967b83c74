/*
 * Each object can act as a snapper, a snappee or both. A snappee that touches an enabled snapper,
 * and passes the layer and tag filters, adds itself to that snapper's set and marks the snapper
 * dirty. In the snapper's next FixedUpdate, UpdateSnapper first drops queued removals. With no
 * snappees left, it restores its own rigidbody. With one snappee and singleStable set, it gives up
 * its rigidbody and parents itself to that snappee. Otherwise it joins every snappee to its body
 * with a FixedJoint. Detaching is queued through UnSnap and only finishes in the snapper's update.
 */
namespace Biped
{
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.SceneManagement;

	/// <summary>
	/// Snapper/snappee pairing. A snappee records itself in a snapper's sets and links to it; the
	/// snapper applies joints or parenting in its own FixedUpdate.
	/// </summary>
	public class Snappable : PhysicsSurfaceMaterial
	{
		/// <summary>
		/// These are fixed role bits. enableFlag is the runtime copy, and a role counts as enabled
		/// only if its bit is in both.
		/// </summary>
		[BitMask(typeof(SnappableType))]
		public SnappableType snapType;
		[TagSelector]
		public string tag;
		public bool autoSnap;

		[Header("Snappee Config")]
		public LayerMask layerMask = ~(0);

		[Header("Snapper Config")]
		public bool singleStable;

		/// <summary>
		/// Applied to the snapper's body when its last snappee leaves.
		/// </summary>
		public bool isKenimaticWhenDetach;
		[Header("Runtime")]
		[BitMask(typeof(SnappableType))]
		public SnappableType enableFlag;

		public Snappable linkSnapper;
		public Joint linkJointToSnapper;
		public Vector3 contactPoint;
		public Vector3 contactNormal;

		/// <summary>
		/// Entries queued in removeSnappees stay in this set until RemoveSnappees runs.
		/// </summary>
		public HashSet<Snappable> allSnappees = new HashSet<Snappable>();
		public HashSet<Snappable> removeSnappees = new HashSet<Snappable>();

		/// <summary>
		/// Snapshot taken in Awake so that RecreateRigidbody can rebuild a body removed by
		/// DestroyRigidbody. Awake reads rb without a null check, so a Rigidbody must be present at
		/// that point.
		/// </summary>
		private RigidbodyInfo rigidbodyInfo;
		private Rigidbody rb;
		/// <summary>
		/// Dirty flag set by snappees through Snap and UnSnap; UpdateSnapper does nothing while it
		/// is false.
		/// </summary>
		bool snapperNeedUpdate;

		SphereSensor sensor;

		public void Awake()
		{
			rb = GetComponent<Rigidbody>();

			rigidbodyInfo.mass = rb.mass;
			rigidbodyInfo.drag = rb.drag;
			rigidbodyInfo.angularDrag = rb.angularDrag;
			rigidbodyInfo.useGravity = rb.useGravity;
			rigidbodyInfo.isKinematic = rb.isKinematic;
			rigidbodyInfo.o = this.gameObject;
			PhysicsState state = GetComponent<PhysicsState>();
			if (state != null)
			{
				rigidbodyInfo.limitAngVel = state.limitAngVel;
				rigidbodyInfo.systemDrag = state.useSystemDrag;
				rigidbodyInfo.customDrag = state.drag;
				rigidbodyInfo.customAngDrag = state.angDrag;
				rigidbodyInfo.colliderPriority = state.colliderPriority;
			}
			else
			{
				// Used when the object has no PhysicsState; these values are copied into the one
				// RecreateRigidbody adds.
				rigidbodyInfo.limitAngVel = 7f;
				rigidbodyInfo.systemDrag = true;
				rigidbodyInfo.customDrag = 0;
				rigidbodyInfo.customAngDrag = 0;
				rigidbodyInfo.colliderPriority = PhysicsColliderPriority.MEDIUM;
			}

			enableFlag = this.snapType;
			sensor = GetComponent<SphereSensor>();
		}

		public override PhysicsSurfaceMaterialType MatType()
		{
			return PhysicsSurfaceMaterialType.STICK;
		}

		public bool IsSnapper
		{
			get
			{
				return (snapType & SnappableType.SNAPPER) != 0;
			}
		}

		public bool IsSnapperEnable
		{
			get
			{
				// Needs the role bit in snapType, the same bit in enableFlag, and the component
				// itself to be enabled.
				return IsSnapper && (enableFlag & SnappableType.SNAPPER) != 0 && enabled;
			}
		}

		public bool IsSnappee
		{
			get
			{
				return (snapType & SnappableType.SNAPPEE) != 0;
			}
		}

		public bool IsSnappeeEnable
		{
			get
			{
				return IsSnappee && (enableFlag & SnappableType.SNAPPEE) != 0 && enabled;
			}
		}

		public void EnableSnapper(bool value)
		{
			if (IsSnapper)
			{
				if (value)
				{
					enableFlag |= SnappableType.SNAPPER;
				}
				else
				{
					enableFlag &= ~SnappableType.SNAPPER;
				}
			}
		}

		public void EnableSnappee(bool value)
		{
			if (IsSnappee)
			{
				if (value)
				{
					enableFlag |= SnappableType.SNAPPEE;
				}
				else
				{
					enableFlag &= ~SnappableType.SNAPPEE;
				}
			}
		}

		public bool InSnap
		{
			get
			{
				return linkSnapper != null;
			}
		}

		public int SnappeeCount
		{
			get
			{
				return allSnappees.Count;
			}
		}

		public bool ContainSnappee(Snappable snappee)
		{
			return allSnappees.Contains(snappee);
		}

		public void FixedUpdate()
		{
			UpdateSnapper();
			UpdateSnappee();

		}

		/// <summary>
		/// UnSnap on each snappee queues it in this snapper's removal set, and ResetSnappee queues
		/// this object with its own snapper. FixedUpdate then clears this object's queue at once,
		/// while the other snapper clears its queue on its own step.
		/// </summary>
		public void Reset()
		{
			ResetSnapper();
			ResetSnappee();
			FixedUpdate();
		}

		private void OnCollisionEnter(Collision c)
		{
			Snappable validSnapper = ValidateSnapper(c);
			if (validSnapper == null)
			{
				return;
			}

			Snap(validSnapper, c);
		}

		/// <summary>
		/// Stay is handled as well as Enter, so an object already touching still snaps once its
		/// snappee role becomes enabled.
		/// </summary>
		private void OnCollisionStay(Collision c)
		{
			Snappable validSnapper = ValidateSnapper(c);
			if (validSnapper == null)
			{
				return;
			}

			Snap(validSnapper, c);
		}

		private Snappable ValidateSnapper(Collision c)
		{
			// Because linkSnapper stays set until the snapper removes this object, a snappee never
			// joins a second snapper, even while its removal is pending.
			if (!IsSnappeeEnable || c.rigidbody == null || InSnap)
			{
				return null;
			}

			Snappable validSnapper = c.rigidbody.GetComponent<Snappable>();
			if (validSnapper == null)
			{
				return null;
			}

			if (!validSnapper.IsSnapperEnable)
			{
				return null;
			}

			// Prevents a repeat Add and a repeat dirty mark on every Stay callback.
			if (validSnapper.ContainSnappee(this))
			{
				return null;
			}

			if (((1 << c.gameObject.layer) & layerMask) == 0)
			{
				return null;
			}

			if (tag != "" && !c.gameObject.CompareTag(tag))
			{
				return null;
			}

			return validSnapper;
		}

		private void Snap(Snappable snapper, Collision c)
		{
			// Snap records the pairing and sets linkSnapper at once; joints or parenting are
			// applied later in the snapper's UpdateSnapper.
			snapper.allSnappees.Add(this);
			linkSnapper = snapper;
			snapper.snapperNeedUpdate = true;

		}

		/// <summary>
		/// linkSnapper is not cleared here; the snapper clears it in RemoveSnappees. Calling this
		/// again before then only re-adds to a HashSet. linkSnapper must not be null.
		/// </summary>
		private void UnSnap()
		{
			linkSnapper.removeSnappees.Add(this);
			linkSnapper.snapperNeedUpdate = true;
		}

		private void UpdateSnappee()
		{
			// A disabled snappee that is still linked queues its removal again on every step until
			// the snapper clears the link.
			if (!IsSnappeeEnable)
			{
				if (linkSnapper != null)
				{
					UnSnap();
				}
				return;
			}
			// The sensor pass only runs for an unlinked snappee that has a SphereSensor.
			if (linkSnapper != null || sensor == null)
			{
				return;
			}
			int validateCount = 0;
			float avgDist = 0;
			Vector3 avgDir = Vector3.zero;
			Vector3 sumDir = Vector3.zero;
			for (int i = 0; i < sensor.moveSenseCount; ++i)
			{
				if (sensor.moveSenseInfos[i].validTag)
				{
					Rigidbody sinkRb = sensor.moveSenseInfos[i].collider.attachedRigidbody;
					if (sinkRb == null)
					{
						continue;
					}
					Snappable sink = sinkRb.GetComponent<Snappable>();
					if (sink == null)
					{
						continue;
					}
					if (!sink.IsSnapperEnable)
					{
						continue;
					}
					validateCount++;
					avgDist += sensor.moveSenseInfos[i].dist;
					avgDir += sensor.moveSenseInfos[i].dir * sensor.moveSenseInfos[i].dist;
					sumDir += sensor.moveSenseInfos[i].dir * (-sensor.radius + sensor.moveSenseInfos[i].dist) * sensor.moveSenseInfos[i].dist;
					// Each sensed body that belongs to an enabled snapper gets a force of 40 times
					// the sensed direction on every physics step.
					sinkRb.AddForce(sensor.moveSenseInfos[i].dir * 40f);
				}
			}
		}

		private void ResetSnappee()
		{
			if (linkSnapper)
			{
				UnSnap();
			}
		}

		/// <summary>
		/// isKinematic is not restored from the snapshot. The detach path in UpdateSnapper sets it
		/// afterwards, and a body that already exists is made non-kinematic.
		/// </summary>
		public void RecreateRigidbody()
		{
			if (rb == null)
			{
				rb = this.gameObject.AddComponent<Rigidbody>();
				rb.mass = rigidbodyInfo.mass;
				rb.drag = rigidbodyInfo.drag;
				rb.angularDrag = rigidbodyInfo.angularDrag;
				rb.useGravity = rigidbodyInfo.useGravity;
				PhysicsState state = this.gameObject.AddComponent<PhysicsState>();
				state.limitAngVel = rigidbodyInfo.limitAngVel;
				state.useSystemDrag = rigidbodyInfo.systemDrag;
				state.drag = rigidbodyInfo.customDrag;
				state.angDrag = rigidbodyInfo.customAngDrag;
				state.colliderPriority = rigidbodyInfo.colliderPriority;
				state.Reset();
			}
			else
			{
				rb.isKinematic = false;
			}

		}

		/// <summary>
		/// Object.Destroy takes effect later in the frame, so rb is nulled at once to make
		/// RecreateRigidbody and the single-snappee path see the body as gone.
		/// </summary>
		public void DestroyRigidbody()
		{
			if (rb == null)
			{
				return;
			}
			PhysicsState state = rb.GetComponent<PhysicsState>();
			Object.Destroy(state);
			Object.Destroy(rb);
			rb = null;
		}

		/// <summary>
		/// For each queued snappee it destroys the joint, clears both links and turns the collider
		/// back on, which undoes the single-snappee case that disabled it.
		/// </summary>
		public void RemoveSnappees()
		{
			foreach (Snappable snappee in removeSnappees)
			{
				if (removeSnappees.Contains(snappee))
				{
					if (snappee.linkJointToSnapper)
					{
						UnityEngine.Object.Destroy(snappee.linkJointToSnapper);
					}
					snappee.linkJointToSnapper = null;
					snappee.linkSnapper = null;
					allSnappees.Remove(snappee);
				}
				if (snappee.gameObject.GetComponent<Collider>())
				{
					snappee.gameObject.GetComponent<Collider>().enabled = true;
				}

			}
			removeSnappees.Clear();
		}

		public void UpdateSnapper()
		{
			if (!snapperNeedUpdate || IsSnapperEnable == false)
			{
				return;
			}
			snapperNeedUpdate = false;

			// Counts before removal. With two snappees and both queued, 2 − 2 = 0 and the snapper
			// detaches.
			if (SnappeeCount - removeSnappees.Count == 0)
			{
				// When no body exists, this snapper was parented in single mode, so it is
				// unparented after the body is rebuilt.
				bool needRecreate = true;
				if (rb != null)
				{
					needRecreate = false;
				}
				RecreateRigidbody();
				Logger.Assert(rb != null, "", null);
				rb.isKinematic = isKenimaticWhenDetach;
				if (needRecreate)
				{
					this.transform.parent = null;
				}

				RemoveSnappees();
				return;
			}

			RemoveSnappees();
			// Counted after removal. With two snappees and one queued, the count is 1, so single
			// mode applies if singleStable is set.
			if (SnappeeCount == 1 && singleStable)
			{
				DestroyRigidbody();

				Snappable snappee = null;
				// The set holds exactly one entry here, so the loop simply picks it.
				foreach (Snappable each in allSnappees)
				{
					snappee = each;
				}
				Logger.Assert(snappee != null, "", null);

				if (snappee && snappee.linkJointToSnapper != null)
				{
					UnityEngine.Object.Destroy(snappee.linkJointToSnapper);
					snappee.linkJointToSnapper = null;
				}
				// The snapper now rides on the snappee's transform. The snappee's collider is
				// disabled and re-enabled when it is removed.
				this.transform.parent = snappee.transform;
				snappee.gameObject.GetComponent<Collider>().enabled = false;

				if (snappee.linkSnapper == null)
				{
					snappee.linkSnapper = this;
				}

			}
			else
			{
				RecreateRigidbody();
				// Collider re-enabling covers a snappee that comes from single mode. Any snappee
				// that already has a joint keeps it.
				foreach (Snappable snappee in allSnappees)
				{
					if (snappee.GetComponent<Collider>() != null)
					{
						snappee.GetComponent<Collider>().enabled = true;
					}
					if (snappee.linkJointToSnapper != null)
					{
						continue;
					}
					FixedJoint fixedJoint = snappee.gameObject.AddComponent<FixedJoint>();
					fixedJoint.connectedBody = rb;
					snappee.linkJointToSnapper = fixedJoint;
					if (snappee.linkSnapper == null)
					{
						snappee.linkSnapper = this;
					}
				}

			}
		}

		/// <summary>
		/// Each snappee's linkSnapper must be set, because UnSnap dereferences it.
		/// </summary>
		private void ResetSnapper()
		{
			foreach (Snappable snappee in allSnappees)
			{
				snappee.UnSnap();

			}
		}
	}
}
