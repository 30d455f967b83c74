/*
 * Static fixed-step clock running at 60 logic ticks per second. Update turns a frame's delta time
 * into a count of ticks to run, carries the overshoot in RemainTime and sets MixValue for
 * interpolation. TickID advances only through Tick and is set back by Reset, Rollback and
 * ClientInit. SlowUpdate keeps a separate accumulator at half that rate.
 */
using UnityEngine;

public class TimeCounter
{
    public static int TickID { get; private set; }
    public const int FramePreSecond = 60;
    public const float FixedDeltaTime = 1f / FramePreSecond;
    public const float SlowFixedDeltaTime = 2f / FramePreSecond;
    // 插值混合系数),代表当前真实帧的时间步长占逻辑帧[时间比例]，用于插值
    public static float MixValue;
    // 剩余的时间量，当有多余的时间时累加，后面用于多逻辑帧处理，或者插值混合系数为负时处理。
    public static float RemainTime;
    public static float SlowRemainTime;
    // 记录上次的frame与当前的frame的时间步长。
    public static float DeltaTime;
    // 游戏时间
    public static float TotalTime;
    // 上次更新位置
    public static int LastTick;

    public static float PrevRealTimeMs;

    public static void Tick()
    {
        TickID++;
    }

    /// <summary>
    /// 初始化TickID 初始为0
    /// </summary>
    public static void Init()
    {
        // SlowRemainTime and PrevRealTimeMs are not touched here.
        TickID          = 0;
        LastTick        = 0;
        MixValue        = 0;
        RemainTime      = 0;
        DeltaTime       = 0;
        TotalTime       = 0;
    }
    /// <summary>
    /// 重置TickID
    /// </summary>
    public static void Reset()
    {
        TickID = 0;
    }

    /// <summary>
    /// 根据外界提供的时间步长推进模拟(A capped delta time value for the previous physics FixedUpdate Frame)
    /// </summary>
    static public int Update(float deltaTime)
    {
        int tickCount = 0;

        DeltaTime = deltaTime;

        RemainTime += deltaTime;
        TotalTime += deltaTime;
        
        // Ticks are rounded up. Starting from 0 with deltaTime 0.02, two ticks run and RemainTime
        // ends near -0.0133, a credit the next call uses up first.
        while (RemainTime > 0)
        {
            RemainTime -= FixedDeltaTime;
            tickCount += 1;
        }

        if (RemainTime < 0f)
        {
            // MixValue is the share of the last tick already covered by real time. In the example
            // above, (0.01667 - 0.01333) / 0.01667 = 0.2.
            MixValue = (TimeCounter.FixedDeltaTime + RemainTime) / TimeCounter.FixedDeltaTime;
        }
        else
        {
            // Reached only when RemainTime ends exactly at 0, for example a zero delta with no
            // carried remainder.
            MixValue = 0.999f;
        }

        return tickCount;
    }

    static public int SlowUpdate(float deltaTime)
    {
        int tickCount = 0;

        // Overwrites the DeltaTime set by Update and leaves TotalTime and MixValue unchanged.
        DeltaTime = deltaTime;

        SlowRemainTime += deltaTime;

        while (SlowRemainTime > 0)
        {
            SlowRemainTime -= SlowFixedDeltaTime;
            tickCount += 1;
        }

        return tickCount;
    }

    static public int DebugUpdate(int tickCount)
    {
        // Advances game time by exactly tickCount fixed steps and drops any carried remainder and
        // interpolation.
        DeltaTime = FixedDeltaTime;

        RemainTime = 0f;

        TotalTime += FixedDeltaTime * tickCount;

        MixValue = 0.0f;

        return tickCount;
    }

    public static void Update()
    {
        DeltaTime = FixedDeltaTime;
    }
    /// <summary>
    /// 根据服务器提供的TICK值来矫正客户端的时间值
    /// </summary>
    static public void ClientInit(int tick)
    {
        DeltaTime   =  0f;
        RemainTime  =  0f;
        TotalTime   =  tick * TimeCounter.FixedDeltaTime;
        // A positive delta means the local tick was ahead: moving from 120 to server tick 100 logs
        // going back 20 frames.
        int delta = TickID - tick;
        TickID      =  tick;

        Debug.Log("#################### Set TickID = " + TickID + " <-- svrframe"+ (delta>0? string.Format("    Went BACK in time {0} frames.",delta): delta<0? string.Format("    Went FORTH in time {0} frames.", Mathf.Abs(delta)):"" ));
                
        // This is always 0, because RemainTime was just cleared.
        MixValue    = RemainTime/TimeCounter.FixedDeltaTime;
        LastTick    = TickID;
    }

    public static void Rollback(int tickID)
    {
        // Only TickID changes; TotalTime and the accumulators keep their values.
        TickID  = tickID;
    }
}
