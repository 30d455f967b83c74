/*
 * Spinning collectible star. The first player creature whose collider enters or stays in its
 * trigger marks it taken. After that, each physics step scales size and spin by curves sampled at
 * the shrink progress. The first taken step spawns an effect and vibrates the taker, and once
 * shrinkFrame has passed, the renderers are hidden and updates stop.
 */
using System;
using UnityEngine;

public class Star : MonoBehaviour
{
    public int starScore = 1;
    public float baseScale = 1f;
    public float baseRotateSpeedY;
    public float chasePositionLerp = .5f;
    public float chasePositionGap = .1f;

    public AnimationCurve shrinkScaleMultiplier = new AnimationCurve();
    public AnimationCurve shrinkRotateSpeedYMultiplier = new AnimationCurve();

    public float volume = .4f;
    public int shrinkFrame = 8;

    public GameObject onTakenEffectPrefab = null;

    public bool takenTag = false;
    [NonSerialized]
    public int takenFrameRuntime = 0;
    [NonSerialized]
    public Biped.Creature takenCreature = null;
    [NonSerialized]
    public Transform takenCreatureCoreTrans = null;
    [NonSerialized]
    public bool isVisible = true;

    void Start()
    {
    }

    void FixedUpdate()
    {
        EffectFixedUpdate();
    }

    void EffectFixedUpdate()
    {
        // A hidden star neither spins nor counts frames.
        if (!isVisible) return;

        var rotateSpeedY = baseRotateSpeedY;
        var scale = baseScale;

        //收缩动画
        if (takenTag)
        {
            // With shrinkFrame 8, frame 4 samples both curves at 0.5.
            var process = Mathf.Clamp01((float)takenFrameRuntime / shrinkFrame);
            rotateSpeedY *= shrinkRotateSpeedYMultiplier.Evaluate(process);
            scale *= shrinkScaleMultiplier.Evaluate(process);
            transform.localScale = Vector3.one * scale;
        }

        transform.localEulerAngles += Vector3.up * rotateSpeedY * Time.fixedDeltaTime;
        if (takenTag)
        {
            //第一帧
            if (takenFrameRuntime == 0)
            {
                //产生吃到的特效
                if (onTakenEffectPrefab)
                {
                    Instantiate(onTakenEffectPrefab, transform.position, Quaternion.identity);
                }

                takenCreature.vibration.Vibrate(0, 0, 8, 0.8f, Biped.VibrationPriority.MEDIUM);
            }

            takenFrameRuntime++;
            // The counter reaches 9 after the step evaluated at frame 8, so with shrinkFrame 8 the
            // shrink covers nine steps before the star hides.
            if (takenFrameRuntime > shrinkFrame)
            {
                SetVisible(false);
            }
        }
    }

    void OnTriggerEnter(Collider c)
    {
        TriggerFixedUpdate(c);
    }

    /// <summary>
    /// Stay is handled as well, so a player already inside the trigger can still take the star.
    /// </summary>
    void OnTriggerStay(Collider c)
    {
        TriggerFixedUpdate(c);
    }

    void SetVisible(bool visible)
    {
        isVisible = visible;
        Renderer[] rs = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in rs)
        {
            r.enabled = visible;
        }
    }

    void TriggerFixedUpdate(Collider c)
    {
        // Only the first taker counts.
        if (takenTag) return;

        var cs = c.GetComponentInParent<Biped.Creature>();
        if (cs && cs.IsPlayer)
        {
            takenTag = true;
            takenCreature = cs;
            takenCreatureCoreTrans = cs.localRagdoll.GetPart(0).rigidbody.transform;
        }
    }

    /// <summary>
    /// 判断吃到的是是否是本地玩家的星星
    /// </summary>
    /// <returns></returns>
    public bool IsLocalEatStar()
    {
        // Valid only after a player has taken the star; before that, takenCreature is null.
        return takenCreature.IsLocalPlayer;
    }
}
