/*
 * Keeps two players together. Each tick it measures the horizontal distance between P1 and P2.
 * Once that reaches keep.distance, under game authority, it moves the other player (the leader) to
 * a point on the follower's recent path. The follower is the player on the lower sub-level; on a
 * tie it is the one nearer an active sub-level whose highest number matches. LevelInit must run
 * before Tick because it looks up registerSys and chatSys.
 */
using UnityEngine;

namespace Biped
{
	/// <summary>
	/// 大小姐要管着你
    /// 跟我出去玩, 不许走开, 要不然扔掉你.
	/// </summary>
	public class KeepInDistanceSystem : EntityLogicSystem
	{
		/// <summary>
		/// Horizontal distance at which the leader is moved; saved, level-scoped config.
		/// </summary>
		public ConfigVar distanceRange = new ConfigVar("keep.distance", 16f, "", ConfigVar.Flags.Save | ConfigVar.Flags.Level, null);
		/// <summary>
		/// Distance above which GetPlayerDistanceRatio rises from 0.
		/// </summary>
		public ConfigVar warningRange = new ConfigVar("keep.warning", 10f, "", ConfigVar.Flags.Save | ConfigVar.Flags.Level, null);
		CreatureRegisterSystem registerSys;
		ChatSystem chatSys;
		/// <summary>
		/// Last measured horizontal distance between the players; set to 0 after a death or a move.
		/// </summary>
		float distance;

		public override void Init(ECS _ecs)
		{
			base.Init(_ecs);
		}

		public override void LevelInit(Level level)
		{
			base.LevelInit(level);
			registerSys = ECS.Current.GetEntitySystem(EntitySystemType.EST_CreatureRegisterSystem) as CreatureRegisterSystem;
			chatSys = ECS.Current.GetEntitySystem(EntitySystemType.EST_ChatSystem) as ChatSystem;
		}

		public override EntitySystemType GetEntitySystemType()
		{
			return EntitySystemType.EST_KeepInDistanceSystem;
		}

		/// <summary>
		/// Example with 16 and 10: the span is 6, so distance 13 gives 3/6 = 0.5, 10 or less gives
		/// 0, and 16 or more gives 1. Equal ranges return 0 instead of dividing by zero.
		/// </summary>
		public float GetPlayerDistanceRatio()
		{
			float safeDistance = Mathf.Abs(distanceRange.FloatValue - warningRange.FloatValue);
			if (safeDistance == 0)
			{
				return safeDistance;
			}
			return Mathf.Clamp(distance - warningRange.FloatValue, 0, safeDistance) / safeDistance;
		}

		public float GetCurrentDistance()
		{
			return distance;
		}

		public override void Tick(int tickID)
		{
			// Stops when the current level turns keepDistance off; with no current level it
			// carries on.
			if (Level.CurLevel && !Level.CurLevel.keepDistance)
			{
				return;
			}
			SubLevelSystem subLevelSys = ECS.Current.GetEntitySystem(EntitySystemType.EST_SubLevelSystem) as SubLevelSystem;
			if (subLevelSys != null)
			{
				int sub_levelP1 = subLevelSys.GetCurrentSubLevelNo(PlayerControllerType.PLAYER_CONTROLLER_P1);
				int sub_levelP2 = subLevelSys.GetCurrentSubLevelNo(PlayerControllerType.PLAYER_CONTROLLER_P2);
				Creature p1 = registerSys.GetCreatureByControllerType(PlayerControllerType.PLAYER_CONTROLLER_P1);
				Creature p2 = registerSys.GetCreatureByControllerType(PlayerControllerType.PLAYER_CONTROLLER_P2);
				if (!p1 || !p2)
				{
					return;
				}
				CreatureStatus statusP1 = p1.creatureStatus;
				CreatureStatus statusP2 = p2.creatureStatus;
				if (statusP1.isDead || statusP2.isDead)
				{
					// Setting distance to 0 while a player is dead drops the ratio to 0.
					distance = 0;
					return;
				}
				Vector3 posP1 = (p1.core.coreRig.transform.position - p2.core.coreRig.transform.position);
				// Height is ignored, so a player directly above the other counts as close.
				posP1.y = 0;
				distance = posP1.magnitude;
				if (distance >= distanceRange.FloatValue && EntitySystem.gameAuthority)
				{
					Creature follower = null;
					Creature leader = null;
					if (sub_levelP1 < sub_levelP2)
					{
						follower = p1;
					}
					else if (sub_levelP2 < sub_levelP1)
					{
						follower = p2;
					}
					else
					{
						// On equal sub-levels, the tie-break takes the first active sub-level
						// whose highest number equals the shared one. If none matches, follower
						// stays null and nothing is moved.
						ECS.EntityComponentIterator iterator = ECS.Current.GetComponentIterator(EntityComponentType.ECT_SubLevel);
						while (iterator.MoveNext())
						{
							SubLevel subLevel = iterator.Current as SubLevel;
							if (subLevel.aoiActive && subLevel.GetMaxSubLv() == sub_levelP1)
							{
								Vector3 pos1 = (p1.core.coreRig.transform.position - subLevel.transform.position);
								Vector3 pos2 = (p2.core.coreRig.transform.position - subLevel.transform.position);
								pos1.y = 0;
								pos2.y = 0;
								float dis1 = pos1.magnitude;
								float dis2 = pos2.magnitude;
								follower = dis1 < dis2 ? p1 : p2;
								break;
							}
						}
					}
					// With follower null, leader becomes p1, but the check below then fails.
					leader = follower == p1 ? p2 : p1;
					if (follower && leader)
					{
						CreatureStatus sta = follower.creatureStatus;
						if (sta.isAlive)
						{
							// The target is the follower's position halfway back through its
							// history, raised 1.2 units. With 60 entries that is 30 entries back.
							int pastTickIdx = sta.positionHistory.Count / 2;
							// The leader is released from every joint and stopped so it arrives at
							// rest.
							leader.attach.DetachAllJoint();
							leader.localRagdoll.Velocity = Vector3.zero;
							leader.localRagdoll.AngularVelocity = Vector3.zero;
							Vector3 tPos = sta.positionHistory.PrevValue(pastTickIdx) + new Vector3(0, 1.2f, 0);
							Vector3 frontPosition = follower.core.coreRig.transform.position;
							Vector3 delta = tPos - frontPosition;
							delta.y = 0;
							int mask = LayerMask.GetMask("DynamicScene");
							// Casts along the horizontal offset against the DynamicScene layer. If
							// something lies in between, the target is pulled back to 2 units
							// short of the hit, on the follower's side.
							if (Physics.Raycast(follower.core.coreRig.transform.position, delta, out RaycastHit hitinfo, delta.magnitude,mask))
                            {
								tPos = hitinfo.point - delta.normalized * 2;
							}

							leader.TransformToPosition(tPos, Quaternion.identity);
							// The leader takes the lower of the two sub-level numbers.
							SubLevelSystem.UpdateCreatureSubLevel(leader, Mathf.Min(sub_levelP1, sub_levelP2));
							// Drops the leader's positions recorded before the jump.
							leader.creatureStatus.ClearHistoryPos();
							// Reset so the ratio reads 0 until the next measurement.
							distance = 0;
							chatSys.QueueMessage(MessageChatType.Unhappy, leader, 2.0f);
						}
					}
				}
			}
		}
	}
}
