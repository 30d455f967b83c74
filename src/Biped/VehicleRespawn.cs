/*
 * Records a vehicle's spawn position and heading at Init and restores them in OnIdle.
 */
using System;
using UnityEngine;

namespace Biped
{
	public class VehicleRespawn : Respawn
	{
		[NonSerialized]
		public Vehicle vehicle;

		[NonSerialized]
		public float respawnDirection;

		[NonSerialized]
		public CheckPointArea respawnArea;

		public override void Init(EntityID id, int tickID)
		{
			base.Init(id, tickID);
			Entity entity = ECS.Current.GetEntity(id);
			vehicle = (Vehicle)entity.GetEntityComponent(EntityComponentType.ECT_Vehicle);
			respawnPos = vehicle.rigidBody.position;
			// Only the yaw is kept; pitch and roll are dropped, so the vehicle respawns upright.
			respawnDirection = vehicle.transform.localEulerAngles.y;
		}

		public override void OnIdle()
		{
			// Clearing upSideDownFrame stops VehicleSystem from carrying the count from the
			// previous flip. Setting both valves to ratio 0 centres the point angle that their
			// unheld joints stick to.
			vehicle.upSideDownFrame = 0;
			vehicle.Velocity = Vector3.zero;
			vehicle.AngularVelocity = Vector3.zero;
			vehicle.Position = respawnPos;
			vehicle.Rotation = Quaternion.AngleAxis(respawnDirection, Vector3.up);
			vehicle.steerValve.SetValveAngleRatio(0f);
			vehicle.motorValve.SetValveAngleRatio(0f);
		}

		public Vector3 GetRespawnPos()
		{
			return respawnPos;
		}

		public float GetRespawnDirection()
		{
			return respawnDirection;
		}
	}
}
