/*
 * Defines numeric protocol constants (buffer and string sizes, room and match limits, connection
 * states, error and result codes, command groups and command ids, account kinds) and an Err
 * message that converts to and from the TDR TLV byte format. Err holds eight numeric fields and
 * one word of presence bits. packTLV(byte[]) writes a magic byte that selects varint or
 * fixed-width encoding and reserves a length slot. It then has the inner packTLV emit every field
 * as a tag followed by a value, and finally fills in the total length. unpackTLV(byte[]) reverses
 * this: it reads the magic to pick the encoding, checks the stored length against the buffer and
 * passes the field area to the inner unpackTLV, which sets a presence bit for each field it reads.
 * visualize renders all fields as labelled text.
 */
using tsf4g_tdr_csharp;

namespace dorbero {
/// <summary>
/// Shared size limits for buffers, strings and ranking, plus three scene ids; each value is a
/// compile-time int constant.
/// </summary>
public class MACROS_BASEPROTO
{
		/// <summary>
		/// BUF_LEN has the same value as BUF_LEN_65536, so code using either name gets an identical
		/// size.
		/// </summary>
		public const int BUF_LEN =	65536;
		public const int BUF_LEN_128 = 128;
		public const int BUF_LEN_1024	=	1024;
		public const int BUF_LEN_4096 =	4096;
		public const int BUF_LEN_8192	=	8192;
		public const int BUF_LEN_32768 =	32768;
		public const int BUF_LEN_65536 =	65536;
		public const int BUF_LEN_131072 =	131072;
		public const int BUF_LEN_102400	=	102400;
		public const int BUF_LEN_1024000	=	1024000;

		public const int	IPSTR_LEN	=	64;
		public const int	NAME_LEN	=	32;
		public const int	CMD_LEN	=	128;
		public const int	DEVID_LEN =	64;
		public const int	DEV_LEN	=	2;
		public const int	OPENID_LEN=	256;
		public const int URL_LEN =   512;
		public const int  SCENE_LEN = 1024;

		public const int	RANK_COUNT	=	100;

		public const int SCENE_1 =  1;
		public const int SCENE_2 =  2;
		public const int SCENE_3 =  3;

}

/// <summary>
/// Client protocol constants: room and match limits, connection-state values, error and result
/// codes, command-group numbers, per-command ids and account kinds.
/// </summary>
public class MACROS_CLIPROTO
{
		public const int MAX_ROOM_CNT          = 238;
		public const int MAX_MATCH_USER        = 14;

		/// <summary>
		/// The eCLIGNT values 0 to 2 form one small state set, with None at zero.
		/// </summary>
		public const int eCLIGNT_None          =    0;
		public const int eCLIGNT_Connected     =    1;
		public const int eCLIGNT_Relay         =    2;

		/// <summary>
		/// The eCLIGEC codes run 0 to 3, and the eCLILOR codes below continue at 4 to 6, so no two
		/// codes in these sets share a number.
		/// </summary>
		public const int	eCLIGEC_None         =    0; 
		public const int	eCLIGEC_NoOpenLgc      =    1; 
		public const int	eCLIGEC_ExpNegative    =    2; 
		public const int	eCLIGEC_ExpNotEnough   =    3; 

		public const int	eCLILOR_OutOfPool      =    4; 
		public const int	eCLILOR_OutOfPoolA     =    5; 
		public const int	eCLILOR_NoRoomCap      =    6; 
		
		public const int CS_CMD_GROUP_SYS =	1;
		public const int CS_CMD_GROUP_CREAT =	2;
		public const int CS_CMD_GROUP_LOGIN =	3;
		public const int CS_CMD_GROUP_ROOM =	4;
		public const int CS_CMD_GROUP_MATCH =	5;

		/// <summary>
		/// CS_CMD_GROUP_MAX is 49, well above the five groups numbered 1 to 5 here.
		/// </summary>
		public const int CS_CMD_GROUP_MAX =	49;

