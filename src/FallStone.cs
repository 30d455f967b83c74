/*
 * Falling-stone interaction. DoInteract starts it, either when called directly or on any tick
 * where the checker counts a creature. It then plays the effect and start sound and sets state to
 * 1. Tick counts down fallFrame ticks, then plays the end sound and stops the effect. DoReset
 * returns the stone to state 0.
 */
using UnityEngine;
using Biped;

public class FallStone : SimpleInteraction
{
    public ParticleSystem triggerFx;
    public string startSound;
    public string endSound;
    public CreatureCountChecker checker;

    public int fallFrame;

    /// <summary>
    /// Ticks left until the fall ends; zero means no countdown is running.
    /// </summary>
    private int leftFallFrame = 0;

    public void Awake()
    {
        if (triggerFx == null)
        {
            triggerFx = GetComponent<ParticleSystem>();
        }
        if (triggerFx != null)
        {
            triggerFx.Stop();
        }
    }

    public override void Tick(int tickID)
    {
        if (checker)
        {
            // This fires on every tick a creature is present, but the state check in DoInteract
            // limits the start effects to the first call.
            if(checker.creatureCount > 0)
            {
                DoInteract();
            }
        }

        // With fallFrame 3, the end sound plays on the third tick after triggering; fallFrame 0
        // never plays it.
        if (state == 1 && fallFrame > 0 && leftFallFrame > 0)
        {
            leftFallFrame--;
            if(leftFallFrame == 0)
            {
                if(!string.IsNullOrEmpty(endSound))
                    MonoSingleton<SoundManager>.Instance.PlaySoundEffect(endSound, gameObject);
                if (triggerFx != null)
                {
                    triggerFx.Stop();
                }
            }
        }
    }

    public override void DoInteract()
    {
        base.DoInteract();
        if (state == 0)
        {
            // The countdown is armed before state changes, so the next Tick starts counting.
            leftFallFrame = fallFrame;

            //producing effect
            if (triggerFx)
            {
                triggerFx.Play();
            }
            
            if (!string.IsNullOrEmpty(startSound))
                MonoSingleton<SoundManager>.Instance.PlaySoundEffect(startSound, gameObject);

            state = 1;
        }
    }

    public override void DoReset()
    {
        base.DoReset();
        if (state == 1)
        {
            if (triggerFx)
            {
                triggerFx.Stop();
            }
            state = 0;
            leftFallFrame = 0;
        }
    }
}
