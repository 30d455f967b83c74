/*
 * Collects the DynamicAOI children once in Begin, marks their entities and AOI behaviours as
 * dynamic and switches them on, then on each AOIRefresh turns each tracker on or off. A tracker is
 * on when any of its tracked transforms is within its squared range of any target point. Refresh
 * does nothing before Begin has run. It recomputes on the first call, when the target count
 * changes, when the summed squared drift of the targets exceeds 5, or after more than 600 ticks.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Biped
{
	[EnsureGlobalComponent(GlobalComponentType.GCT_DynamicAOIMgr)]
	public class GlobalDynamicAOI : GlobalComponent
	{
		DynamicAOI[]			trackArr;
		bool 					aoiStarted = false;
		int						lastTick = 0;

		public void Begin()
		{
			trackArr = this.GetComponentsInChildren<DynamicAOI>();

			for( int i = 0; i < trackArr.Length; ++i )
			{
				trackArr[i].entity = trackArr[i].gameObject.GetComponentsInChildren<Entity>();
				trackArr[i].aoi = trackArr[i].gameObject.GetComponentsInChildren<AOIBehaviour>();

				for( int j = 0; j < trackArr[i].entity.Length; ++j)
				{
					trackArr[i].entity[j].dynamicAOI = true;
					trackArr[i].entity[j].AOIUpdate(true);
				}

				for( int j = 0; j < trackArr[i].aoi.Length; ++j )
				{
					trackArr[i].aoi[j].dynamicAOI = true;
					trackArr[i].aoi[j].UpdateAOI(true);
				}
			}

			aoiStarted = true;
		}

		public override GlobalComponentType ComponentType
	    {
		    get { return GlobalComponentType.GCT_DynamicAOIMgr; }
	    }

	    List<Vector3> prevTarget = new List<Vector3>();

	    bool NeedRefresh(List<Vector3> targetList)
	    {
	    	// Forces a refresh once more than 600 ticks have passed since the last one, even if
	    	// the targets have not moved.
	    	if( lastTick + 600 < TimeCounter.LastTick ) return true;

	    	if( targetList.Count != prevTarget.Count ) return true;

	    	float dist = 0f;

	    	for( int x = 0; x < targetList.Count; ++x ) dist += Vector3.SqrMagnitude(targetList[x] - prevTarget[x]);

	    	// Drift is summed over all targets: one target moved 2 units gives 4, which is not
	    	// above 5, while two targets moved 2 units each give 8 and trigger a refresh.
	    	return (dist > 5f);
	    }

		public void AOIRefresh(List<Vector3> targetList)
		{
			if ( !aoiStarted ) return;
			// An empty prevTarget means no refresh has run yet.
			if( prevTarget.Count == 0 || NeedRefresh(targetList) )
			{
				lastTick = TimeCounter.LastTick;

				prevTarget.Clear();

				for( int i = 0; i < targetList.Count; ++i ) prevTarget.Add(targetList[i]);
				
				for( int i = 0; i < trackArr.Length; ++i )
				{
					bool inRange = false;

					for( int j = 0; j < targetList.Count; ++j )
					{
						for( int k = 0; k < trackArr[i].TrackTransform.Count; ++k )
						{
							// Both sides are squared, so no square root is taken; one hit on any
							// target is enough and ends both loops.
							if( Vector3.SqrMagnitude(trackArr[i].TrackTransform[k].position - targetList[j]) < trackArr[i].sqrRange_ )
							{
								inRange = true;
								break;
							}
						}

						if(inRange) break;
					}

					trackArr[i].UpdateAOI(inRange);
				}
			}
		}
	}
}
