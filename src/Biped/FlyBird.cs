/*
 * An interactable bird that flies off once. DoInteract fires when called directly, or from
 * FixedUpdate as soon as the creature checker counts at least one creature. It plays a sound and
 * the fly animation, then hands the entity to the FlySceneManager to follow the named path. The
 * object deactivates when the path ends. The state field gates the cycle: 0 allows DoInteract, 1
 * allows DoReset.
 */
namespace Biped
{
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.SceneManagement;

	[RequireComponent(typeof(FlyPathObj))]
	public class FlyBird : SimpleInteraction
	{
		public string flyAnim = "Bird_fly";
		public string idleAnim = "bird_Idle";

		public string flyPath;

		public string strSound;

		private Entity entity;

		private Animator birdAnim;

		public CreatureCountChecker creatureChecker;

		public void Awake()
		{
			birdAnim = GetComponentInChildren<Animator>();
			entity = GetComponent<Entity>();
		}

		public void FixedUpdate()
		{
			// This can run on every physics step because DoInteract does nothing once state is 1.
			if (creatureChecker && creatureChecker.creatureCount > 0)
			{
				DoInteract();
			}
		}

		public override void DoInteract()
		{
			if (state == 0)
			{
				base.DoInteract();
				if (!string.IsNullOrEmpty(strSound))
				{
					MonoSingleton<SoundManager>.Instance.PlaySoundEffect(strSound, this.gameObject);
				}
				if (birdAnim != null && !string.IsNullOrEmpty(flyAnim))
				{
					birdAnim.Play(flyAnim);
				}
				if (!string.IsNullOrEmpty(flyPath))
				{
					FlySceneManager mgr = SimpleSingleton<FlySceneManager>.GetInstance();
					mgr.DoPathFly(entity, flyPath, null, EndFly);
				}
				state = 1;
			}
		}

		public override void DoReset()
		{
			if (state == 1)
			{
				base.DoReset();
				if (birdAnim != null && !string.IsNullOrEmpty(idleAnim))
				{
					birdAnim.Play(idleAnim);
				}
				// EndFly deactivates the object at the end of the path, so a reset has to turn it
				// back on.
				this.gameObject.SetActive(true);
				state = 0;
			}
		}

		private void EndFly(FlyPath path, FlyPathObj obj)
		{
			this.gameObject.SetActive(false);
		}
	}
}
