/*
 * Fades materials and plays energy-up sounds in step with a DelaySwitch's inner switch. A
 * FloatTimer lasting delayFrame sixtieths of a second (90 frames gives 1.5 s) runs forward while
 * this animation counts as on and backward while off. Its ratio, remapped by each MaterialSelect
 * window and curve, is written to _AlphaRef on every sub-renderer. When the inner switch is a
 * SwitchGroup, member animations take this one as parent and turn off only once the parent has
 * fully faded. Start must run before Update, because it resolves the components, sub-renderers and
 * property block.
 */
using UnityEngine;

namespace Biped
{
    [RequireComponent(typeof(DelaySwitch))]
    public class DelaySwitchAnimation : AOIBehaviour
    {
        public string playEnergyUpEvent = "Play_HUD_Stone_Energy_Up";
        public string stopEnergyUpEvent = "Stop_HUD_Stone_Energy_Up";

        private DelaySwitch delaySwitch;

        private SwitchGroup groupSwitch;

        private DelaySwitchAnimation parent;

        private FloatTimer alphaTimer;

        public MaterialSelect[] matSelects;

        private MaterialPropertyBlock propertyBlock;

        private bool isOn;
        /// <summary>
        /// True once the switch is off and the fade has run back to 0. Group members wait on their
        /// parent's value before turning off.
        /// </summary>
        private bool allOff
        {
            get
            {
                return !delaySwitch.delaySwitch.IsOn && alphaTimer.Ratio <= 0.0f;
            }
        }
        private static int AlphaRefNameId = Shader.PropertyToID("_AlphaRef");

        /// <summary>
        /// Set when the application quits, so OnDisable skips the stop sound during shutdown.
        /// </summary>
        private bool quitting = false;
        void Start()
        {
            delaySwitch = GetComponent<DelaySwitch>();
            groupSwitch = delaySwitch.delaySwitch as SwitchGroup;
            if (groupSwitch != null)
            {
                for (int i = 0; i < groupSwitch.switchList.Count; i++)
                {
                    // Each group member that has this component is linked back here. Its turn-off
                    // then waits for this group's fade.
                    DelaySwitchAnimation memberAnimation = groupSwitch.switchList[i].GetComponent<DelaySwitchAnimation>();
                    if (memberAnimation != null)
                        memberAnimation.parent = this;
                }
            }

            alphaTimer.Reset(delaySwitch.delayFrame * TimeUtil.ONE_DIVIDED_BY_SIXTY);

            if (matSelects != null)
            {
                for (int i = 0; i < matSelects.Length; ++i)
                {
                    // Caches all mesh renderers under each select's root once. Renderers added
                    // later are not faded.
                    matSelects[i].subRenderers = matSelects[i].meshRenderer.GetComponentsInChildren<MeshRenderer>();
                }
            }

            propertyBlock = new MaterialPropertyBlock();
        }
        void OnApplicationQuit()
        {
            quitting = true;
        }

        void OnDisable()
        {
            if (quitting) return;
            if (MonoSingleton<SoundManager>.Instance != null)
                MonoSingleton<SoundManager>.Instance.PlaySoundEffect(stopEnergyUpEvent, this.gameObject);
        }

        void Update()
        {
            
            bool oldOn = isOn;

            // Turning on is followed at once. Turning off is followed at once without a parent,
            // but a member with a parent holds on until the parent reports allOff.
            if(delaySwitch.delaySwitch.IsOn != isOn)
            {
                if (!delaySwitch.delaySwitch.IsOn)
                {
                    if(parent != null)
                    {
                        if(parent.allOff)
                        {
                            isOn = delaySwitch.delaySwitch.IsOn;
                            alphaTimer.Seek(alphaTimer.RemainTime);
                        }
                    }
                    else
                    {
                        isOn = delaySwitch.delaySwitch.IsOn;
                        alphaTimer.Seek(alphaTimer.RemainTime);
                    }
                }
                else
                {
                    isOn = delaySwitch.delaySwitch.IsOn;
                    alphaTimer.Seek(alphaTimer.RemainTime);
                }

                // Sounds fire only when isOn actually changed, so a member held on by its parent
                // stays silent.
                if (isOn != oldOn)
                {
                    if (isOn)
                    {
                        MonoSingleton<SoundManager>.Instance.PlaySoundEffect(playEnergyUpEvent, this.gameObject);
                    }
                    else
                    {
                        MonoSingleton<SoundManager>.Instance.PlaySoundEffect(stopEnergyUpEvent, this.gameObject);
                    }
                }
            }

            // The timer advances with frame time while on and rewinds while off, so an interrupted
            // fade reverses from where it stands.
            alphaTimer.Tick(Time.deltaTime * (isOn ? 1.0f: -1.0f));

            // A stop event is also sent on the frame the timer reports JustFinish.
            if(alphaTimer.JustFinish)
            {
                MonoSingleton<SoundManager>.Instance.PlaySoundEffect(stopEnergyUpEvent, this.gameObject);

            }

            if(matSelects != null)
            {
                for(int i = 0; i < matSelects.Length; ++i)
                {
                    MaterialSelect select = matSelects[i];
                    float min = select.startRatio;
                    float max = select.endRatio;

                    // Maps the timer ratio into the select's window. With startRatio 0.2 and
                    // endRatio 0.6, a timer ratio of 0.4 gives (0.4 - 0.2) / 0.4 = 0.5, and ratios
                    // outside the window give 0 or 1. startRatio and endRatio must differ.
                    float ratio = (Mathf.Clamp(alphaTimer.Ratio, min, max) - min) / (max - min);

                    var curve = select.alphaMaskCurve;
                    // One property block is reused, set to each select's curve value just before
                    // that select's renderers receive it.
                    propertyBlock.SetFloat(AlphaRefNameId, curve.Evaluate(ratio));
                    for (int j = 0; j < select.subRenderers.Length; ++j)
                        select.subRenderers[j].SetPropertyBlock(propertyBlock);
                }
            }

        }
    }
}