		/// <summary>
		/// Command ids come in C2S and S2C pairs where a request has a reply, for example
		/// C2S_CMD_CREATE_ROOM_REQ 1027 and S2C_CMD_CREATE_ROOM_RSP 1028; some ids, such as
		/// C2S_CMD_DESTROY_ROOM_REQ, have no matching reply constant here.
		/// </summary>
		public const int	S2C_CMD_NOTIFY          =	337;
		public const int	S2C_CMD_ERR             =	338;
		public const int	S2C_CMD_STOP            =	339;

		public const int	C2S_CMD_GMCMD           =	513;
		public const int	S2C_CMD_GMCMD           =	593;

		public const int	C2S_CMD_CHECKVALIDITY       =	769;
		public const int	S2C_CMD_INIT_PKG            =	770;
		public const int	S2C_CMD_UDP_PING            =	771;
		public const int	C2S_CMD_UDP_PING            =	772;

		public const int	C2S_CMD_GET_ROOM_LIST_REQ     =	1025;
		public const int	S2C_CMD_GET_ROOM_LIST_RSP     =	1026;
		public const int	C2S_CMD_CREATE_ROOM_REQ       =	1027;
		public const int	S2C_CMD_CREATE_ROOM_RSP       =	1028;
		public const int	C2S_CMD_DESTROY_ROOM_REQ      =	1029;
		public const int	C2S_CMD_JOIN_ROOM_REQ         =	1030;
		public const int	S2C_CMD_JOIN_ROOM_RSP         =	1031;
		public const int	C2S_CMD_ROOM_PING_REQ         =	1032;
		public const int	S2C_CMD_TRY_JOIN_ROOM_NTF     =	1033;
		public const int	C2S_CMD_ALLOW_JOIN_ROOM_REQ   =	1040;

		public const int	S2C_CMD_MATCH_BEGIN_RSP       =	1282;
		public const int	S2C_CMD_MATCH_RESULT_NTF      =	1283;
		public const int	C2S_CMD_MATCH_KEEP_REQ        =	1284;
		public const int	C2S_CMD_MATCH_CANCEL_REQ      =	1286;
		public const int	C2S_CMD_MATCH_SVR_READY_REQ   =	1287;

		public const int	C2S_CMD_PROOFSEQ              =	4356;
		public const int	C2S_CMD_PING                  =	4361;
		public const int	S2C_CMD_PING                  =	4439;

