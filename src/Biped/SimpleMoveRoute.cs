/*
 * Holds a route's ordered segment list, how the route continues at its ends (structureType) and
 * where motion pauses (motionType), all read by SimpleMoveObject.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
	public class SimpleMoveRoute : MonoBehaviour
	{
		public SimpleMoveRouteStructureType structureType = SimpleMoveRouteStructureType.ONEWAY;
		public SimpleMoveRouteMotionType motionType = SimpleMoveRouteMotionType.PERCYCLE;
		public List<SimpleMoveRouteSegment> segmentList = new List<SimpleMoveRouteSegment>();		

	}
}
