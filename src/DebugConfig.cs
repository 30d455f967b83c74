/*
 * Singleton component holding inspector-editable switches and tuning values for network sync,
 * input smoothing, the shadow ragdoll and jitter buffering. A further block of runtime values sits
 * under a "Runtime State" header so they can be watched while playing. The class has no logic;
 * everything is a plain public field.
 */
using UnityEngine;

public class DebugConfig : MonoSingleton<DebugConfig>
{
    public bool enableDebugLog = true;
    public bool allReliable;
    public bool sendFullState = true;
    public bool sendInputDataMorePrecision = false;
    public bool flushImmediately;
    public bool receiveDataEarly;

    public bool smoothSync;
    public bool inputDataSmooth = true;
    public bool smoothWithVelocity = true;
    public bool forceRenderRecentFrame;

    public bool useShadowRagdoll;
    public bool showShadowRagdoll;
    public Color shadowRagdollColor = Color.white;
    public bool applyStatePrePostFixedUpdate;
    public bool syncVelocity = true;

    public int maxUnReliable;     //非可靠协议，连续的最大丢包数
    public int maxReliable;       //可靠协议，连续的最大丢包数
    public int jitReSet;          //指定jit缓冲帧数额
    public bool newSyncFlag = true;

    public float jitDelay;        //jitter jit延迟属性
    public float inputDelay;      //发输入延迟属性
    public float jitWait;
    public float tickGap;
    public int RecvProcDelay;
    public float recvRenderGap;
    public int jitAdd;
    public int jitDec;

    //以下是运行时参数
    [Header("Runtime State")]
    public int currentRenderFrame;
    public int startServerFrame;
    public int startClientRenderFrame;
    /// <summary>
    /// Defaults to 60, the same rate the timers use.
    /// </summary>
    public float fps = 60;
    public int applyFrame;
    public int applyLag;
    public int waitFrameCount;
    public int recieveLag;
    public int fullStateCount;
    public int hostDelayInputCount = 1; //主机输入延迟
    public float startFullTime;
    public float startApplyTime;

    public bool dropFrame = false;
    public float avatar_offset;
    public int predictInput;

    /// <summary>
    /// Unity creates the component itself, so the field initializers are what set the defaults.
    /// </summary>
    public DebugConfig()
    {
    }
}
