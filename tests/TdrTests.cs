using dorbero;
using tsf4g_tdr_csharp;
using Xunit;

public class TdrTests
{
    /// <summary>
    /// Packs into a 64 KiB buffer and unpacks into a fresh package. Both steps must report no
    /// error, and the reader must consume exactly the bytes the writer produced.
    /// </summary>
    static CsPkg RoundTrip(CsPkg pkg)
    {
        byte[] buf = new byte[65536];
        int used = 0, read = 0;
        Assert.Equal(TdrError.ErrorType.TDR_NO_ERROR, pkg.packTLV(ref buf, buf.Length, ref used, false));
        CsPkg back = new CsPkg();
        Assert.Equal(TdrError.ErrorType.TDR_NO_ERROR, back.unpackTLV(ref buf, used, ref read));
        Assert.Equal(used, read);
        return back;
    }

    /// <summary>
    /// Only slot 1 of the room list is filled while the count is 2, so slot 0 goes out as default
    /// and slot 1 must still come back in place. The negative sequence and the non-ASCII name check
    /// signed and multi-byte values.
    /// </summary>
    static CsPkg RoomList()
    {
        CsPkg pkg = new CsPkg();
        pkg.stHead.iCmd = (int)CS_CMD_ID.S2C_CMD_GET_ROOM_LIST_RSP;
        pkg.stHead.iSeq = -7;
        pkg.stBody.stS2CRoomListRsp = new S2CRoomListRsp();
        pkg.stBody.stS2CRoomListRsp.iRoomCnt = 2;
        RoomInfo room = pkg.stBody.stS2CRoomListRsp.astRoomList[1];
        room.ullRoomID = 0x1234567890ABCDEFUL;
        room.szName = "Raum ü";
        room.iCurPlayer = 3;
        room.szHost = "host:1";
        return pkg;
    }

    [Fact]
    public void CreateRoomRequestAndRoomListPackAndUnpack()
    {
        CsPkg pkg = new CsPkg();
        pkg.stHead.iCmd = (int)CS_CMD_ID.C2S_CMD_CREATE_ROOM_REQ;
        pkg.stBody.stC2SCreateRoom = new C2SCreateRoomReq();
        pkg.stBody.stC2SCreateRoom.iIArg = -300;
        pkg.stBody.stC2SCreateRoom.szHost = "10.0.0.1:7777";
        pkg.stBody.stC2SCreateRoom.ullGameVersion = ulong.MaxValue;
        pkg.stBody.stC2SCreateRoom.iPlat = 2;
        C2SCreateRoomReq req = RoundTrip(pkg).stBody.stC2SCreateRoom;
        Assert.Equal((-300, "10.0.0.1:7777", ulong.MaxValue, 2), (req.iIArg, req.szHost, req.ullGameVersion, req.iPlat));

        CsPkg list = RoundTrip(RoomList());
        // 1026 pins the numeric value that the room-list response command carries.
        Assert.Equal((1026, -7, 2), (list.stHead.iCmd, list.stHead.iSeq, list.stBody.stS2CRoomListRsp.iRoomCnt));
        RoomInfo room = list.stBody.stS2CRoomListRsp.astRoomList[1];
        Assert.Equal((0x1234567890ABCDEFUL, "Raum ü", 3, "host:1"), (room.ullRoomID, room.szName, room.iCurPlayer, room.szHost));
    }

    [Fact]
    public void PacketCutShortUnpacksToAnError()
    {
        byte[] buf = new byte[65536];
        int used = 0, read = 0;
        RoomList().packTLV(ref buf, buf.Length, ref used, true);
        // Bytes 1 to 4 are rewritten as a big-endian count equal to cut, so the packet announces
        // 10 bytes fewer than were packed. For example, used 300 gives cut 290, stored as 00 00 01
        // 22.
        int cut = used - 10;
        buf[1] = (byte)(cut >> 24); buf[2] = (byte)(cut >> 16); buf[3] = (byte)(cut >> 8); buf[4] = (byte)cut;
        Assert.NotEqual(TdrError.ErrorType.TDR_NO_ERROR, new CsPkg().unpackTLV(ref buf, cut, ref read));
        // Handing over one byte less than the announced length must fail specifically as a short
        // read.
        Assert.Equal(TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ, new CsPkg().unpackTLV(ref buf, cut - 1, ref read));
    }
}
