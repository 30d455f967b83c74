using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Biped;
using Biped.Lobby;
using Biped.Multiplayer.Photon;
using Biped.PlatformInterface.Steam;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;
using Xunit;

public class LobbyTests : System.IDisposable
{
    public LobbyTests()
    {
        EngineHost.Reset();
        Dispose();
    }

    // The singletons made here must not outlive the test: the next engine reset destroys them.
    public void Dispose()
    {
        Forget<PhotonClient>();
        Forget<GameNetWorkSystem>();
    }

    static void Forget<T>() where T : MonoBehaviour
    {
        typeof(MonoSingleton<T>).GetField("sInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(MonoSingleton<T>).GetField("hasInitEver", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
    }

    static void RunFramesUntil(System.Func<bool> done)
    {
        for (int i = 0; i < 200 && !done(); i++)
        {
            EngineHost.RunFrame(0.02f);
            System.Threading.Thread.Sleep(1);
        }
    }

    class Inbox : IOnEventCallback
    {
        public readonly List<EventData> events = new List<EventData>();
        public void OnEvent(EventData photonEvent) { events.Add(photonEvent); }
    }

    static LoadBalancingClient HostRoom(string name, string code, string friendOnly)
    {
        var host = new LoadBalancingClient { UserId = "7" };
        host.ConnectToRegionMaster("");
        host.Service();
        host.OpCreateRoom(new EnterRoomParams
        {
            RoomName = name,
            Lobby = new TypedLobby("bipedLobby", LobbyType.SqlLobby),
            RoomOptions = new RoomOptions
            {
                MaxPlayers = 2,
                CustomRoomProperties = new Hashtable { { "C0", code }, { "C1", friendOnly }, { "C2", "2" }, { "C3", Platform.XBOX }, { "C4", "Host" }, { "OWNER", "7" } },
                CustomRoomPropertiesForLobby = new[] { "C0", "C1", "C2", "C3", "C4", "OWNER" }
            }
        });
        return host;
    }

    [Fact]
    public void PublicRoomListShowsOnlyPublicRooms()
    {
        var lobby = new PhotonLobby(new SteamPlatformInterface());
        Task<bool> start = lobby.Start();
        RunFramesUntil(() => start.IsCompleted);
        Assert.True(start.Result);
        RunFramesUntil(() => PhotonClient.Instance.CurrentPhotonState == ClientState.JoinedLobby);
        HostRoom("41", "AB12", "0");
        HostRoom("42", "CD34", "1");
        List<LobbyRoomInfo> rooms = null;

        lobby.GetPublicRoomsAsync(list => rooms = list);
        RunFramesUntil(() => rooms != null);

        Assert.DoesNotContain(rooms, r => r.RoomName == "42");
        var room = Assert.Single(rooms, r => r.RoomName == "41");
        Assert.Equal(("AB12", "Host", Platform.XBOX), (room.RoomSeq, room.PlayerNick, room.platform));
    }

    [Fact]
    public void MessageToTheHostReachesItThroughPhoton()
    {
        var photon = PhotonClient.Instance;
        photon.SetPlatformId(8);
        photon.Connect();
        RunFramesUntil(() => photon.CurrentPhotonState == ClientState.JoinedLobby);
        var host = HostRoom("43", "EF56", "0");
        var inbox = new Inbox();
        host.AddCallbackTarget(inbox);
        photon.JoinRoom(new EnterRoomParams { RoomName = "43" }, r => { });
        RunFramesUntil(() => photon.IsInRoom);

        GameNetWorkSystem.Instance.StartNetWork();
        GameNetWorkSystem.JoinGame(7, (peer, error) => { });
        GameNetWorkSystem.SendMessage(Message.CreateMessage(NetMsgId.KeepAlive));
        host.Service();

        byte[] data = (byte[])Assert.Single(inbox.events).CustomData;
        Assert.Equal(NetMsgId.KeepAlive, new MessageDecoder().DeCodeMessage(ref data, data.Length).head.msgId);
    }
}
