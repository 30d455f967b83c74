/*
 * Plays pull start and stop sounds on the creature that drives an IProgress component on the same
 * GameObject. Every caculFrame frames it samples the progress. A change while the provider is not
 * finished counts as pulling, and no change or a finished provider counts as not pulling. The
 * edges between the two trigger StartPull and StopPull.
 */
using UnityEngine;

namespace Biped
{
    public class CreaturePullSoundEffect : MonoBehaviour
    {
        private IProgress progressProvider;
        private bool inPull;
        private int frame;
        private float progress;
        private Creature pullCreature;
        public int caculFrame = 4;

        public void Awake()
        {
            progressProvider = GetComponent<IProgress>();
        }

        private void StopPull()
        {
            if (pullCreature)
            {
                var landSoundEffect = pullCreature.GetCreatureComponent(CreatureComponentType.CCT_LandSoundEffect) as CreatureLandSoundEffect;
                if (landSoundEffect)
                {
                    landSoundEffect.PlaySoundEffectManual(landSoundEffect.materialSwitch_pull_stop);
                }
            }
        }

        private void StartPull()
        {
            if (pullCreature)
            {
                var landSoundEffect = pullCreature.GetCreatureComponent(CreatureComponentType.CCT_LandSoundEffect) as CreatureLandSoundEffect;
                if (landSoundEffect)
                {
                    landSoundEffect.PlaySoundEffectManual(landSoundEffect.materialSwitch_pull);
                }
            }
        }

        private void Update()
        {
            if (progressProvider != null)
            {
                frame++;
                // Sampled only on every caculFrame-th frame, for example frames 4, 8 and 12 with
                // the default of 4; caculFrame must be non-zero because it is the modulus.
                if (frame % caculFrame == 0)
                {
                    if (progress != progressProvider.GetProgress() && !progressProvider.IsFinished())
                    {
                        progress = progressProvider.GetProgress();
                        if (!inPull)
                        {
                            // On entering a pull the creature is looked up by the provider's id;
                            // if it differs from the previous one, the old creature first gets its
                            // stop sound.
                            var targetCreature = ECS.Current.GetEntityComponent(new EntityID(progressProvider.GetCreatureID()), EntityComponentType.ECT_Creature) as Creature;
                            if (targetCreature != pullCreature)
                            {
                                StopPull();
                                pullCreature = targetCreature;
                            }
                            StartPull();
                        }
                        inPull = true;
                    }
                    else
                    {
                        // The stop sound plays once per pull, on the edge from pulling to not
                        // pulling.
                        if (inPull)
                        {
                            StopPull();
                        }
                        inPull = false;
                    }
                }
            }
        }
    }
}
