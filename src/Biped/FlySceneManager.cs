/*
 * Starts flights along named paths through the FlyPathManager entity system and attaches callbacks
 * to the flying entity's FlyPathObj component. DoPathFly and DoPathFlyTo differ only in the start
 * position and the flag they pass. Both add the caller's callbacks after the flight has started.
 * PlayFlyPathBornPosition handles a spawn entrance: it creates a carrier picked by the creature's
 * seat index and flies it along the matching path. It then chains FlyInStartCallBack,
 * FlyInEndCallBack and LeaveFlyEndCallBack, which connect the creature, detach it, and send the
 * carrier along the leave path.
 */
using Biped;
using UnityEngine;
using UnityEngine.Events;

namespace Biped
{
public class FlySceneManager : SimpleSingleton<FlySceneManager>
{
	/// <summary>
	/// Resources folder prefix; joined with an arrConnectorName entry to build the carrier prefab
	/// path.
	/// </summary>
	private const string FLY_PATH_OBJ = "Prefab/FlyPath/";
	/// <summary>
	/// Path name flown by the carrier after it has dropped off the creature.
	/// </summary>
	private const string FLY_LEAVE_PATH = "LeavePath";
	private const string FLY_CARRY_OBJ = "CarryFlyObj";
	/// <summary>
	/// Parallel arrays indexed by the wrapped seat index: index 0 pairs FlyPath01 with
	/// CarryFlyObj01. Every index that the modulo by bornPoint count can produce needs an entry in
	/// both arrays.
	/// </summary>
	string[] arrFlyPathName = new string[] { "FlyPath01","FlyPath02"};
	string[] arrConnectorName = new string[] { "CarryFlyObj01", "CarryFlyObj02" };

	public override void Init()
	{
		base.Init();
	}

	/// <summary>
	/// Flies the entity from its current transform position and passes false as the flag. A null or
	/// empty path name starts nothing and adds no callbacks. The callbacks stay subscribed until
	/// removed, so a handler meant to run once must unsubscribe itself.
	/// </summary>
	public void DoPathFly( Entity flyentity, string strFlyPath, UnityAction<FlyPath, FlyPathObj> startCb, UnityAction<FlyPath, FlyPathObj> endCb )
	{
		FlyPathManager flyPathSys = ECS.Current.GetEntitySystem(EntitySystemType.EST_FlyPathSystem) as FlyPathManager;

		if( !string.IsNullOrEmpty(strFlyPath) )
		{
			flyPathSys.DoPathFly(flyentity, strFlyPath,flyentity.gameObject.transform.position, false);
			FlyPathObj flyObj = ECS.Current.GetEntityComponent(flyentity.entityID, EntityComponentType.ECT_FlyPathObj) as FlyPathObj;
			if(startCb!=null)
				flyObj.pathStartCallBack_ += startCb;
			if (endCb != null)
				flyObj.pathEndCallBack_+= endCb;
		}
	}

	/// <summary>
	/// Same as DoPathFly, but starts from the given position and passes true as the flag.
	/// </summary>
	public void DoPathFlyTo(Entity flyentity, Vector3 positon, string strFlyPath, UnityAction<FlyPath, FlyPathObj> startCb, UnityAction<FlyPath, FlyPathObj> endCb)
	{
		FlyPathManager flyPathSys = ECS.Current.GetEntitySystem(EntitySystemType.EST_FlyPathSystem) as FlyPathManager;

		if (!string.IsNullOrEmpty(strFlyPath))
		{
			flyPathSys.DoPathFly(flyentity, strFlyPath, positon, true);
			FlyPathObj flyObj = ECS.Current.GetEntityComponent(flyentity.entityID, EntityComponentType.ECT_FlyPathObj) as FlyPathObj;
			if (startCb != null)
				flyObj.pathStartCallBack_ += startCb;
			if (endCb != null)
				flyObj.pathEndCallBack_ += endCb;
		}
	}

