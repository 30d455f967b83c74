/*
 * Every scareCD Update calls, checks every creature ragdoll's core position against the
 * LandingSpots under this object. It releases the flock child of any spot the ragdoll is close
 * enough to. Awake collects the spots once and starts the countdown.
 */
using UnityEngine;

namespace Biped
{
	public class FlockBirdsScare : global::Biped.AOIBehaviour
	{
		private global::Biped.LandingSpot[] spotList;
		private int nextScare;
		public int scareCD = 20;

		public void Awake()
		{
			spotList = GetComponentsInChildren<global::Biped.LandingSpot>();
			nextScare = scareCD;
		}

		public void Update()
		{
			// The counter is decremented before the check. With scareCD 20, the first scare
			// happens on the 20th Update, and the counter resets only after all ragdolls are
			// processed.
			nextScare--;
			ECS.EntityComponentIterator componentIterator = ECS.Current.GetComponentIterator(global::Biped.EntityComponentType.ECT_CreatureRagdoll);
			while (componentIterator.MoveNext())
			{
				global::Biped.CreatureRagdoll creatureRagdoll = componentIterator.Current as global::Biped.CreatureRagdoll;
				if (nextScare == 0)
				{
					DoScare(creatureRagdoll.corePart.position);
				}
			}
			if (nextScare == 0)
			{
				nextScare = scareCD;
			}
		}

		public void DoScare(Vector3 pos)
		{
			for (int i = 0; i < spotList.Length; i++)
			{
				// Releases when the spot has a landing child with a positive scareDis and the
				// ragdoll is closer than scareDis + scareDisDelta. For example, scareDis 3 and
				// delta 1 release a bird with a ragdoll 3.5 away.
				if ((bool)spotList[i].landingChild && spotList[i].landingChild.scareDis > 0f && !(Vector3.Distance(spotList[i].transform.position, pos) >= spotList[i].landingChild.scareDis + spotList[i].scareDisDelta))
				{
					spotList[i].ReleaseFlockChild();
				}
			}
		}
	}
}
