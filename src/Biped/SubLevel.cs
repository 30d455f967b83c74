/*
 * Acts as a trigger volume on an entity that tracks which sub-level each player is in. Each
 * SubLevelData ties one face of the volume to a sub-level number. Init caches the collectors of
 * each listed switch in parallel lists. On enter or exit, it acts only on the authority and only
 * for a player's core rigidbody collider. It then raycasts to find which face was crossed and
 * tells SubLevelSystem the matching sub-level when that differs from the creature's current one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
	[System.Serializable]
	public class SubLevelData
	{
		public Switch subLvSwitch;
		public List<Switch> listSubLevelSwitch = new List<Switch>();
		public HitDirection dirSubLvSurface;
		public int subLvNo;

		/// <summary>
		/// Runtime caches filled by Init and left out of serialization.
		/// </summary>
		[NonSerialized]
		public List<TriggerCollector> trList = new List<TriggerCollector>();

		[NonSerialized]
		public List<CollisionCollector> ccList = new List<CollisionCollector>();
	}

	[RequireComponent(typeof(Collider))]
	[BipedGizmo(typeof(SubLevel), 0.5f, 1.0f, 0.8f, "CheckError")]
	public class SubLevel : EntityLogicComponent
	{
		public override EntityComponentType ComponentType
		{
			get{ return EntityComponentType.ECT_SubLevel;}
		}

		public List<SubLevelData> listSubLv = new List<SubLevelData>();
	
		public override void Init(EntityID id, int tickID)
	    {
	    	base.Init(id, tickID);

			// Index j in trList and ccList matches index j in listSubLevelSwitch; a missing switch
			// gets nulls in both so the indices stay aligned.
			for( int i=0; i<listSubLv.Count; i++)
			{
				for ( int j= 0; j < listSubLv[i].listSubLevelSwitch.Count; j++)
				{
					if( listSubLv[i].listSubLevelSwitch[j])
					{	
						listSubLv[i].trList.Add(listSubLv[i].listSubLevelSwitch[j].GetComponent<TriggerCollector>());
						listSubLv[i].ccList.Add(listSubLv[i].listSubLevelSwitch[j].GetComponent<CollisionCollector>());
					}
					else
					{	
						listSubLv[i].trList.Add(null);	
						listSubLv[i].ccList.Add(null);
					}
				}
			}
	    }

		public override void Tick(int tickID)
		{

		}
	
		/*--------------player subLevel no. Enter/Exit switch (Box) -----------*/
		void OnTriggerEnter(Collider other)
		{	
			if(!gameAuthority) return;
			HandleSubLevel(other, true);
		}

		void OnTriggerExit(Collider other)
		{
			if(!gameAuthority) return;
			HandleSubLevel(other, false);
		}

		void HandleSubLevel(Collider other,bool bIn)
		{
			Creature cr;
			if(PhysicsGlobalContext.Instance.ColliderCreatureMap.TryGetValue(other, out cr))
			{	
				// Every body part maps to the creature, but only the core part's collider counts,
				// so each crossing is handled once rather than once per part.
				if(cr.IsPlayer == false || cr.ragdoll.corePart.rigidbody.gameObject != other.gameObject) return;
				
				int nSubLevelNo=-1;
				HitDirection dirSurface = ReturnDirection(other.gameObject,gameObject);
				// The first entry whose face matches wins; if none match, or no face was found,
				// nSubLevelNo stays -1 and nothing changes.
				for( int i=0; i<listSubLv.Count ; i++)
				{	
					if(listSubLv[i].dirSubLvSurface == dirSurface)
					{	
						nSubLevelNo = listSubLv[i].subLvNo;
						break;
					}
				}
				SubLevelSystem subLvSys = (SubLevelSystem)ECS.Current.GetEntitySystem(EntitySystemType.EST_SubLevelSystem);
				Logger.LogDebug($"======sublevel {nSubLevelNo} hit {other.gameObject.name} surface {dirSurface}", null);

				int nPreSubLevelNo = subLvSys.GetCreatureCurrentSubLevelNo(cr);
				// Re-entering the sub-level the creature is already in is ignored.
				if(nSubLevelNo >= 0 && nPreSubLevelNo != nSubLevelNo)
				{
					subLvSys.SetCreatureLevelNo(cr,nSubLevelNo,bIn);
				}							
			}
		}

		public int GetMinSubLv()
		{
			// With an empty list this returns int.MaxValue, and GetMaxSubLv returns int.MinValue.
			int minSubLv = int.MaxValue;
			for(int i=0; i< listSubLv.Count; ++i)
			{
				if( listSubLv[i].subLvNo < minSubLv)
				{
					minSubLv = listSubLv[i].subLvNo;
				}
			}
			return minSubLv;
		}

		public int GetMaxSubLv()
		{
			int maxSubLv = int.MinValue;
			for(int i=0; i< listSubLv.Count; ++i)
			{
				if( listSubLv[i].subLvNo > maxSubLv)
				{
					maxSubLv = listSubLv[i].subLvNo;
				}
			}
			return maxSubLv;
		}
		
		HitDirection ReturnDirection(GameObject objCreature,GameObject objSubLevel)
		{

			HitDirection dirSurface = HitDirection.HIT_DIRECTION_NONE;

			// The ray starts two offsets behind the creature and runs three offsets long, so it
			// ends at the volume's centre: creature at 0 and volume at 10 give a ray from -20 to
			// 10.
			Vector3 vRayHit = (objSubLevel.transform.position - objCreature.transform.position);
			Vector3 vSubCreatureNormal = vRayHit.normalized;
			Ray ray = new Ray();
			ray.origin = objCreature.transform.position - (vRayHit*2);
			ray.direction =  vSubCreatureNormal;
			Debug.DrawRay (ray.origin, vRayHit*3);
			// Only colliders on the SubLevel layer can be hit.
			int nLayerBit = 1<<LayerMask.NameToLayer("SubLevel");
			
			RaycastHit [] hitInfos = Physics.RaycastAll(ray,vRayHit.magnitude*3,nLayerBit);
			if(hitInfos.Length == 0)
				return dirSurface;
			RaycastHit hitInfo;
			for(int i=0; i< hitInfos.Length;i++)
			{
				hitInfo = hitInfos[i];
				// Takes the first hit that belongs to this volume and ignores other SubLevel
				// colliders.
				if(hitInfo.collider != null && hitInfo.collider.gameObject == objSubLevel)
				{
					Vector3 vHitInfoSurfaceNormal = hitInfo.normal;

					// The normal is matched against the volume's six axis directions with Unity's
					// near-equality ==; a normal that matches none leaves HIT_DIRECTION_NONE.
					if ( vHitInfoSurfaceNormal == hitInfo.transform.up )
					{
						dirSurface = HitDirection.HIT_DIRECTION_TOP;
					};
					if ( vHitInfoSurfaceNormal == -hitInfo.transform.up )
					{
						dirSurface = HitDirection.HIT_DIRECTION_BOTTOM;
					};
					if ( vHitInfoSurfaceNormal == hitInfo.transform.forward )
					{
						dirSurface = HitDirection.HIT_DIRECTION_FORWARD;
					};
					if ( vHitInfoSurfaceNormal == -hitInfo.transform.forward )
					{
						dirSurface = HitDirection.HIT_DIRECTION_BACK;
					};
					if ( vHitInfoSurfaceNormal == hitInfo.transform.right )
					{
						dirSurface = HitDirection.HIT_DIRECTION_RIGHT;
					};
					if ( vHitInfoSurfaceNormal == -hitInfo.transform.right )
					{
						dirSurface = HitDirection.HIT_DIRECTION_LEFT;
					};
					Logger.LogDebug($"RayHit obj collider name = {hitInfo.collider.gameObject.name}, RayHit TranObj name = {hitInfo.transform.gameObject.name}, surface normal = {hitInfo.normal}", null);
					break;
				}
			}
			return dirSurface;
		}

		public static bool CheckError(MonoBehaviour mono)
		{
			// Reports no error for any component.
			return false;
		}
	}
}