		/// <summary>
		/// Account kinds: 0 for an app account and 1 to 3 for the guest variants.
		/// </summary>
		public const int APP_ACCOUNT = 0;
		public const int WIN32_GUEST = 1;
		public const int IOS_GUEST = 2;
		public const int ANDROID_GUEST = 3;

}


/// <summary>
/// Error message with an operation code, an error code and six arguments; four arguments are
/// 32-bit, one is a signed 64-bit value and one is an unsigned 64-bit value. Presence is tracked in
/// has_bits_, but packing and visualizing write every field whatever its bit holds.
/// </summary>
public class Err : tsf4g_csharp_interface, IPackable, IUnpackable {
	  public int iOp;
  	  /// <summary>
  	  /// Each field has a has_/set_has_/clear_has_ trio over one bit of has_bits_[0]: Op uses bit 0
  	  /// (0x1), Err bit 1, Arg1 to Arg4 bits 2 to 5, Arg5 bit 6 and Arg6 bit 7 (0x80), which leaves
  	  /// the upper 24 bits unused.
  	  /// </summary>
  	  public  bool has_Op() {
		  return (has_bits_[0] & 0x1u) != 0;
	  }
	  public void set_has_Op() {
		  has_bits_[0] |= 0x00000001u;
	  }
	  private void clear_has_Op() {
		  has_bits_[0] &= ~0x00000001u;
	  }
	  public int iErr;
  	  public  bool has_Err() {
		  return (has_bits_[0] & 0x2u) != 0;
	  }
	  public void set_has_Err() {
		  has_bits_[0] |= 0x00000002u;
	  }
	  private void clear_has_Err() {
		  has_bits_[0] &= ~0x00000002u;
	  }
	  public int iArg1;
  	  public  bool has_Arg1() {
		  return (has_bits_[0] & 0x4u) != 0;
	  }
	  public void set_has_Arg1() {
		  has_bits_[0] |= 0x00000004u;
	  }
	  private void clear_has_Arg1() {
		  has_bits_[0] &= ~0x00000004u;
	  }
	  public int iArg2;
  	  public  bool has_Arg2() {
		  return (has_bits_[0] & 0x8u) != 0;
	  }
	  public void set_has_Arg2() {
		  has_bits_[0] |= 0x00000008u;
	  }
	  private void clear_has_Arg2() {
		  has_bits_[0] &= ~0x00000008u;
	  }
	  public int iArg3;
  	  public  bool has_Arg3() {
		  return (has_bits_[0] & 0x10u) != 0;
	  }
	  public void set_has_Arg3() {
		  has_bits_[0] |= 0x00000010u;
	  }
	  private void clear_has_Arg3() {
		  has_bits_[0] &= ~0x00000010u;
	  }
	  public int iArg4;
  	  public  bool has_Arg4() {
		  return (has_bits_[0] & 0x20u) != 0;
	  }
	  public void set_has_Arg4() {
		  has_bits_[0] |= 0x00000020u;
	  }
	  private void clear_has_Arg4() {
		  has_bits_[0] &= ~0x00000020u;
	  }
	  /// <summary>
	  /// 64-bit signed, so it is written with writeVarInt64 or writeInt64 and read back with the
	  /// matching 64-bit readers.
	  /// </summary>
	  public long llArg5;
  	  public  bool has_Arg5() {
		  return (has_bits_[0] & 0x40u) != 0;
	  }
	  public void set_has_Arg5() {
		  has_bits_[0] |= 0x00000040u;
	  }
	  private void clear_has_Arg5() {
		  has_bits_[0] &= ~0x00000040u;
	  }
	  /// <summary>
	  /// 64-bit unsigned, so it goes through the UInt64 writers and readers rather than the signed
	  /// ones.
	  /// </summary>
	  public ulong ullArg6;
  	  public  bool has_Arg6() {
		  return (has_bits_[0] & 0x80u) != 0;
	  }
	  public void set_has_Arg6() {
		  has_bits_[0] |= 0x00000080u;
	  }
	  private void clear_has_Arg6() {
		  has_bits_[0] &= ~0x00000080u;
	  }
	  /// <summary>
	  /// One 32-bit word is enough because this type has only eight optional fields; a fresh Err
	  /// starts with every bit clear.
	  /// </summary>
	  private uint[] has_bits_ = new uint[1];
	  /// <summary>
	  /// Nothing is initialised here; all fields keep their C# defaults of zero.
	  /// </summary>
	  public TdrError.ErrorType construct() { return TdrError.ErrorType.TDR_NO_ERROR; }

	  /// <summary>
	  /// Writes a complete message into buffer: the magic byte, a 4-byte length slot and then the
	  /// fields. On success, used receives the total bytes written. size must not exceed the array
	  /// length, otherwise the call fails before anything is written.
	  /// </summary>
	  public TdrError.ErrorType packTLV(ref byte[] buffer, int size, ref int used, bool useVarInt) {
	  	if (null == buffer || 0 == buffer.GetLength(0) || size > buffer.GetLength(0)) {
		    TdrDebug.tdrTrace();
		  	return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
	  	}
	  	TdrWriteBuf destBuf = new TdrWriteBuf(ref buffer, size);

	  	TdrError.ErrorType iRet = TdrError.ErrorType.TDR_NO_ERROR;

		// The magic byte records the encoding for the whole message: 170 means varint values and
		// 153 means fixed-width values. unpackTLV relies on these same two numbers.
		if (useVarInt) {
	  		iRet = destBuf.writeUInt8(170);
		} else {
	  		iRet = destBuf.writeUInt8(153);
		}
	  	if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    TdrDebug.tdrTrace();
	  		return iRet;
	  	}

