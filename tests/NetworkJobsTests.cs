using Biped;
using Biped.Lobby;
using Biped.Multiplayer.Photon;
using Photon.Realtime;
using Steamworks;
using UnityEngine;
using Xunit;

// Online jobs run on the booted game: its lobby talks to the in-process Photon cloud.
[Collection("Game")]
public class NetworkJobsTests
{
    static EventManager Events => SimpleSingleton<EventManager>.Instance;
    static LobbySystem Lobby => SimpleSingleton<LobbySystem>.Instance;

    static void RunFramesUntil(System.Func<bool> done)
    {
        for (int i = 0; i < 300 && !done(); i++)
        {
            EngineHost.RunFrame(1f / 60f);
            System.Threading.Thread.Sleep(5);
        }
    }

    static void HostAnOnlineRoom()
    {
        RunFramesUntil(() => MonoSingleton<PhotonClient>.Instance.CurrentPhotonState == ClientState.JoinedLobby);
        Events.SendEvent(EEvent.ELeaveRoomOp, null);
        RunFramesUntil(() => GameState.CurState() == EGameState.Idle && !MonoSingleton<PhotonClient>.Instance.IsInRoom);
        Lobby.CreateRoom(BipedLobbyType.Public);
        RunFramesUntil(() => GameState.CurState() == EGameState.RoomSvr);
    }

    [Fact]
    public void HostCreatesAnOnlineRoomAndServesIt()
    {
        HostAnOnlineRoom();

        Assert.Equal(EGameState.RoomSvr, GameState.CurState());
        Assert.Equal(Lobby.LocalUID(), GameState.RoomOwner);
        Assert.Equal(GameState.RoomSeq, Lobby.GetRoomData(LobbySystem.ROOM_SEQ));
        Events.SendEvent(EEvent.ELeaveRoomOp, null);
        RunFramesUntil(() => GameState.CurState() == EGameState.Idle);
        Assert.Equal(EGameState.Idle, GameState.CurState());
    }

    [Fact]
    public void SteamInviteCarriesTheRoomThatTheFriendJoins()
    {
        HostAnOnlineRoom();
        LobbyJoinRequest request = null;
        OnEventDelegate seen = e => request = (LobbyJoinRequest)e;
        Events.RegisterEvent(EEvent.ELobbyJoinRequest, seen);

        Lobby.InviteFriend(9);
        var connect = (string)typeof(SteamFriends).GetField("lastInviteConnectString", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        typeof(SteamAPI).GetMethod("Post", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).MakeGenericMethod(typeof(GameRichPresenceJoinRequested_t))
            .Invoke(null, new object[] { new GameRichPresenceJoinRequested_t { m_steamIDFriend = new CSteamID(9), m_rgchConnect = connect } });
        RunFramesUntil(() => request != null);
        Events.RemoveEvent(EEvent.ELobbyJoinRequest, seen);
        ulong room = GameState.RoomID;
        Events.SendEvent(EEvent.ELeaveRoomOp, null);

        Assert.Equal(room, request.m_LobbyID);
    }
}
