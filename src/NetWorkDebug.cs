/*
 * Builds an on-screen panel of network and snapshot statistics every frame. Awake keeps one
 * instance in the static Instance and destroys the GameObject of any later one. Update waits until
 * SnapShotMgr is initialised and records the frame rate into DebugConfig. It then writes shared
 * counters, snapshot queue sizes and a client-only or server-only section into a reused
 * StringBuilder, and shows the result in netInfoTxt. F11 toggles that text.
 */
using Biped;
using TMPro;
using UnityEngine;

public class NetWorkDebug : MonoBehaviour
{
    public static NetWorkDebug Instance;
    [SerializeField]
    private TMP_Text netInfoTxt;

    System.Text.StringBuilder curNetStat = new System.Text.StringBuilder();

    public void Awake()
    {
        if (Instance != null)
        {
            // Destroy is deferred, so this duplicate's Awake still finishes, while Instance keeps
            // pointing at the first instance.
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
        }
    }
    public void Update()
    {
        // Returning here also disables the F11 toggle until initialisation.
        if (!SnapShotMgr.isInited) return;

        // The frame rate comes from the last frame time only. For example, 0.016 s gives 62.5,
        // shown as 62 because the cast truncates.
        float fps = 1.0f / Time.deltaTime;

        var instance = MonoSingleton<DebugConfig>.Instance;
        instance.fps = fps;

        curNetStat.Clear();
        curNetStat.AppendFormat("fps: {0}\n", (int)instance.fps);
        curNetStat.AppendFormat("send: {0}\n", System.Math.Round(GameNetWorkSystem.sendCounter.kbps, 3));
        curNetStat.AppendFormat("kbps recv: {0} kbps\n", System.Math.Round(GameNetWorkSystem.recvCounter.kbps, 3));

        curNetStat.AppendFormat("netStat: {0}\n", GameNetWorkSystem.GetNetStatus());
        curNetStat.AppendFormat("region: {0}\n", GameNetWorkSystem.region);
        curNetStat.AppendFormat("p2pType: {0}\n", GameNetWorkSystem.curP2PType);
        curNetStat.AppendFormat("SnapShotCnt: {0}\n", SnapShot.nextUniqueID);

        curNetStat.Append("StatusCount:");
        int nStatus = 0;
        for (int i = 0; i < StatePool.statusCounter.Length; ++i)
        {
            // Overwrites the shared StatePool.statusCounter each frame with each status cap
            // multiplied by the number of snapshots issued, taken as nextUniqueID - 1.
            StatePool.statusCounter[i] = SnapShotMgr.Instance.statusCap[i] * (SnapShot.nextUniqueID - 1);
            // Only positive counts are listed, as index|count. A line break follows every fifth
            // listed entry (the fifth, the tenth, and so on), and a space follows the rest.
            if (StatePool.statusCounter[i] > 0)
            {
                curNetStat.Append(i);
                curNetStat.Append('|');
                curNetStat.Append(StatePool.statusCounter[i]);
                ++nStatus;

                // 换行
                if (nStatus > 0 && nStatus % 5 == 0)
                    curNetStat.Append('\n');
                else
                    curNetStat.Append(' ');
            }
        }

        curNetStat.Append('\n');
        curNetStat.AppendFormat("idleq: {0}\n", SnapShotMgr.stat.idleQ);
        curNetStat.AppendFormat("recyle: {0}\n", SnapShotMgr.stat.waitRecyleQ);

        if (Game.isClient)
        {
            curNetStat.Append("----- Client -----\n");
            curNetStat.AppendFormat("net_rtt: {0}\n", System.Math.Round(GameNetWorkSystem.stat_.AvgRTT, 3));
            curNetStat.AppendFormat(" max_rtt: {0}\n", System.Math.Round(GameNetWorkSystem.stat_.MaxRTT, 3));

            curNetStat.AppendFormat("lost: {0}\n", GameNetWorkSystem.stat_.Lost);

            curNetStat.AppendFormat("crecvq: {0}\n", SnapShotMgr.stat.cliRecvQ);
            curNetStat.AppendFormat("cpushq: {0}\n", SnapShotMgr.stat.cliPushQ);
            curNetStat.AppendFormat("tickGap: {0}\n", MonoSingleton<DebugConfig>.Instance.tickGap);
            curNetStat.AppendFormat("jit_dely: {0}\n", System.Math.Round(instance.jitDelay, 3));
            curNetStat.AppendFormat("jit_wait: {0}\n", System.Math.Round(instance.jitWait, 3));
            curNetStat.AppendFormat("input_delay: {0}\n", System.Math.Round(instance.inputDelay, 3));
            curNetStat.AppendFormat("recv_proc_delay: {0}\n", instance.RecvProcDelay);
            curNetStat.AppendFormat("jit_avg: {0}\n", System.Math.Round(SnapShotMgr.Instance.buffer.jitStat.Value, 3));
            curNetStat.AppendFormat("jit_max: {0}\n", System.Math.Round(SnapShotMgr.Instance.buffer.jitStat.Max, 3));
        }
        else if (Game.isServer)
        {
            curNetStat.Append("----- Server -----\n");
            curNetStat.AppendFormat("max_udp: {0}\n", instance.maxUnReliable);
            curNetStat.AppendFormat("max_tcp: {0}\n", instance.maxReliable);
            curNetStat.AppendFormat("pushq: {0}\n", SnapShotMgr.stat.svrPushQ);
            curNetStat.AppendFormat("sendq: {0}\n", SnapShotMgr.stat.svrSendQ);
            // The rtt and lost lines for each client read the global stat_, so every client shows
            // the same values.
            for (int i = 0; i < GameNetWorkSystem.clients.Count; ++i)
            {
                var client = GameNetWorkSystem.clients[i];
                curNetStat.AppendFormat("client {0}\n", i);
                curNetStat.AppendFormat("ack: {0}\n", client.ackFrame);
                curNetStat.AppendFormat("gap: {0}\n", client.frameGap);
                curNetStat.AppendFormat("rtt: {0}\n", System.Math.Round(GameNetWorkSystem.stat_.AvgRTT, 3));
                curNetStat.AppendFormat("lost: {0}\n", GameNetWorkSystem.stat_.Lost);
            }
        }
        // The text is rebuilt every frame, even while F11 has hidden it.
        netInfoTxt.text = curNetStat.ToString();

        if (Input.GetKeyDown(KeyCode.F11))
        {
            netInfoTxt.enabled = !netInfoTxt.enabled;
        }
    }
}
