using System.Collections.Generic;
using Biped;
using ExitGames.Client.Photon;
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

    // The room is made as the access popup makes it (PopupAccessChildNode.CreateNewGame).
    static void HostAnOnlineRoom(BipedLobbyType type = BipedLobbyType.Public)
    {
        RunFramesUntil(() => MonoSingleton<PhotonClient>.Instance.CurrentPhotonState == ClientState.JoinedLobby);
        Events.SendEvent(EEvent.ELeaveRoomOp, null);
        RunFramesUntil(() => GameState.CurState() == EGameState.Idle && !MonoSingleton<PhotonClient>.Instance.IsInRoom);
        Lobby.CreateRoom(type);
        RunFramesUntil(() => GameState.CurState() == EGameState.RoomSvr);
    }

    [Fact]
    public void AFriendStartedBySteamsInviteJoinsTheRoomItNamesAndLeavesIfTheHostBlocksIt()
    {
        var host = RoomLeftToItsGuest(new Inbox());
        ulong room = ulong.Parse(host.CurrentRoom.Name);

        Lobby.DelayInvite(room); // as Game.Awake does with the "+connect_lobby" that Steam starts the friend's game with
        RunFramesUntil(() => GameState.CurState() == EGameState.LobbyConnect);
        (EGameState, ulong, ulong) joined = (GameState.CurState(), GameState.RoomID, GameState.RoomOwner);
        host.CurrentRoom.SetCustomProperties(new Hashtable { { LobbySystem.ALLOW_CONN, "BlockedUser" } });
        RunFramesUntil(() => !MonoSingleton<PhotonClient>.Instance.IsInRoom);
        host.Disconnect();

        Assert.Equal((EGameState.LobbyConnect, room, 9ul), joined);
        Assert.Equal(EGameState.Idle, GameState.CurState());
    }

    class Inbox : IOnEventCallback
    {
        public readonly List<Message> messages = new List<Message>();
        public void OnEvent(EventData e) { var d = (byte[])e.CustomData; messages.Add(new MessageDecoder().DeCodeMessage(ref d, d.Length)); }
    }

    // What the other player's game would send: a message of the current room, as a Photon event.
    static void Raise(LoadBalancingClient from, Message msg)
    {
        msg.head.RoomID = GameState.RoomID;
        byte[] buf = new byte[4096];
        int len = new MessageEncoder().EncodeMessage(msg, ref buf);
        from.OpRaiseEvent(1, buf[..len], new RaiseEventOptions(), SendOptions.SendReliable);
    }

    // The game's own room, left to the guest who now hosts it and owns it (the other players' games make their rooms as this one does).
    static LoadBalancingClient RoomLeftToItsGuest(Inbox inbox, BipedLobbyType type = BipedLobbyType.Public)
    {
        var guest = AdmitGuest(inbox, type);
        Events.SendEvent(EEvent.ELeaveRoomOp, null);
        RunFramesUntil(() => GameState.CurState() == EGameState.Idle && !MonoSingleton<PhotonClient>.Instance.IsInRoom);
        guest.CurrentRoom.SetCustomProperties(new Hashtable { { LobbySystem.OWNER, "9" } });
        return guest;
    }

    [Fact]
    public void PublicRoomListShowsOnlyPublicRooms()
    {
        var inbox = new Inbox();
        var friends = RoomLeftToItsGuest(inbox, BipedLobbyType.FriendOnly);
        var open = RoomLeftToItsGuest(inbox);
        List<LobbyRoomInfo> rooms = null;

        Lobby.GetPublicRoomsAsync(list => rooms = list);
        RunFramesUntil(() => rooms != null);
        string friendsRoom = friends.CurrentRoom.Name, publicRoom = open.CurrentRoom.Name;
        var code = (string)open.CurrentRoom.CustomProperties[LobbySystem.ROOM_SEQ];
        friends.Disconnect();
        open.Disconnect();

        Assert.DoesNotContain(rooms, r => r.RoomName == friendsRoom);
        var room = Assert.Single(rooms, r => r.RoomName == publicRoom);
        Assert.Equal((code, SteamFriends.GetPersonaName(), Platform.PC), (room.RoomSeq, room.PlayerNick, room.platform));
    }

    // The online-mode panel as the menu scene holds it, shown: it joins the room that a search by code finds.
    static OnlineModelPanelNode ShowOnlineModePanel()
    {
        var panel = new GameObject("OnlineModePanel").AddComponent<OnlineModelPanelNode>();
        var hintItem = new GameObject("Item", typeof(RectTransform)).transform;
        hintItem.SetParent(panel.transform);
        new GameObject("Icon", typeof(RectTransform), typeof(UnityEngine.UI.Image)).transform.SetParent(hintItem);
        panel.hint = panel.gameObject.AddComponent<JoystickHint>();
        panel.backButton = panel.gameObject.AddComponent<MouseButton>();
        panel.InitShowMenu();
        return panel;
    }

    // The guest's room, found by its code through the online-mode panel and joined; the guest hosts it now and lets the game in.
    static LoadBalancingClient JoinTheGuestsRoom(Inbox inbox)
    {
        var host = RoomLeftToItsGuest(inbox);
        var panel = ShowOnlineModePanel();
        RunFramesUntil(() => MonoSingleton<PhotonClient>.Instance.CurrentPhotonState == ClientState.JoinedLobby);
        Lobby.SearchRoom(((string)host.CurrentRoom.CustomProperties[LobbySystem.ROOM_SEQ]).ToLower());
        RunFramesUntil(() => GameState.CurState() == EGameState.LobbyConnect);
        panel.ExitHideMenu();
        Object.Destroy(panel.gameObject);
        host.CurrentRoom.SetCustomProperties(new Hashtable { { LobbySystem.ALLOW_CONN, Lobby.LocalUID().ToString() } });
        RunFramesUntil(() => { host.Service(); return Received(inbox, NetMsgId.C2SHello) != null; });
        return host;
    }

    [Fact]
    public void JoinerFindsARoomByCodeAndIsAdmittedByTheHostsHello()
    {
        var inbox = new Inbox();
        var host = RoomLeftToItsGuest(inbox);
        string code = (string)host.CurrentRoom.CustomProperties[LobbySystem.ROOM_SEQ];
        var results = new List<SearchRet>();
        var entered = new List<EnterResponse>();
        OnEventDelegate searched = e => results.Add(((LobbyRoomSearchResult)e).ret_);
        OnEventDelegate enters = e => entered.Add(((LobbyRoomEnterEvent)e).response);
        Events.RegisterEvent(EEvent.ELobbySearch, searched);
        Events.RegisterEvent(EEvent.ELobbyEnter, enters);
        var panel = ShowOnlineModePanel();

        GameNetWorkSystem.curP2PType++; // a game on another P2P type finds the room in another region
        Lobby.SearchRoom(code.ToLower());
        RunFramesUntil(() => results.Count > 0);
        GameNetWorkSystem.curP2PType--;
        var other = new LoadBalancingClient { UserId = "8" }; // another player fills the room, then leaves it
        other.ConnectToRegionMaster("");
        other.Service();
        other.OpJoinRoom(new EnterRoomParams { RoomName = host.CurrentRoom.Name });
        Lobby.SearchRoom(code.ToLower());
        RunFramesUntil(() => results.Count > 1);
        other.Disconnect();
        Lobby.SearchRoom(code.ToLower());
        RunFramesUntil(() => GameState.CurState() == EGameState.LobbyConnect);
        Assert.Equal((ulong.Parse(host.CurrentRoom.Name), 9ul), (GameState.RoomID, GameState.RoomOwner));
        host.CurrentRoom.SetCustomProperties(new Hashtable { { LobbySystem.ALLOW_CONN, Lobby.LocalUID().ToString() } });
        RunFramesUntil(() => { host.Service(); return Received(inbox, NetMsgId.C2SHello) != null; });
        Raise(host, Message.CreateMessage(NetMsgId.S2CHello, false));
        RunFramesUntil(() => GameState.CurState() == EGameState.RoomClient);
        EGameState state = GameState.CurState();
        Events.RemoveEvent(EEvent.ELobbySearch, searched);
        Events.RemoveEvent(EEvent.ELobbyEnter, enters);
        panel.ExitHideMenu();
        Object.Destroy(panel.gameObject);
        Events.SendEvent(EEvent.ELeaveRoomOp, null);
        host.Disconnect();
        ulong? left = null; // a player whose platform did not start (no "nick#uid", no platform) enters the game's room and leaves
        OnEventDelegate leaves = e => left = ((LobbyRoomLeaveEvent)e).UserPlatformIDWhoLeftTheRoom;
        Events.RegisterEvent(EEvent.ELobbyOtherLeave, leaves);
        HostAnOnlineRoom();
        var bare = new LoadBalancingClient();
        bare.ConnectToRegionMaster("");
        bare.Service();
        bare.OpJoinRoom(new EnterRoomParams { RoomName = GameState.RoomID.ToString() });
        RunFramesUntil(() => Lobby.GetRoomData(LobbySystem.ALLOW_CONN) == "0");
        string allowed = Lobby.GetRoomData(LobbySystem.ALLOW_CONN);
        bare.Disconnect();
        RunFramesUntil(() => left != null);
        Events.RemoveEvent(EEvent.ELobbyOtherLeave, leaves);
        Events.SendEvent(EEvent.ELeaveRoomOp, null);

        Assert.Equal(("0", (ulong?)0), (allowed, left));
        Assert.Equal(new[] { SearchRet.DiffRegion, SearchRet.NoSlot, SearchRet.SearchSucc }, results);
        Assert.Equal(new[] { EnterResponse.k_EChatRoomEnterResponseSuccess }, entered);
        Assert.Equal(EGameState.RoomClient, state);
    }

    // The WeGame lobby's search by code, on a room made by a game of another version.
    [Fact]
    public void WeGameSearchRefusesARoomOfAnotherVersion()
    {
        rail.rail_api.RailInitialize();
        var factory = rail.rail_api.RailFactory();
        var room = factory.RailRoomHelper().AsyncCreateRoom(new rail.RoomOptions { max_members = 2 }, "ZZ9", "");
        room.AsyncSetRoomMetadata(new List<rail.RailKeyValue> { new rail.RailKeyValue { key = "SEQ", value = "ZZ9" }, new rail.RailKeyValue { key = "Version", value = Game.gameVersion.Version + ".old" } }, "");
        rail.rail_api.RailFireEvents();
        var results = new List<SearchRet>();
        OnEventDelegate searched = e => results.Add(((LobbyRoomSearchResult)e).ret_);
        Events.RegisterEvent(EEvent.ELobbySearch, searched);

        new SearchRoomTask(factory.RailRoomHelper(), factory.RailFriends(), "ZZ9");
        rail.rail_api.RailFireEvents();
        WeGameLobby.curRoom = new WeGameRoom(room);
        new WeGameLobby().PrivateRoom(); // a private room is not found by its code, a public one is
        new SearchRoomTask(factory.RailRoomHelper(), factory.RailFriends(), "ZZ9");
        rail.rail_api.RailFireEvents();
        new WeGameLobby().PublicRoom();
        new SearchRoomTask(factory.RailRoomHelper(), factory.RailFriends(), "ZZ9");
        rail.rail_api.RailFireEvents();
        Events.RemoveEvent(EEvent.ELobbySearch, searched);
        WeGameLobby.curRoom.Release();
        WeGameLobby.curRoom = null;

        Assert.Equal(new[] { SearchRet.VersionMatchFail, SearchRet.NotFound, SearchRet.VersionMatchFail }, results);
    }

    static Message Received(Inbox inbox, NetMsgId id) { return inbox.messages.Find(m => m.head.msgId == id); }

    // A second player ("nick#uid", Photon user uid) enters the game's room and says hello, as LobbyConnectState does.
    static LoadBalancingClient AdmitGuest(Inbox inbox, BipedLobbyType type = BipedLobbyType.Public, string nick = "Guest#9")
    {
        HostAnOnlineRoom(type);
        string id = nick.Substring(nick.LastIndexOf('#') + 1);
        var guest = new LoadBalancingClient { UserId = id, NickName = nick };
        guest.ConnectToRegionMaster("");
        guest.Service();
        guest.LocalPlayer.SetCustomProperties(new Hashtable { { "Platform", Platform.PC } });
        guest.AddCallbackTarget(inbox);
        guest.OpJoinRoom(new EnterRoomParams { RoomName = GameState.RoomID.ToString() });
        RunFramesUntil(() => Lobby.GetRoomData(LobbySystem.ALLOW_CONN) == id);
        var hello = (C2SHelloMessage)Message.CreateMessage(NetMsgId.C2SHello, false);
        hello.localUID = ulong.Parse(id);
        Raise(guest, hello);
        RunFramesUntil(() => { guest.Service(); return Received(inbox, NetMsgId.LobbyInfo) != null; });
        return guest;
    }

    [Fact]
    public void HostAdmitsAJoinerBroadcastsItsReadyToggleAndItsCancel()
    {
        var inbox = new Inbox();
        var guest = AdmitGuest(inbox);
        var ready = (C2SReady)Message.CreateMessage(NetMsgId.C2SReady, false);
        ready.ReadyUID = 9;
        Raise(guest, ready);
        RunFramesUntil(() => { guest.Service(); return Received(inbox, NetMsgId.S2CReady) != null; });
        var chat = (QuickChatMessage)Message.CreateMessage(NetMsgId.QuickChat, false);
        chat.head.msgReliable = false;
        GameNetWorkSystem.BroadcastMessage(chat);
        RunFramesUntil(() => { guest.Service(); return Received(inbox, NetMsgId.QuickChat) != null; });
        guest.LocalPlayer.SetCustomProperties(new Hashtable { { "Platform", Platform.XBOX } });
        var panel2 = new GameObject("2Player").AddComponent<OnlineModelPanel2Player>();
        RunFramesUntil(() => { guest.Service(); return panel2.Platform() == Platform.XBOX; });
        Platform secondPlatform = panel2.Platform();
        Object.Destroy(panel2.gameObject);
        Events.SendEvent(EEvent.ELeaveRoomOp, null);
        RunFramesUntil(() => { guest.Service(); return Received(inbox, NetMsgId.RoomCancel) != null; });
        guest.Disconnect();

        Assert.NotNull(Received(inbox, NetMsgId.RoomCancel));
        var broadcast = (S2CReady)Received(inbox, NetMsgId.S2CReady);
        Assert.Equal((9ul, true), (broadcast.ReadyUID, broadcast.ReadyFlag));
        Assert.Equal(chat.head.sendSeq, Received(inbox, NetMsgId.QuickChat).head.sendSeq); // an unreliable broadcast carries its own sequence number
        Assert.Equal(Platform.XBOX, secondPlatform); // the slot 2 panel names the joiner's platform
    }

    // The lobby is stopped as Game.BeforeDestroy stops it at quit, while hosting; it is started again after.
    [Fact]
    public void StoppingTheLobbyLeavesTheRoomItHosts()
    {
        HostAnOnlineRoom();
        Lobby.Stop();
        RunFramesUntil(() => !MonoSingleton<PhotonClient>.Instance.IsInRoom);
        bool inRoom = MonoSingleton<PhotonClient>.Instance.IsInRoom;
        var started = Lobby.Start();
        RunFramesUntil(() => started.IsCompleted);
        Events.SendEvent(EEvent.ELeaveRoomOp, null);

        Assert.False(inRoom);
    }

    [Fact]
    public void HostKeepsAJoinerAliveAndDropsItOnItsStop()
    {
        var inbox = new Inbox();
        var guest = AdmitGuest(inbox);
        LostConnectionParams? lost = null;
        OnEventDelegate seen = e => lost = (LostConnectionParams)e;
        Events.RegisterEvent(EEvent.ELostConnect, seen);

        RunFramesUntil(() => { guest.Service(); return Received(inbox, NetMsgId.KeepAlive) != null; });
        Raise(guest, Message.CreateMessage(NetMsgId.Stop, false));
        RunFramesUntil(() => lost != null);
        Events.RemoveEvent(EEvent.ELostConnect, seen);
        Events.SendEvent(EEvent.ELeaveRoomOp, null);
        guest.Disconnect();

        Assert.NotNull(Received(inbox, NetMsgId.KeepAlive));
        Assert.True(lost.Value.ConnectIdx > 0);
    }

    // The report service is a listener on this machine that answers after a moment, and never on /silent.
    [Fact]
    public void ReportsRunTwoAtATimeAndASilentServersReportTimesOut()
    {
        using var server = WordFilterTests.LocalServer(out int port);
        int running = 0, most = 0;
        System.Threading.Tasks.Task.Run(async () =>
        {
            while (server.IsListening)
            {
                var call = await server.GetContextAsync();
                most = System.Math.Max(most, System.Threading.Interlocked.Increment(ref running));
                if (call.Request.Url.AbsolutePath != "/silent")
                    _ = System.Threading.Tasks.Task.Delay(150).ContinueWith(t => { System.Threading.Interlocked.Decrement(ref running); call.Response.Close(); });
            }
        });
        var reports = MonoSingleton<HttpReport>.Instance;
        (reports.maxProcing, reports.timeOutSec, reports.defaultUrl) = (2, 1, $"http://127.0.0.1:{port}/report");
        (int succ, int timedOut) = (reports.succStat, reports.timeOutStat);

        for (int i = 1; i <= 6; i++)
            reports.Report("test", "report " + i, i == 6 ? $"http://127.0.0.1:{port}/silent" : "");
        for (var end = System.DateTime.Now.AddSeconds(10); System.DateTime.Now < end && reports.timeOutStat == timedOut; )
        {
            EngineHost.RunFrame(1f / 60f);
            System.Threading.Thread.Sleep(5);
        }

        Assert.Equal(2, most);
        Assert.Equal((succ + 5, timedOut + 1), (reports.succStat, reports.timeOutStat));
    }

    [Fact]
    public void AnOutfitUnlockRaisesTheSteamStat()
    {
        RunFramesUntil(() => MonoSingleton<Trophy>.Instance.Impl != null);
        for (int i = 0; i < 3; i++)
            EngineHost.RunFrame(1f / 60f);

        SimpleSingleton<ArchiveManager>.Instance.UnlockOutfit(9001);

        Assert.True(SteamUserStats.GetStat(SteamTrophy.OUTFITUNLOCK_STAT, out int stat));
        Assert.Equal(ArchiveManager.data.UnlockOutfitList.Count, stat);
    }

    [Fact]
    public void HostStartsTheLevelAndRelaysTheJoinersLoadFinish()
    {
        if (!EngineHost.ScenesInBuild.Contains("Assets/Scenes/Level_01.unity"))
            EngineHost.ScenesInBuild.Add("Assets/Scenes/Level_01.unity");
        var inbox = new Inbox();
        var guest = AdmitGuest(inbox);
        SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected = 1; // as the level picker does
        Events.SendEvent(EEvent.EChangeLevelOp, 1u);
        Events.SendEvent(EEvent.EStartGameOp, 1u);
        RunFramesUntil(() => { guest.Service(); return Received(inbox, NetMsgId.StartGame) != null; });
        var done = (CSLoadFinishMessage)Message.CreateMessage(NetMsgId.C2SLoadFinish, false);
        done.finishUID = 9;
        Raise(guest, done);
        RunFramesUntil(() => { guest.Service(); return Received(inbox, NetMsgId.S2CLoadFinish) != null; });
        EGameState state = GameState.CurState();
        // the level scene is not shipped, so the host waits in loading until its guest stops
        Raise(guest, Message.CreateMessage(NetMsgId.Stop, false));
        RunFramesUntil(() => GameState.CurState() == EGameState.RoomSvr);
        Events.SendEvent(EEvent.ELeaveRoomOp, null);
        guest.Disconnect();

        Assert.Equal(EGameState.GameLoading, state);
        Assert.Equal(1u, ((S2CChangeLevel)Received(inbox, NetMsgId.ChangeLevel)).level);
        Assert.Equal(9ul, ((SCLoadFinishMessage)Received(inbox, NetMsgId.S2CLoadFinish)).finishUID);
        Assert.Equal(EGameState.Idle, GameState.CurState());
    }

    [Fact]
    public void JoinerTakesTheHostsFullSnapshotAndLivesOn()
    {
        if (!EngineHost.ScenesInBuild.Contains("Assets/Scenes/Level_01.unity"))
            EngineHost.ScenesInBuild.Add("Assets/Scenes/Level_01.unity");
        var inbox = new Inbox();
        var host = JoinTheGuestsRoom(inbox);
        Raise(host, Message.CreateMessage(NetMsgId.S2CHello, false));
        RunFramesUntil(() => GameState.CurState() == EGameState.RoomClient);
        // the host's game starts level 1, then sends its first full snapshot
        var change = (S2CChangeLevel)Message.CreateMessage(NetMsgId.ChangeLevel, false);
        change.level = 1;
        Raise(host, change);
        var start = (StartGameMessage)Message.CreateMessage(NetMsgId.StartGame, false);
        start.gameIdx = 52;
        Raise(host, start);
        RunFramesUntil(() => UnityEngine.SceneManagement.SceneManager.GetSceneByName("Level_01").isLoaded);
        var full = (FullStateMessage)Message.CreateMessage(NetMsgId.FullState, false);
        full.shot.GameIdx = 52;
        Raise(host, full);
        RunFramesUntil(() => { host.Service(); return Received(inbox, NetMsgId.SnapAck) != null && SnapShotMgr.clientPushQueue.Count == 0; });
        RunFramesUntil(() => GameState.CurState() == EGameState.GameClient); // meanwhile the joiner's worker takes the snapshot in
        Events.SendEvent(EEvent.ELeaveGameOp, ELeaveReason.LostConn);
        RunFramesUntil(() => GameState.CurState() == EGameState.Idle);
        host.Disconnect();

        Assert.Equal(1, ((SnapAckMessage)Received(inbox, NetMsgId.SnapAck)).ackFrame);
        Assert.Equal(EGameState.Idle, GameState.CurState());
    }

    // The host sends a creature checker's state as a delta from the joiner's acked snapshot; the joiner rebuilds
    // the creatures it holds from that base and the delta.
    [Fact]
    public void ACreatureCheckersCreaturesReachTheJoinerThroughADelta()
    {
        var shot = new SnapShot();
        var acked = (CreatureCountCheckerNetState)shot.AllocStatus(StatusType.CreatureCountChecker);
        acked.creatureCount = 1;
        acked.creatureEntityIDList.Add(1);
        var now = (CreatureCountCheckerNetState)shot.AllocStatus(StatusType.CreatureCountChecker);
        now.creatureCount = 2;
        now.creatureEntityIDList.AddRange(new uint[] { 1, 2 });
        var rebuilt = acked.ReDelta(now.Delta(acked, shot), shot);
        Assert.Equal(2, rebuilt.creatureCount);
        Assert.Equal(now.creatureEntityIDList, rebuilt.creatureEntityIDList);
    }

    [Fact]
    public void TheEpicButtonSignsInThroughToTheProductUser()
    {
        var button = new GameObject("EpicGamesButton").AddComponent<EpicGamesButton>();

        button.OnClick();
        RunFramesUntil(() => Code.EOS.EOSSDK.IsInitialized);
        var platform = Code.EOS.EOSSDK.PlatformInterface;
        Code.EOS.EOSSDK.Logout(); // then signs in again
        RunFramesUntil(() => Code.EOS.EOSSDK.LocalUserId == null);
        button.OnClick();
        RunFramesUntil(() => Code.EOS.EOSSDK.IsInitialized);
        Object.Destroy(button.gameObject);

        Assert.True(Code.EOS.EOSSDK.ProductUserId.IsValid());
        Assert.Equal(1, PlayerPrefs.GetInt(Code.EOS.EOSSDK.AUTOLOGIN_KEY));
        Assert.Same(platform, Code.EOS.EOSSDK.PlatformInterface); // logout keeps the platform for the next login
    }

    // What the scene wires into a component's serialized references: a child object, or a child that holds the component.
    static T Wired<T>(T c) where T : Component
    {
        foreach (var f in typeof(T).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance))
        {
            bool wired = f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType);
            if (!wired || !f.IsDefined(typeof(SerializeField), false))
                continue;
            var child = new GameObject(f.Name);
            child.transform.SetParent(c.transform);
            var type = f.FieldType == typeof(TMPro.TMP_Text) ? typeof(TMPro.TextMeshProUGUI) : f.FieldType;
            f.SetValue(c, f.FieldType == typeof(GameObject) ? child : child.AddComponent(type));
        }
        return c;
    }

    // The social popup's blocked-users page and its entry prefab, as the scene holds them.
    static BlockedUserdChildNode BlockedUsersPage(Transform parent)
    {
        var page = Wired(new GameObject("BlockedPage").AddComponent<BlockedUserdChildNode>());
        page.transform.SetParent(parent);
        page.parentList = new GameObject("List").transform;
        page.parentList.SetParent(page.transform);
        page.entryPrefab = Wired(new GameObject("Entry").AddComponent<BlockedUserEntry>());
        page.entryPrefab.transform.SetParent(page.transform);
        return page;
    }

    [Fact]
    public void APlayerBlockedFromThePopupIsRefusedWhenItComesBackAndListedBesideTheSteamBlocked()
    {
        string steamBlocked = System.Environment.GetEnvironmentVariable("STEAM_BLOCKED");
        System.Environment.SetEnvironmentVariable("STEAM_BLOCKED", "76561198000000004:Troll");
        var guest = AdmitGuest(new Inbox(), nick: "Jo#ker#10"); // a nick with a '#' of its own
        var popup = new GameObject("BlockUserPopup").AddComponent<BlockinUINode>();
        popup.m_FieldName = popup.gameObject.AddComponent<TMPro.TextMeshProUGUI>();
        popup.InitShowMenu();
        // what its Submit runs (the input stand-in presses no button)
        typeof(BlockinUINode).GetMethod("DoBlockProccess", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(popup, null);
        guest.OpLeaveRoom(false); // the blocked player leaves and comes back
        guest.OpJoinRoom(new EnterRoomParams { RoomName = GameState.RoomID.ToString() });
        RunFramesUntil(() => Lobby.GetRoomData(LobbySystem.ALLOW_CONN) == "BlockedUser");
        string allowed = Lobby.GetRoomData(LobbySystem.ALLOW_CONN);
        Events.SendEvent(EEvent.ELeaveRoomOp, null);
        guest.Disconnect();
        var page = BlockedUsersPage(null);

        page.Init();
        var listed = System.Array.ConvertAll(page.parentList.GetComponentsInChildren<BlockedUserEntry>(), e => e.userData);
        System.Environment.SetEnvironmentVariable("STEAM_BLOCKED", steamBlocked);
        ArchiveManager.data.RemoveBlockedUser(ArchiveManager.data.FindUserById("10"));
        SimpleSingleton<ArchiveManager>.Instance.Save();
        Object.Destroy(page.gameObject);
        Object.Destroy(popup.gameObject);

        Assert.Equal("BlockedUser", allowed); // what the joiner's LobbyConnectState reads as Blocked, and leaves
        Assert.Equal(new[] { ("Troll", "76561198000000004", Platform.PC), ("Jo#ker", "10", Platform.PC) },
            System.Array.ConvertAll(listed, u => (u.UserNick, u.UserId, u.Platform)));
    }

    [Fact]
    public void TheSocialPopupOpensOnTheLocalUsersSteamFriends()
    {
        string friends = System.Environment.GetEnvironmentVariable("STEAM_FRIENDS");
        string blocked = System.Environment.GetEnvironmentVariable("STEAM_BLOCKED");
        System.Environment.SetEnvironmentVariable("STEAM_FRIENDS", "76561198000000002:Ann,76561198000000003:Bob");
        System.Environment.SetEnvironmentVariable("STEAM_BLOCKED", "76561198000000004:Troll");
        // the popup that the lobby panel shows (NewLobbyPanelNode.OpenBlockedUsersPanel), with its two pages
        var popup = new GameObject("SocialPopup").AddComponent<SocialPanelUINode>();
        var hintItem = new GameObject("Item", typeof(RectTransform)).transform;
        hintItem.SetParent(popup.transform);
        new GameObject("Icon", typeof(RectTransform), typeof(UnityEngine.UI.Image)).transform.SetParent(hintItem);
        popup.hint = popup.gameObject.AddComponent<JoystickHint>();
        popup.buttons = popup.gameObject.AddComponent<ButtonGroup>();
        popup.blockedPage = BlockedUsersPage(popup.transform).gameObject;
        var friendsPage = Wired(new GameObject("FriendsPage").AddComponent<FriendListChildNode>());
        friendsPage.transform.SetParent(popup.transform);
        friendsPage.parentList = new GameObject("List").transform;
        friendsPage.parentList.SetParent(friendsPage.transform);
        friendsPage.entryPrefab = Wired(new GameObject("Entry").AddComponent<FriendListEntry>());
        friendsPage.entryPrefab.transform.SetParent(friendsPage.transform);
        popup.friendsPage = friendsPage.gameObject;

        popup.InitShowMenu();
        var listed = System.Array.ConvertAll(friendsPage.parentList.GetComponentsInChildren<FriendListEntry>(), e => e.Friend);
        popup.selectedRigthPanel = true; // focus went right to the list and Cancel closed the popup there
        popup.InitShowMenu(); // reopened on the first button
        bool focusRight = popup.selectedRigthPanel;
        System.Environment.SetEnvironmentVariable("STEAM_FRIENDS", friends);
        System.Environment.SetEnvironmentVariable("STEAM_BLOCKED", blocked);
        Object.Destroy(popup.gameObject);

        Assert.Equal(new[] { ("Ann", "76561198000000002"), ("Bob", "76561198000000003") },
            System.Array.ConvertAll(listed, u => (u.UserNick, u.UserId)));
        Assert.False(focusRight); // input goes to the left column again
    }

    [Fact]
    public void HostAndJoinerEnterTheVoiceRoomThatTheHelloNames()
    {
        var joined = new List<string>();
        var closed = new List<string>();
        Application.LogCallback seen = (text, stack, type) =>
        {
            if (text.StartsWith("Join room success")) joined.Add(text);
            if (text.StartsWith("close ")) closed.Add(text);
        };
        Application.logMessageReceived += seen;
        var inbox = new Inbox();
        // the game hosts the room first, then its guest hosts it and the game joins it, the guest sending the hello that it was sent
        var host = JoinTheGuestsRoom(inbox);
        var hello = (S2CHelloMessage)Received(inbox, NetMsgId.S2CHello);
        Raise(host, hello);
        RunFramesUntil(() => joined.Count == 2);
        Events.SendEvent(EEvent.ELeaveRoomOp, null);
        host.Disconnect();
        RunFramesUntil(() => closed.Count == 2);
        Application.logMessageReceived -= seen;

        Assert.NotEqual("", hello.VoiceRoom);
        Assert.Equal(new[] { "Join room success.\t Room name is " + hello.VoiceRoom, "Join room success.\t Room name is " + hello.VoiceRoom }, joined);
        Assert.Equal(new[] { "close mic succ!", "close speaker succ!" }, closed);
    }
}
