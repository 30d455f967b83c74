/*
 * Each tick, walks the ForceController components whose aoiActive is set. With game authority it
 * initializes each controller once, re-senses zones and force on staggered ticks, and pushes the
 * rigidbodies every tick. Without authority only the one-time initialization runs, so nothing is
 * sensed or applied on that path. executionCount is each controller's position among the active
 * ones this tick, and it sets the stagger.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
	public class ForceControllerSystem : global::Biped.EntityLogicSystem
	{
		[NonSerialized]
		public int initializeCount;
		[NonSerialized]
		public int executionCount;
		[NonSerialized]
		public LayerMask zoneRaycastLayerMask;
		[NonSerialized]
		public int raycastTargetLayer;
		[NonSerialized]
		public float zoneRaycastDistance = 1f;
		[NonSerialized]
		private Vector3 gravityDirection = Physics.gravity.normalized;

		public override global::Biped.EntitySystemType GetEntitySystemType()
		{
			return global::Biped.EntitySystemType.EST_ForceControllerSystem;
		}

		public override void Init(ECS _ecs)
		{
			base.Init(_ecs);
			// The zone raycasts only see these three layers. Colliders moved to raycastTargetLayer
			// during sensing fall outside this mask.
			zoneRaycastLayerMask = LayerMask.GetMask("Creature", "StaticScene", "DynamicScene");
			raycastTargetLayer = LayerMask.NameToLayer("Ignore Raycast");
		}

		public override void Tick(int tickID)
		{
			if (global::Biped.EntitySystem.gameAuthority)
			{
				ServerTick();
			}
			else
			{
				ClientTick();
			}
		}

		private void ServerTick()
		{
			// Reset every tick, so the stagger index can shift when the set of active controllers
			// changes.
			executionCount = 0;
			ECS.EntityComponentIterator componentIterator = ECS.Current.GetComponentIterator(global::Biped.EntityComponentType.ECT_ForceController);
			while (componentIterator.MoveNext())
			{
				if (componentIterator.Current.aoiActive)
				{
					global::Biped.ForceController forceController = (global::Biped.ForceController)componentIterator.Current;
					InitializeFixedUpdate(forceController, executionCount);
					SenseFixedUpdate(forceController, executionCount);
					RigidbodyFixedUpdate(forceController, executionCount);
					executionCount++;
				}
			}
		}

		private void ClientTick()
		{
			executionCount = 0;
			ECS.EntityComponentIterator componentIterator = ECS.Current.GetComponentIterator(global::Biped.EntityComponentType.ECT_ForceController);
			while (componentIterator.MoveNext())
			{
				if (componentIterator.Current.aoiActive)
				{
					global::Biped.ForceController forceController = (global::Biped.ForceController)componentIterator.Current;
					InitializeFixedUpdate(forceController, executionCount);
					executionCount++;
				}
			}
		}

		private void InitializeFixedUpdate(global::Biped.ForceController fC, int eC)
		{
			// The one-time setup is guarded by initializeTag. initializeIndex records the order of
			// initialization, and initializeCount is never reset.
			if (fC.initializeTag)
			{
				return;
			}
			fC.initializeTag = true;
			fC.initializeIndex = initializeCount;
			// Collects the controller's own solid colliders, which sensing moves off the raycast
			// mask. GetComponentsInChildren with no argument skips inactive objects.
			foreach (Collider collider in fC.GetComponentsInChildren<Collider>())
			{
				if (!collider.isTrigger)
				{
					fC.ignoreRaycastColliderList.Add(collider);
				}
			}
			// List.Remove deletes only the first null entry.
			fC.rigidbodyList.Remove(null);
			initializeCount++;
		}

		private void SenseFixedUpdate(global::Biped.ForceController fC, int eC)
		{
			if (!fC.initializeTag)
			{
				return;
			}
			// With interval 4 and execution index 1, sensing runs when (1 + TickID) is a multiple
			// of 4, for example at TickID 7. Controllers with indices 0 to 3 therefore sense on
			// different ticks.
			if (fC.optimizationTag && (eC + global::TimeCounter.TickID) % fC.optimizationSenseInterval != 0)
			{
				return;
			}
			fC.contactZoneList.Clear();
			for (int i = 0; i < fC.triggerCollectorList.Count; i++)
			{
				if (!fC.triggerCollectorList[i].gameObject.activeInHierarchy)
				{
					continue;
				}
				for (int j = 0; j < fC.triggerCollectorList[i].currentTriggerInfoList.Count; j++)
				{
					global::Biped.TriggerCollector.TriggerColliderData triggerColliderData = fC.triggerCollectorList[i].currentTriggerInfoList[j];
					if ((bool)triggerColliderData.triggerCol && triggerColliderData.triggerCol.isTrigger)
					{
						global::Biped.ForceZone value;
						if (global::Biped.PhysicsGlobalContext.Instance.zoneColliderMap.TryGetValue(triggerColliderData.triggerCol, out value))
						{
							fC.contactZoneList.Add(value);
						}
					}
				}
			}
			// Clears a zone that is no longer touched, before a new one is picked.
			if (!fC.contactZoneList.Contains(fC.zone))
			{
				fC.zone = null;
			}
			fC.zoneRaycastTag = false;
			for (int k = 0; k < fC.contactZoneList.Count; k++)
			{
				if (fC.contactZoneList[k].colliderFilterTag)
				{
					fC.zoneRaycastTag = true;
					break;
				}
			}
			// Mass-weighted centre of the non-ignored bodies, using rigidbody.position. If the
			// total mass is zero, zone choice and the force update are skipped and the previous
			// force stays.
			float totalMass = 0f;
			Vector3 weightedPositionSum = Vector3.zero;
			foreach (Rigidbody rigidbody in fC.rigidbodyList)
			{
				if ((bool)rigidbody && !fC.ignoreRigList.Contains(rigidbody))
				{
					totalMass += rigidbody.mass;
					weightedPositionSum += rigidbody.position * rigidbody.mass;
				}
			}
			if (!(totalMass <= 0f))
			{
				fC.forcePoint = weightedPositionSum / totalMass;
				if (fC.contactZoneList.Count == 0)
				{
					if ((bool)fC.zone)
					{
						fC.zone = null;
					}
				}
				else
				{
					float bestHitDistance = float.PositiveInfinity;
					int bestZoneIndex = -1;
					if (fC.zoneRaycastTag)
					{
						// Stores each collider's own layer so it can be restored exactly. The
						// restore loop walks the list in the same order.
						List<int> savedLayers = new List<int>();
						if (fC.ignoreRaycastColliderList.Count > 0)
						{
							foreach (Collider ignoreRaycastCollider in fC.ignoreRaycastColliderList)
							{
								savedLayers.Add(ignoreRaycastCollider.gameObject.layer);
								ignoreRaycastCollider.gameObject.layer = raycastTargetLayer;
							}
						}
						for (int l = 0; l < fC.contactZoneList.Count; l++)
						{
							RaycastHit hitInfo;
							// The same rule as ForceController: the zone's ray must hit one of its
							// own colliders, higher priority wins, and ties go to the nearer hit.
							if (fC.contactZoneList[l].colliderFilterTag && Physics.Raycast(fC.forcePoint, fC.contactZoneList[l].CalculateForceDirection(fC.forcePoint), out hitInfo, zoneRaycastDistance, zoneRaycastLayerMask, QueryTriggerInteraction.Ignore) && fC.contactZoneList[l].colliderList.Contains(hitInfo.collider) && (bestZoneIndex < 0 || fC.contactZoneList[bestZoneIndex].priority < fC.contactZoneList[l].priority || (fC.contactZoneList[bestZoneIndex].priority == fC.contactZoneList[l].priority && hitInfo.distance < bestHitDistance)))
							{
								bestZoneIndex = l;
								bestHitDistance = hitInfo.distance;
								fC.zoneRaycastHit = hitInfo;
							}
						}
						if (fC.ignoreRaycastColliderList.Count > 0)
						{
							int layerIndex = 0;
							foreach (Collider ignoreRaycastCollider in fC.ignoreRaycastColliderList)
							{
								ignoreRaycastCollider.gameObject.layer = savedLayers[layerIndex++];
							}
						}
					}
					else
					{
						// No touched zone needs a raycast, so the first touched zone is taken.
						bestZoneIndex = 0;
						bestHitDistance = 800f;
					}
					if (bestZoneIndex >= 0)
					{
						if (fC.zone != fC.contactZoneList[bestZoneIndex])
						{
							fC.zone = fC.contactZoneList[bestZoneIndex];
							fC.zoneSwitchTick = global::TimeCounter.TickID;
						}
					}
					else if (!fC.contactZoneList.Contains(fC.zone))
					{
						fC.zone = null;
					}
				}
				if ((bool)fC.zone)
				{
					fC.forceDirection = fC.zone.CalculateForceDirection(fC.forcePoint);
				}
				else
				{
					fC.forceDirection = gravityDirection;
				}
				// The force per unit mass; RigidbodyFixedUpdate multiplies it by each body's mass.
				fC.force = fC.forceMagnitude * fC.forceDirection;
			}
		}

		/// <summary>
		/// Runs on every authority tick, even when sensing was skipped, so it reuses the last
		/// computed force.
		/// </summary>
		private void RigidbodyFixedUpdate(global::Biped.ForceController fC, int eC)
		{
			if (!fC.initializeTag || fC.forceMagnitude <= 0f)
			{
				return;
			}
			for (int i = 0; i < fC.rigidbodyList.Count; i++)
			{
				// Only one null is removed at initialization, so entries are checked here.
				if ((bool)fC.rigidbodyList[i])
				{
					fC.rigidbodyList[i].AddForce(fC.force * fC.rigidbodyList[i].mass);
				}
			}
		}
	}
}