		// Records the offset just after the magic byte, which is 1 for a fresh buffer, so the
		// length can be written there once the fields are known.
		int uiLenPos = destBuf.getUsedSize();
	  	// Skips four bytes now so the fields follow the slot; the final length overwrites this
	  	// gap.
	  	iRet = destBuf.reserve(sizeof(int));
	   	if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    TdrDebug.tdrTrace();
	  		return iRet;
		}

	  	iRet = packTLV(ref destBuf, useVarInt);
	  	if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
	   		TdrDebug.tdrTrace();
	  		return iRet;
		}

	  	// used counts everything, including the magic byte and the length slot. For example, 50
	  	// bytes of fields give used = 55.
	  	used = destBuf.getUsedSize();

		// Writes the total, 55 in the example, at the saved offset. unpackTLV later compares this
		// number with the size it is given.
		destBuf.writeInt32(used, uiLenPos);
	    
	  	return iRet;
	  }

	  /// <summary>
	  /// Appends all eight fields in id order 1 to 8, each as a tag and then a value, and stops at
	  /// the first write error. Presence bits are not checked, so a zero field is still written.
	  /// </summary>
	  public TdrError.ErrorType packTLV(ref TdrWriteBuf destBuf, bool useVarInt) {
	  	TdrError.ErrorType iRet = TdrError.ErrorType.TDR_NO_ERROR;
		if (useVarInt) {
 		  	// The tag joins field id 1 with a wire type id. In both modes the tag itself is
 		  	// written as a varint; only the value's encoding depends on useVarInt.
 		  	uint iActualTag = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
 		  	iRet = destBuf.writeVarUInt32(iActualTag);
 		  	if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
		   		return iRet;
			}

	 		iRet = destBuf.writeVarInt32(iOp);
	 		if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
  		  		return iRet;
	  		}
		} else {
 		  	// In fixed mode, 32-bit fields are tagged as 4-byte values and written as plain Int32.
 		  	uint iActualTag = TdrTLV.makeTag(1, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
 		  	iRet = destBuf.writeVarUInt32(iActualTag);
 		  	if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
		   		return iRet;
			}

	 		iRet = destBuf.writeInt32(iOp);
	 		if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
  		  		return iRet;
	  		}
		}


		if (useVarInt) {
 		  	uint iActualTag = TdrTLV.makeTag(2, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
 		  	iRet = destBuf.writeVarUInt32(iActualTag);
 		  	if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
		   		return iRet;
			}

	 		iRet = destBuf.writeVarInt32(iErr);
	 		if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
  		  		return iRet;
	  		}
		} else {
 		  	uint iActualTag = TdrTLV.makeTag(2, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
 		  	iRet = destBuf.writeVarUInt32(iActualTag);
 		  	if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
		   		return iRet;
			}

	 		iRet = destBuf.writeInt32(iErr);
	 		if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
  		  		return iRet;
	  		}
		}


		if (useVarInt) {
 		  	uint iActualTag = TdrTLV.makeTag(3, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
 		  	iRet = destBuf.writeVarUInt32(iActualTag);
 		  	if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
		   		return iRet;
			}

	 		iRet = destBuf.writeVarInt32(iArg1);
	 		if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
  		  		return iRet;
	  		}
		} else {
 		  	uint iActualTag = TdrTLV.makeTag(3, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
 		  	iRet = destBuf.writeVarUInt32(iActualTag);
 		  	if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
		   		return iRet;
			}

	 		iRet = destBuf.writeInt32(iArg1);
	 		if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
  		  		return iRet;
	  		}
		}


		if (useVarInt) {
 		  	uint iActualTag = TdrTLV.makeTag(4, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
 		  	iRet = destBuf.writeVarUInt32(iActualTag);
 		  	if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
		   		return iRet;
			}

	 		iRet = destBuf.writeVarInt32(iArg2);
	 		if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
  		  		return iRet;
	  		}
		} else {
 		  	uint iActualTag = TdrTLV.makeTag(4, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
 		  	iRet = destBuf.writeVarUInt32(iActualTag);
 		  	if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
		   		return iRet;
			}

	 		iRet = destBuf.writeInt32(iArg2);
	 		if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
  		  		return iRet;
	  		}
		}


		if (useVarInt) {
 		  	uint iActualTag = TdrTLV.makeTag(5, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
 		  	iRet = destBuf.writeVarUInt32(iActualTag);
 		  	if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
		   		return iRet;
			}

	 		iRet = destBuf.writeVarInt32(iArg3);
	 		if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
  		  		return iRet;
	  		}
		} else {
 		  	uint iActualTag = TdrTLV.makeTag(5, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
 		  	iRet = destBuf.writeVarUInt32(iActualTag);
 		  	if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
		   		return iRet;
			}

	 		iRet = destBuf.writeInt32(iArg3);
	 		if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
  		  		return iRet;
	  		}
		}


		if (useVarInt) {
 		  	uint iActualTag = TdrTLV.makeTag(6, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
 		  	iRet = destBuf.writeVarUInt32(iActualTag);
 		  	if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
		   		return iRet;
			}

	 		iRet = destBuf.writeVarInt32(iArg4);
	 		if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
  		  		return iRet;
	  		}
		} else {
 		  	uint iActualTag = TdrTLV.makeTag(6, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_4_BYTE);
 		  	iRet = destBuf.writeVarUInt32(iActualTag);
 		  	if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
		   		return iRet;
			}

	 		iRet = destBuf.writeInt32(iArg4);
	 		if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
  		  		return iRet;
	  		}
		}


		if (useVarInt) {
 		  	uint iActualTag = TdrTLV.makeTag(7, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
 		  	iRet = destBuf.writeVarUInt32(iActualTag);
 		  	if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
		   		return iRet;
			}

	 		// In varint mode the 64-bit fields keep the VARINT type id and use the 64-bit varint
	 		// writers.
	 		iRet = destBuf.writeVarInt64(llArg5);
	 		if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
  		  		return iRet;
	  		}
		} else {
 		  	// In fixed mode the 64-bit fields are tagged as 8-byte values, unlike the 4-byte tags
 		  	// used for the int fields.
 		  	uint iActualTag = TdrTLV.makeTag(7, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);
 		  	iRet = destBuf.writeVarUInt32(iActualTag);
 		  	if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
		   		return iRet;
			}

	 		iRet = destBuf.writeInt64(llArg5);
	 		if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
  		  		return iRet;
	  		}
		}


		if (useVarInt) {
 		  	uint iActualTag = TdrTLV.makeTag(8, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_VARINT);
 		  	iRet = destBuf.writeVarUInt32(iActualTag);
 		  	if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
		   		return iRet;
			}

	 		iRet = destBuf.writeVarUInt64(ullArg6);
	 		if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
  		  		return iRet;
	  		}
		} else {
 		  	uint iActualTag = TdrTLV.makeTag(8, TdrTLV.TdrTLVTypeId.TDR_TYPE_ID_8_BYTE);
 		  	iRet = destBuf.writeVarUInt32(iActualTag);
 		  	if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
		   		return iRet;
			}

	 		iRet = destBuf.writeUInt64(ullArg6);
	 		if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    	TdrDebug.tdrTrace();
  		  		return iRet;
	  		}
		}

	  	return iRet;
	  }

	  /// <summary>
	  /// Reads one message from buffer and stores the bytes consumed in used. It rejects a bad
	  /// buffer, a size under the TLV minimum, an unknown magic byte, or a stored length larger
	  /// than size.
	  /// </summary>
	  public TdrError.ErrorType unpackTLV(ref byte[] buffer, int size, ref int used) {
	   	if (null == buffer || 0 == buffer.GetLength(0) || size > buffer.GetLength(0)) {
		    TdrDebug.tdrTrace();
	   		return TdrError.ErrorType.TDR_ERR_INVALID_BUFFER_PARAMETER;
	  	}
	   	if (size < TdrTLV.TLV_MSG_MIN_SIZE) {
		    TdrDebug.tdrTrace();
	   		return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
	  	}
	  	TdrReadBuf srcBuf = new TdrReadBuf(ref buffer, size);
	  	TdrError.ErrorType iRet = TdrError.ErrorType.TDR_NO_ERROR;

	  	byte ucMagic = 0;
	   	bool 	bUseVarInt = true;

	  	// The first byte chooses the encoding for every field; any value other than 170 or 153
	  	// fails with TDR_ERR_BAD_TLV_MAGIC.
	  	iRet = srcBuf.readUInt8(ref ucMagic);
	  	if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    TdrDebug.tdrTrace();
	  		return iRet;
	  	}
	   	if (170 == ucMagic) {
	   		bUseVarInt = true;
	   	} else if (153 == ucMagic) {
	   		bUseVarInt = false;
	   	} else {
		    TdrDebug.tdrTrace();
		   	return TdrError.ErrorType.TDR_ERR_BAD_TLV_MAGIC;
	   	}

	  	// The stored length is the total that packTLV wrote, header included.
	  	int iMsgLen = 0;
		srcBuf.readInt32(ref iMsgLen);
	   	// A stored length of 55 with size 40 means the message is cut short, so the call returns
	   	// TDR_ERR_SHORT_BUF_FOR_READ instead of reading past size.
	   	if (size < iMsgLen) {
		    TdrDebug.tdrTrace();
		   	return TdrError.ErrorType.TDR_ERR_SHORT_BUF_FOR_READ;
	  	}

	  	// Subtracting TLV_MSG_MIN_SIZE turns the whole-message length into the length of the field
	  	// area handed to the inner reader.
	  	iRet = unpackTLV(ref srcBuf, iMsgLen-TdrTLV.TLV_MSG_MIN_SIZE, bUseVarInt);

	  	if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    TdrDebug.tdrTrace();
	   		return iRet;
		}

	  	// Reports how far the read buffer advanced, header included, so callers can step to the
	  	// next message.
	  	used = srcBuf.getUsedSize();

	  	return iRet;
	  }

	  /// <summary>
	  /// Reads tag and value pairs until length bytes after the current position are consumed. A
	  /// length of zero or less is rejected with TDR_ERR_ARG_IS_NULL, so a message with no field
	  /// bytes does not decode.
	  /// </summary>
	  public TdrError.ErrorType unpackTLV(ref TdrReadBuf srcBuf, int length, bool useVarInt) {
	  	if (null == srcBuf || 0 >= length) {
		    TdrDebug.tdrTrace();
		  	return TdrError.ErrorType.TDR_ERR_ARG_IS_NULL;
	  	}

	  	TdrError.ErrorType iRet = TdrError.ErrorType.TDR_NO_ERROR;
	  	uint uiTotalTag = 0;
	  	uint uiFieldId	= 0;

	  	int iReqFields = 0;
	  	int iStartPos = 0;

	  	// The loop bound is relative to this start position, so the field area can begin anywhere
	  	// in srcBuf.
	  	iStartPos = srcBuf.getUsedSize();

	  	while (srcBuf.getUsedSize() < iStartPos + length) {

	  		iRet = srcBuf.readVarUInt32(ref uiTotalTag);
	  		if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		     	TdrDebug.tdrTrace();
			    return iRet;
	  		}
		
		  	// The field id from the tag picks the target member. Fields may arrive in any order,
		  	// and a repeated id overwrites the earlier value.
		  	uiFieldId = TdrTLV.getFieldId(uiTotalTag);
		  	switch(uiFieldId) {
		  		case 1:
		  		{
		   			// Marks the field as present before its value is read, so the bit stays set
		   			// even if that read then fails.
		   			if (!has_Op()) {
							set_has_Op();
					}
			     	
		  			// The value's encoding comes from the magic byte passed down as useVarInt, not
		  			// from the type id inside the tag.
		  			if (useVarInt) {
		  				iRet = srcBuf.readVarInt32(ref iOp);

		  				if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
						   	TdrDebug.tdrTrace();
						   	return iRet;
						}
		  			} else {
		  				iRet = srcBuf.readInt32(ref iOp);

		  				if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
						   	TdrDebug.tdrTrace();
						   	return iRet;
						}
		  			}
				break;
				}
		  		case 2:
		  		{
		   			if (!has_Err()) {
							set_has_Err();
					}
			     	
		  			if (useVarInt) {
		  				iRet = srcBuf.readVarInt32(ref iErr);

		  				if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
						   	TdrDebug.tdrTrace();
						   	return iRet;
						}
		  			} else {
		  				iRet = srcBuf.readInt32(ref iErr);

		  				if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
						   	TdrDebug.tdrTrace();
						   	return iRet;
						}
		  			}
				break;
				}
		  		case 3:
		  		{
		   			if (!has_Arg1()) {
							set_has_Arg1();
					}
			     	
		  			if (useVarInt) {
		  				iRet = srcBuf.readVarInt32(ref iArg1);

		  				if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
						   	TdrDebug.tdrTrace();
						   	return iRet;
						}
		  			} else {
		  				iRet = srcBuf.readInt32(ref iArg1);

		  				if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
						   	TdrDebug.tdrTrace();
						   	return iRet;
						}
		  			}
				break;
				}
		  		case 4:
		  		{
		   			if (!has_Arg2()) {
							set_has_Arg2();
					}
			     	
		  			if (useVarInt) {
		  				iRet = srcBuf.readVarInt32(ref iArg2);

		  				if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
						   	TdrDebug.tdrTrace();
						   	return iRet;
						}
		  			} else {
		  				iRet = srcBuf.readInt32(ref iArg2);

		  				if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
						   	TdrDebug.tdrTrace();
						   	return iRet;
						}
		  			}
				break;
				}
		  		case 5:
		  		{
		   			if (!has_Arg3()) {
							set_has_Arg3();
					}
			     	
		  			if (useVarInt) {
		  				iRet = srcBuf.readVarInt32(ref iArg3);

		  				if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
						   	TdrDebug.tdrTrace();
						   	return iRet;
						}
		  			} else {
		  				iRet = srcBuf.readInt32(ref iArg3);

		  				if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
						   	TdrDebug.tdrTrace();
						   	return iRet;
						}
		  			}
				break;
				}
		  		case 6:
		  		{
		   			if (!has_Arg4()) {
							set_has_Arg4();
					}
			     	
		  			if (useVarInt) {
		  				iRet = srcBuf.readVarInt32(ref iArg4);

		  				if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
						   	TdrDebug.tdrTrace();
						   	return iRet;
						}
		  			} else {
		  				iRet = srcBuf.readInt32(ref iArg4);

		  				if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
						   	TdrDebug.tdrTrace();
						   	return iRet;
						}
		  			}
				break;
				}
		  		case 7:
		  		{
		   			if (!has_Arg5()) {
							set_has_Arg5();
					}
			     	
		  			if (useVarInt) {
		  				iRet = srcBuf.readVarInt64(ref llArg5);

		  				if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
						   	TdrDebug.tdrTrace();
						   	return iRet;
						}
		  			} else {
		  				iRet = srcBuf.readInt64(ref llArg5);

		  				if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
						   	TdrDebug.tdrTrace();
						   	return iRet;
						}
		  			}
				break;
				}
		  		case 8:
		  		{
		   			if (!has_Arg6()) {
							set_has_Arg6();
					}
			     	
		  			if (useVarInt) {
		  				iRet = srcBuf.readVarUInt64(ref ullArg6);

		  				if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
						   	TdrDebug.tdrTrace();
						   	return iRet;
						}
		  			} else {
		  				iRet = srcBuf.readUInt64(ref ullArg6);

		  				if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
						   	TdrDebug.tdrTrace();
						   	return iRet;
						}
		  			}
				break;
				}
		  		// Unknown field ids are skipped using the type id from their tag, so messages that
		  		// carry extra fields still decode.
		  		default:
		  		{
					uint uiTypeId = TdrTLV.getTypeId(uiTotalTag);
					iRet = TdrTLV.skipUnknownFields(ref srcBuf, (TdrTLV.TdrTLVTypeId)uiTypeId);
					if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
						TdrDebug.tdrTrace();
						return iRet;
					}
				break;
		  		}
		  	}
		}

		// A field may run past the end of its area. For example, with length 20, a last value that
		// ends at byte 22 leaves usedSize at start + 22, and the call returns
		// TDR_ERR_UNMATCHED_LENGTH.
		if (srcBuf.getUsedSize() > iStartPos + length) {
			TdrDebug.tdrTrace();
			return TdrError.ErrorType.TDR_ERR_UNMATCHED_LENGTH;
		}

		// iReqFields is never increased and requiredFieldNum returns 0, so this check passes for
		// every input.
		if (iReqFields < requiredFieldNum()) {
			TdrDebug.tdrTrace();
			return TdrError.ErrorType.TDR_ERR_LOST_REQUIRED_FIELD;
		}

	  	return iRet;
	  }

	  /// <summary>
	  /// Err declares no required fields; the comparison in unpackTLV depends on this value.
	  /// </summary>
	  public int requiredFieldNum() { 
	    return 0; 
	  } 

	  /// <summary>
	  /// Returns an empty string because there are no required fields to report.
	  /// </summary>
	  public string getLastLostRequiredFields() { 
	    return "";
	  }



	  /// <summary>
	  /// Renders into a fresh TdrVisualBuf and copies its text to buffer. The text is copied even
	  /// when rendering stops early with an error.
	  /// </summary>
	  public TdrError.ErrorType visualize(ref string buffer, int indent, char separator) {
	  	TdrVisualBuf destBuf = new TdrVisualBuf();
	  	TdrError.ErrorType iRet = visualize(ref destBuf, indent, separator);
	   	buffer = destBuf.getVisualBuf();
	   	return iRet;
	  }

	  /// <summary>
	  /// Prints each field as a "[name]" label with its value, in declaration order, with every
	  /// line indented and separated as the caller asks. Presence bits are not checked, so unset
	  /// fields print as 0.
	  /// </summary>
	  public TdrError.ErrorType visualize(ref TdrVisualBuf destBuf, int indent, char separator) {

	  	TdrError.ErrorType iRet = TdrError.ErrorType.TDR_NO_ERROR;

	  	iRet = TdrBufUtil.printVariable(ref destBuf, indent, separator,  "[iOp]", "{0:d}", iOp);
		if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    TdrDebug.tdrTrace();
	  		return iRet;
	  	}

	  	iRet = TdrBufUtil.printVariable(ref destBuf, indent, separator,  "[iErr]", "{0:d}", iErr);
		if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    TdrDebug.tdrTrace();
	  		return iRet;
	  	}

	  	iRet = TdrBufUtil.printVariable(ref destBuf, indent, separator,  "[iArg1]", "{0:d}", iArg1);
		if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    TdrDebug.tdrTrace();
	  		return iRet;
	  	}

	  	iRet = TdrBufUtil.printVariable(ref destBuf, indent, separator,  "[iArg2]", "{0:d}", iArg2);
		if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    TdrDebug.tdrTrace();
	  		return iRet;
	  	}

	  	iRet = TdrBufUtil.printVariable(ref destBuf, indent, separator,  "[iArg3]", "{0:d}", iArg3);
		if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    TdrDebug.tdrTrace();
	  		return iRet;
	  	}

	  	iRet = TdrBufUtil.printVariable(ref destBuf, indent, separator,  "[iArg4]", "{0:d}", iArg4);
		if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    TdrDebug.tdrTrace();
	  		return iRet;
	  	}

	  	// The 64-bit signed and unsigned fields use the same "{0:d}" format as the int fields.
	  	iRet = TdrBufUtil.printVariable(ref destBuf, indent, separator,  "[llArg5]", "{0:d}", llArg5);
		if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    TdrDebug.tdrTrace();
	  		return iRet;
	  	}

	  	iRet = TdrBufUtil.printVariable(ref destBuf, indent, separator,  "[ullArg6]", "{0:d}", ullArg6);
		if (TdrError.ErrorType.TDR_NO_ERROR != iRet) {
		    TdrDebug.tdrTrace();
	  		return iRet;
	  	}

	  	return iRet;

	  }
	}

}
