/*
 * Per-entity state for a steady force applied to a set of rigidbodies. A ForceZone reached through
 * the trigger collectors decides the direction; with no zone, the direction is gravity. Magnitude
 * times direction gives a per-unit-mass force. This component's Tick is empty, and
 * ForceControllerSystem reads and writes these fields each tick. The private FixedUpdate methods
 * hold the same steps in order: collect zones, compute the force point, pick a zone, compute the
 * force, push the bodies. Only magnitude and direction are replicated, through
 * ForceControllerNetState.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
	[StatusComponent(EntityComponentType.ECT_ForceController, StatusType.ForceController)]
	public class ForceController : global::Biped.EntityLogicComponent, global::Biped.INetComponent
	{
		[Header("Basic")]
		public List<Rigidbody> rigidbodyList = new List<Rigidbody>();
		public List<global::Biped.TriggerCollector> triggerCollectorList = new List<global::Biped.TriggerCollector>();
		/// <summary>
		/// The default equals standard gravity. SetForceMagnitude clamps it to zero or above, and
		/// zero disables pushing.
		/// </summary>
		public float forceMagnitude = 9.81f;
		[NonSerialized]
		public LayerMask zoneRaycastLayerMask;
		[NonSerialized]
		public int raycastTargetLayer;
		[Header("Optimization")]
		public bool optimizationTag = true;
		/// <summary>
		/// The system re-senses zones on one tick in this many, staggered by each controller's
		/// execution index.
		/// </summary>
		[NonSerialized]
		public int optimizationSenseInterval = 4;
		[NonSerialized]
		public bool initializeTag;
		[NonSerialized]
		public int initializeIndex;
		[NonSerialized]
		public float zoneRaycastDistance = 1f;
		/// <summary>
		/// Captured once from Physics.gravity when the object is created. Later changes to
		/// Physics.gravity are not picked up.
		/// </summary>
		[NonSerialized]
		private Vector3 gravityDirection = Physics.gravity.normalized;
		[NonSerialized]
		public List<Rigidbody> ignoreRigList = new List<Rigidbody>();
		[NonSerialized]
		public List<Collider> ignoreRaycastColliderList = new List<Collider>();
		[NonSerialized]
		public Vector3 forcePoint = Vector3.zero;
		[NonSerialized]
		public Vector3 forceDirection = -Vector3.up;
		[NonSerialized]
		private Vector3 _force;
		[NonSerialized]
		public List<global::Biped.ForceZone> contactZoneList = new List<global::Biped.ForceZone>();
		[NonSerialized]
		public bool zoneRaycastTag;
		/// <summary>
		/// The chosen zone. Null means the force follows gravityDirection.
		/// </summary>
		[NonSerialized]
		public global::Biped.ForceZone zone;
		/// <summary>
		/// The TickID at which zone last changed to a different non-null zone.
		/// </summary>
		[NonSerialized]
		public int zoneSwitchTick;
		[NonSerialized]
		public RaycastHit zoneRaycastHit;

		public override global::Biped.EntityComponentType ComponentType
		{
			get
			{
				return global::Biped.EntityComponentType.ECT_ForceController;
			}
		}

		public Vector3 force
		{
			get
			{
				return _force;
			}
			set
			{
				_force = value;
			}
		}

		public override void Init(global::Biped.EntityID id, int tickID)
		{
			base.Init(id, tickID);
		}

		public override void Tick(int tickID)
		{
		}

		/// <summary>
		/// Rebuilds the touched zones from every active collector's current trigger colliders,
		/// mapped through PhysicsGlobalContext. If two collectors touch the same collider, the zone
		/// appears twice. The step also sets zoneRaycastTag when any touched zone needs a collider
		/// raycast.
		/// </summary>
		private void ContactZoneFixedUpdate()
		{
			contactZoneList.Clear();
			for (int i = 0; i < triggerCollectorList.Count; i++)
			{
				if (!triggerCollectorList[i].gameObject.activeInHierarchy)
				{
					continue;
				}
				for (int j = 0; j < triggerCollectorList[i].currentTriggerInfoList.Count; j++)
				{
					global::Biped.TriggerCollector.TriggerColliderData triggerColliderData = triggerCollectorList[i].currentTriggerInfoList[j];
					if ((bool)triggerColliderData.triggerCol && triggerColliderData.triggerCol.isTrigger)
					{
						global::Biped.ForceZone value;
						if (global::Biped.PhysicsGlobalContext.Instance.zoneColliderMap.TryGetValue(triggerColliderData.triggerCol, out value))
						{
							contactZoneList.Add(value);
						}
					}
				}
			}
			// Drops the current zone once no collector touches it, so a stale zone cannot keep
			// steering the force.
			if (!contactZoneList.Contains(zone))
			{
				zone = null;
			}
			zoneRaycastTag = false;
			for (int k = 0; k < contactZoneList.Count; k++)
			{
				if (contactZoneList[k].colliderFilterTag)
				{
					zoneRaycastTag = true;
					break;
				}
			}
		}

		/// <summary>
		/// Mass-weighted centre of the bodies that are not ignored. For example, masses 1 at
		/// (0,0,0) and 3 at (4,0,0) give (3,0,0). A total mass of zero keeps the previous point.
		/// This only runs when a raycast is needed.
		/// </summary>
		private void PointFixedUpdate()
		{
			if (!zoneRaycastTag)
			{
				return;
			}
			float totalMass = 0f;
			Vector3 weightedPositionSum = Vector3.zero;
			foreach (Rigidbody rigidbody in rigidbodyList)
			{
				if ((bool)rigidbody && !ignoreRigList.Contains(rigidbody))
				{
					totalMass += rigidbody.mass;
					weightedPositionSum += rigidbody.transform.position * rigidbody.mass;
				}
			}
			if (!(totalMass <= 0f))
			{
				forcePoint = weightedPositionSum / totalMass;
			}
		}

		private void SwitchZoneFixedUpdate()
		{
			if (contactZoneList.Count == 0)
			{
				if ((bool)zone)
				{
					zone = null;
				}
				return;
			}
			float bestHitDistance = float.PositiveInfinity;
			int bestZoneIndex = -1;
			if (zoneRaycastTag)
			{
				// Every listed collider is restored to the layer of the first collider in the
				// list.
				int savedLayer = 0;
				if (ignoreRaycastColliderList.Count > 0)
				{
					savedLayer = ignoreRaycastColliderList[0].gameObject.layer;
					foreach (Collider ignoreRaycastCollider in ignoreRaycastColliderList)
					{
						// Moves the body's own solid colliders onto raycastTargetLayer so the ray
						// is not stopped by them. This works only if zoneRaycastLayerMask leaves
						// that layer out.
						ignoreRaycastCollider.gameObject.layer = raycastTargetLayer;
					}
				}
				for (int i = 0; i < contactZoneList.Count; i++)
				{
					RaycastHit hitInfo;
					// A zone qualifies when its ray, cast along its own force direction, hits one
					// of its own colliders within zoneRaycastDistance. Higher priority wins, and
					// equal priorities go to the nearer hit. For example, zone A (priority 1, hit
					// at 0.8) loses to B (priority 2, hit at 0.9). If both had priority 1, A would
					// win.
					if (contactZoneList[i].colliderFilterTag && Physics.Raycast(forcePoint, contactZoneList[i].CalculateForceDirection(forcePoint), out hitInfo, zoneRaycastDistance, zoneRaycastLayerMask, QueryTriggerInteraction.Ignore) && contactZoneList[i].colliderList.Contains(hitInfo.collider) && (bestZoneIndex < 0 || contactZoneList[bestZoneIndex].priority < contactZoneList[i].priority || (contactZoneList[bestZoneIndex].priority == contactZoneList[i].priority && hitInfo.distance < bestHitDistance)))
					{
						bestZoneIndex = i;
						bestHitDistance = hitInfo.distance;
						zoneRaycastHit = hitInfo;
					}
				}
				if (ignoreRaycastColliderList.Count > 0)
				{
					foreach (Collider ignoreRaycastCollider in ignoreRaycastColliderList)
					{
						ignoreRaycastCollider.gameObject.layer = savedLayer;
					}
				}
			}
			else
			{
				// When no touched zone needs a raycast, the first touched zone is used. The 800
				// distance is not read afterwards.
				bestZoneIndex = 0;
				bestHitDistance = 800f;
			}
			if (bestZoneIndex >= 0)
			{
				if (zone != contactZoneList[bestZoneIndex])
				{
					zone = contactZoneList[bestZoneIndex];
					zoneSwitchTick = global::TimeCounter.TickID;
				}
			}
			else if (!contactZoneList.Contains(zone))
			{
				zone = null;
			}
		}

		/// <summary>
		/// For example, a zone direction of (0,-1,0) with magnitude 9.81 gives a force of
		/// (0,-9.81,0).
		/// </summary>
		private void ForceFixedUpdate()
		{
			if ((bool)zone)
			{
				forceDirection = zone.CalculateForceDirection(forcePoint);
			}
			else
			{
				forceDirection = gravityDirection;
			}
			force = forceMagnitude * forceDirection;
		}

		private void RigidbodyFixedUpdate()
		{
			if (!(forceMagnitude <= 0f))
			{
				for (int i = 0; i < rigidbodyList.Count; i++)
				{
					// Scaling by mass gives every body the same acceleration regardless of its
					// mass.
					rigidbodyList[i].AddForce(force * rigidbodyList[i].mass);
				}
			}
		}

		public void SetForceMagnitude(float targetForceMagnitude)
		{
			forceMagnitude = Mathf.Max(targetForceMagnitude, 0f);
		}

		/// <summary>
		/// Only magnitude and direction are captured. The zone, force point and force vector are
		/// not sent.
		/// </summary>
		public global::Biped.INetState CaptureState(global::Biped.SnapShot frameSnap)
		{
			Biped.ForceControllerNetState forceControllerNetState = frameSnap.AllocStatus(StatusType.ForceController) as Biped.ForceControllerNetState;
			forceControllerNetState.forceMagnitude = forceMagnitude;
			forceControllerNetState.forceDirection = forceDirection;
			return forceControllerNetState;
		}

		/// <summary>
		/// The received values overwrite local ones directly. ApplyState does the same.
		/// </summary>
		public override void RecvState(global::Biped.INetState targetNetState, int targetRemoteTick)
		{
			Biped.ForceControllerNetState forceControllerNetState = targetNetState as Biped.ForceControllerNetState;
			forceMagnitude = forceControllerNetState.forceMagnitude;
			forceDirection = forceControllerNetState.forceDirection;
		}

		public void ApplyState(global::Biped.INetState targetNetState, int targetRemoteTick)
		{
			Biped.ForceControllerNetState forceControllerNetState = targetNetState as Biped.ForceControllerNetState;
			forceMagnitude = forceControllerNetState.forceMagnitude;
			forceDirection = forceControllerNetState.forceDirection;
		}
	}
}
