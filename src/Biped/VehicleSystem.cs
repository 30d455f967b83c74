/*
 * Runs vehicle logic each tick once a vehicle component has appeared. TickCreatureVehicle flags
 * creature avatars for forced sync while a sensor is in a vehicle area. TickVehicleState maps each
 * vehicle's live status onto seat and valve attach types, platform rigidbody constraints, valve
 * handling and upside-down death. Both loops end as soon as the game lacks authority.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Biped
{
	public class VehicleSystem : EntityLogicSystem
	{
		private bool hasVehicle;

		public override void Init(ECS _ecs)
		{
			base.Init(_ecs);
		}

		public override EntitySystemType GetEntitySystemType()
		{
			return EntitySystemType.EST_VehicleSystem;
		}

		public override void Tick(int tickID)
		{
			if (hasVehicle)
			{
				// Creature sync flags are updated before vehicle state.
				TickCreatureVehicle(tickID);
				TickVehicleState(tickID);
			}
		}

		/// <summary>
		/// Only the vehicle component slot is checked; hasVehicle is never cleared again, so
		/// once set the per-tick work keeps running.
		/// </summary>
		public override void OnPendingComment(SortedDictionary<EntityID, EntityComponent>[] pendingComoents)
		{
			if (!hasVehicle && pendingComoents[(int)EntityComponentType.ECT_Vehicle].Count > 0)
			{
				hasVehicle = true;
			}
		}

		public void TickVehicleState(int tickID)
		{
			ECS.EntityComponentIterator componentIterator = ECS.Current.GetComponentIterator(EntityComponentType.ECT_Vehicle);
			// The authority check sits in the loop condition, so without authority no vehicle is
			// processed, though MoveNext is still called once.
			while (componentIterator.MoveNext() && EntitySystem.gameAuthority)
			{
				Vehicle vehicle = componentIterator.Current as Vehicle;
				EntityStatus entityStatus = (EntityStatus)componentIterator.GetSibling(EntityComponentType.ECT_EntityStatus);
				// Dead vehicles stop accepting seats and hands and release the valve joints;
				// statuses other than DEAD and NORMAL are left untouched.
				if (entityStatus.liveType == EntityLiveType.DEAD)
				{
					vehicle.motorSeat.type = CreatureAttachMaterialType.NONE;
					vehicle.steerSeat.type = CreatureAttachMaterialType.NONE;
					vehicle.motorValve.attachMat.type = CreatureAttachMaterialType.NONE;
					vehicle.steerValve.attachMat.type = CreatureAttachMaterialType.NONE;
					vehicle.steerValve.FreeValveHandle();
					vehicle.motorValve.FreeValveHandle();
					if (vehicle.GetComponent<MovingPlatformController>() != null)
					{
						vehicle.frameRig.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
					}
				}
				if (entityStatus.liveType == EntityLiveType.NORMAL)
				{
					vehicle.motorSeat.type = CreatureAttachMaterialType.SUPPORT;
					vehicle.steerSeat.type = CreatureAttachMaterialType.SUPPORT;
					vehicle.motorValve.attachMat.type = CreatureAttachMaterialType.REACH;
					vehicle.steerValve.attachMat.type = CreatureAttachMaterialType.REACH;
					// Frame locking applies only to vehicles with a MovingPlatformController.
					if (vehicle.GetComponent<MovingPlatformController>() != null)
					{
						// With nobody seated, the frame is pinned in X, Z and yaw. When someone is
						// seated but no hands are on either valve, it is pinned the same way and
						// its horizontal velocity is zeroed, keeping only vertical speed.
						// Otherwise the frame moves freely.
						if (vehicle.steerSeat.limbCount == 0 && vehicle.motorSeat.limbCount == 0)
						{
							vehicle.frameRig.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationY;
						}
						else if (vehicle.motorValve.attachMat.limbCount == 0 && vehicle.steerValve.attachMat.limbCount == 0)
						{
							vehicle.frameRig.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationY;
							Vector3 velocity = vehicle.frameRig.GetComponent<Rigidbody>().velocity;
							vehicle.Velocity = new Vector3(0f, velocity.y, 0f);
						}
						else
						{
							vehicle.frameRig.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
						}
					}
					// TickValveHandle reads limbList[0], so it is only called while a limb holds
					// the valve; an unheld valve is stuck near its last point angle.
					if (vehicle.steerValve.attachMat.limbList.Count > 0)
					{
						vehicle.steerValve.attachMat.limbList[0].creature.GetCreatureComponent(CreatureComponentType.CCT_GoodMotion);
						vehicle.steerValve.TickValveHandle();
					}
					else
					{
						vehicle.steerValve.TickValveUnHandle();
					}
					if (vehicle.motorValve.attachMat.limbList.Count > 0)
					{
						vehicle.motorValve.attachMat.limbList[0].creature.GetCreatureComponent(CreatureComponentType.CCT_GoodMotion);
						vehicle.motorValve.TickValveHandle();
					}
					else
					{
						vehicle.motorValve.TickValveUnHandle();
					}
					// More than 120 degrees from world up counts as upside down.
					if (Mathf.Acos(Vector3.Dot(vehicle.transform.up, Vector3.up)) * Mathf.Rad2Deg > 120f)
					{
						vehicle.upSideDownFrame++;
					}
					else
					{
						vehicle.upSideDownFrame = 0;
					}
					// At 240 consecutive upside-down ticks the vehicle dies; VehicleRespawn.OnIdle
					// resets the counter.
					if (vehicle.upSideDownFrame >= 240)
					{
						entityStatus.Die();
					}
				}
			}
		}

		public void TickCreatureVehicle(int tickID)
		{
			ECS.EntityComponentIterator componentIterator = ECS.Current.GetComponentIterator(EntityComponentType.ECT_Creature);
			while (componentIterator.MoveNext() && EntitySystem.gameAuthority)
			{
				Creature creature = componentIterator.Current as Creature;
				if (!creature)
				{
					continue;
				}
				CreatureSensor sensor = creature.sensor;
				if (!sensor)
				{
					continue;
				}
				CreatureAvatar avatar = creature.GetComponent<CreatureAvatar>();
				// Each sensor overwrites the flag, so after the loop it reflects the last sensor
				// in sensorList; an empty list leaves it unchanged.
				foreach (AreaSensor areaSensor in sensor.sensorList)
				{
					Area area = areaSensor.GetArea(AreaType.VEHICLE);
					if (avatar != null)
					{
						avatar.forceSyncTag = area != null;
					}
				}
			}
		}
	}
}