	//飞行登场
	public void PlayFlyPathBornPosition(GameObject objAttached, string strFlyPath, string strCarryFlyObj)
	{
		Creature creature = objAttached.GetComponent<Creature>();
		FlyPathManager flyPathSys = ECS.Current.GetEntitySystem(EntitySystemType.EST_FlyPathSystem) as FlyPathManager;
		// Needs game authority, non-empty names and a Creature on the object. The two names are
		// only tested for emptiness; the path and carrier actually used come from the arrays by
		// seat index.
		if (!strFlyPath.Equals("") && !strCarryFlyObj.Equals("") && creature != null && Game.hasAuthority)
		{
			int posIdx = GameRoomInfo.Instance.GetCreaturePosIndex(creature.creatureIdx);
			Entity entity = objAttached.GetComponent<Entity>();
			if (posIdx >= 0 && entity != null)
			{
				// Wraps the seat index onto the born points. Example: seat 3 with 2 born points
				// gives 1, which selects bornPoint[1], CarryFlyObj02 and FlyPath02.
				posIdx %= Level.CurLevel.bornPoint.Count;
				Logger.LogInfo(string.Format("PlayFlyPath prefab count = {0}, bornPosition.count = {1}", Level.CurLevel.playerPrefab.Count, Level.CurLevel.bornPoint.Count));
				Vector3 bornPosition = Level.CurLevel.bornPoint[posIdx].position;
				
				Entity flyobjentity = EntitySpawnSystem.CreateEntity( Resources.Load<GameObject>( FLY_PATH_OBJ + arrConnectorName[posIdx]));
				FlyPathObj flyObj = flyobjentity.GetEntityComponent(EntityComponentType.ECT_FlyPathObj) as FlyPathObj;
				// The creature is stored on the carrier's FlyConnector, the same component the
				// start and end callbacks use to connect and disconnect it.
				flyObj.GetComponent<FlyConnector>().attachObjCreature = creature;
				flyPathSys.DoPathFly(flyobjentity, arrFlyPathName[posIdx], bornPosition, true);
				flyObj.pathStartCallBack_ += FlyInStartCallBack;
				flyObj.pathEndCallBack_ += FlyInEndCallBack;
			}
		}
	}

	/// <summary>
	/// Unsubscribes first so later flights of this carrier do not connect again.
	/// </summary>
	public void FlyInStartCallBack(FlyPath path, FlyPathObj obj)
	{
		obj.pathStartCallBack_ -= FlyInStartCallBack;
		FlyConnector connector = obj.gameObject.GetComponent<FlyConnector>();
		connector.FlyConnectObj();
	}

	/// <summary>
	/// Unsubscribes, then detaches the creature. The leave path starts from the finished path's
	/// transform position with the flag false.
	/// </summary>
	public void FlyInEndCallBack(FlyPath path, FlyPathObj obj)
	{
		obj.pathEndCallBack_ -= FlyInEndCallBack;
		FlyConnector connector = obj.gameObject.GetComponent<FlyConnector>();
		connector.FlyDisConnectedObj();

		//LeavePath
		FlyPathManager flyPathSys = ECS.Current.GetEntitySystem(EntitySystemType.EST_FlyPathSystem) as FlyPathManager;
		Entity flyEntity = obj.gameObject.GetComponent<Entity>();
		flyPathSys.DoPathFly(flyEntity, FLY_LEAVE_PATH,path.transform.position, false);
		// Added after this handler removed itself, so the next path end on this carrier reaches
		// the leave handler instead of this one.
		obj.pathEndCallBack_ +=LeaveFlyEndCallBack;
	}

	//离开完成
	public void LeaveFlyEndCallBack(FlyPath endPath,FlyPathObj obj)
	{
		// Unsubscribes so later path ends of this carrier no longer reach this handler.
		obj.pathEndCallBack_ -= LeaveFlyEndCallBack;
		ECS.Current.GetEntity(obj.entityID);
	}
}
}
