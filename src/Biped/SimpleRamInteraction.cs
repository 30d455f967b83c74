/*
 * Fires onRam when a body hits hard enough. Each frame it looks at the contacts the
 * CollisionCollector holds and tests the other body's mass times its relative speed against
 * requireMV, with a cooldown of triggerCD ticks.
 */
namespace Biped
{
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.SceneManagement;

	public class SimpleRamInteraction : MonoBehaviour
	{
		public EventSequence onRam;

		public CollisionCollector collision;

		private int lastTrigger;

		public int triggerCD;

		public float requireMV;

		public void Update()
		{
			foreach (KeyValuePair<Collider, List<CollisionInfo>> kv in collision.collisionInfoDict)
			{
				foreach (CollisionInfo info in kv.Value)
				{
					Rigidbody rb = kv.Key.GetComponent<Rigidbody>();
					// Example: mass 2 at relative speed 3 gives 6, which fires when requireMV is
					// 5.
					if (rb != null && rb.mass * info.relativeVelocity.magnitude > requireMV)
					{
						// With triggerCD at 10 and lastTrigger at 100, it fires again only once
						// LastTick passes 110. A triggerCD of 0 turns the cooldown off.
						if (triggerCD == 0 || triggerCD + lastTrigger < TimeCounter.LastTick)
						{
							lastTrigger = TimeCounter.LastTick;
							onRam.Do();
						}
						// Only the first qualifying contact of each collider is used, but later
						// colliders are still checked.
						break;
					}
				}
			}
		}
	}
}
