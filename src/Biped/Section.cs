/*
 * Groups the entities, SectionObj and AOIBehaviour children under one GameObject so they can be
 * switched on or off together. RegisterEntity scans the children, tags eligible ones with
 * sectionIndex, and gives SectionObj and AOIBehaviour members IDs from a counter shared by every
 * section. RegisterMe adds single entities later. UpdateActive pushes the active flag to every
 * registered member, and EnablePhysics toggles the non-kinematic rigidbodies that FindRigidBodies
 * gathered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
	public class Section : MonoBehaviour
	{
		public List<int> subLevelList = new List<int>();

		[ReadOnly]
		public int sectionIndex = -1;

		[ReadOnly]
		public HashSet<Entity> entityList = new HashSet<Entity>();

		[ReadOnly]
		public Dictionary<int, SectionObj> sectionObj = new Dictionary<int, SectionObj>();

		[ReadOnly]
		public Dictionary<int, AOIBehaviour> aoiObj = new Dictionary<int, AOIBehaviour>();

		[ReadOnly]
		public bool isActive = false;

		bool isInit = false;

		[SerializeField]
		List<Rigidbody> m_AllRigidBodies = new List<Rigidbody>();
		const string BARREL = "Barrel_Broken";

		[Header("Skip control of Section UpdateActive in OpenSection")]
		public bool skipUpdateActive = false;
		public bool manualControlActive = false;

		/// <summary>
		/// Static, so IDs keep rising across all sections; starting at 1 keeps them apart from the
		/// -1 default.
		/// </summary>
		static int nextObjID = 1;

		public void UpdateActive(bool flag)
		{
			if(manualControlActive){
				return;
			}
			// Pushes the flag when it changes or on the first call; with no entities isInit is
			// cleared again, so the next call pushes even for the same flag.
			if( isActive != flag || isInit == false )
			{
				isActive = flag;
				isInit = true;
				if (entityList.Count <= 0) {
					isInit = false;
				}
				foreach( Entity ent in entityList ) ent.AOIUpdate(flag);
				foreach( var sobj in sectionObj ) sobj.Value.UpdateAOI(flag);
				foreach( var aoi in aoiObj ) aoi.Value.UpdateAOI(flag);
			}
		}

		public void FindRigidBodies()
		{
			foreach( Rigidbody rb in this.transform.GetComponentsInChildren<Rigidbody>())
			{
				// Only bodies that start out non-kinematic are recorded, so EnablePhysics(false)
				// followed by EnablePhysics(true) restores just those.
				if( rb.isKinematic ) continue;

				if( rb.transform.parent.name.StartsWith(BARREL) ) continue;

				m_AllRigidBodies.Add(rb);
			}
		}

		public void EnablePhysics(bool state)
		{
			foreach( Rigidbody rb in m_AllRigidBodies )
			{
				// Skips bodies destroyed since FindRigidBodies ran.
				if( rb == null ) continue;

				rb.isKinematic = !state;
			}
		}

		public void RemoveEntity(Entity en)
		{
			entityList.Remove(en);
		}

		public void RegisterMe(Entity entity)
		{
			if( entityList.Contains(entity) )
			{
				return;
			}

			// Dynamic entities belong to GlobalDynamicAOI and never join a section.
			if( entity.aoiFlag && !entity.dynamicAOI )
			{
				entity.aoiSection = sectionIndex;
				entity.aoiActive = true;
				entityList.Add(entity);
			}		
		}

		public void RegisterEntity()
		{
			Entity[] ents = this.GetComponentsInChildren<Entity>();

			for( int i = 0; i < ents.Length; ++i )
			{
				if ( ents[i].aoiFlag && !ents[i].dynamicAOI )
				{
					ents[i].aoiSection = sectionIndex;
					ents[i].aoiActive = true;
					entityList.Add(ents[i]);
				}
			}

			SectionObj[] sObj = this.GetComponentsInChildren<SectionObj>();

			for( int i = 0; i < sObj.Length; ++i )
			{
				sObj[i].aoiSection = sectionIndex;
				sObj[i].uniqueID = nextObjID++;
				// Keys come from the shared counter, so Add does not meet an existing key.
				sectionObj.Add(sObj[i].uniqueID, sObj[i]);
			}

			AOIBehaviour[] aObj = this.GetComponentsInChildren<AOIBehaviour>();

			for( int i = 0; i < aObj.Length; ++i )
			{
				if( aObj[i].AOIFlag && !aObj[i].dynamicAOI )
				{
					aObj[i].sectionIndex = sectionIndex;
					aObj[i].uniqueID = nextObjID++;
					aObj[i].AOIActive = true;
					aoiObj.Add(aObj[i].uniqueID, aObj[i]);
				}
			}
		}
	}
}
