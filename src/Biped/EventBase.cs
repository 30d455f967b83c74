/*
 * Defines event payload classes, each carrying an EEvent type plus fields for a room list, a P2P
 * peer, save-point loading, load progress, a lobby room, a readiness or validity check, or
 * gameplay. ToStringContentsLineByLine builds indented multi-line text from the fields.
 * GamePlayEvent adds encode and decode hooks and a registry: Init scans the assembly for classes
 * tagged with GamePlayeEventAttribute and maps each EEvent to its class, and CreateEvent creates
 * an instance from that map.
 */
using Biped.Multiplayer.Photon;
using System;

namespace Biped
{
    public class EventBase
    {
        public EEvent eventType;

        public virtual string ToStringContentsLineByLine(string indent = "    ", int indentCount = 0)
        {
            // 生成缩进字符串
            string currentIndent = "";
            // With the default indent and an indentCount of 2, the prefix is eight spaces.
            for (int i = 0; i < indentCount; i++)
            {
                currentIndent += indent;
            }

            return currentIndent + "eventType: " + eventType.ToString();
        }
    }

    public class EventRoomList : EventBase
    {
        public System.Collections.Generic.List<dorbero.RoomInfo> roomList = new System.Collections.Generic.List<dorbero.RoomInfo>();

    }

    public class EventAddP2PPeer : EventBase
    {
        public UInt64 peerID;
    }

    public class EventLoadSavePoint : EventBase
    {

        public EventLoadSavePoint(EEvent evTy)
        {
            eventType = evTy;
        }

        public uint levelID;
        public uint saveIdx;
    }

    public  class EventLoadProcess : EventBase
    {
        public EventLoadProcess()
        {
            eventType = EEvent.ELevelLoadProcess;
        }

        public  string SceneName;
        public  float process;
        public  SceneOp op_;
        public  bool isDone;
    }

    public class RoomListChangedEvent : EventBase
    {
        public   Lobby.LobbyRoomInfo[] RoomList;
        
        public RoomListChangedEvent(Lobby.LobbyRoomInfo[] roomList)
        {
            eventType = EEvent.ERoomListChanged;
            RoomList = roomList;
        }
        
        public override string ToStringContentsLineByLine(string indent = "    ", int indentCount = 0)
        {
            // 生成缩进字符串
            string currentIndent = "";
            for (int i = 0; i < indentCount; i++)
            {
                currentIndent += indent;
            }

            // The separator has no newline, so all rooms go on a single line. For example, with
            // indentCount 0 and rooms a and b, the text is "eventType: X", then "RoomList:", then
            // "    a    b". A null RoomList makes string.Join throw ArgumentNullException.
            return base.ToStringContentsLineByLine(indent, indentCount)
                   + "\n" + currentIndent + "RoomList:\n" + currentIndent + indent
                   + string.Join(currentIndent + indent, RoomList);

            
        }
    }

    public class LobbyRoomSearchResult:EventBase
    {
        public SearchRet ret_ ;
        public UInt64 roomID;
        public string gameversion;
        public  int playerNum;
        public string roomSeq;
    }
        
    public class LobbyRoomCreateEvent : EventBase
    {
        public CreateResponse response;
        public UInt64 RoomID;
        public UInt64 RoomOwner;
        public string Seq;
    }
        
    public class LobbyRoomEnterEvent : EventBase
    {
        public EnterResponse response;
        public UInt64 RoomID;
        public UInt64 UserPlatformIDWhoEntersInTheRoom;
        public UInt64 OwnerID;
        public string roomSeq;
        public Platform PlatformID;
        public string userPlatformNick;
        
        public UInt64 TriggerID;
        
        public string ToStringContentsLineByLine(string indent = "    ", int indentCount = 0)
        {
            // 生成缩进字符串
            string currentIndent = "";
            for (int i = 0; i < indentCount; i++)
            {
                currentIndent += indent;
            }

            return base.ToStringContentsLineByLine(indent, indentCount)
                   + "\n" + currentIndent + "response: " + response.ToString()
                   + $"\n{currentIndent}RoomID: {RoomID}"
                   + $"\n{currentIndent}TriggerID: {UserPlatformIDWhoEntersInTheRoom}"
                   + $"\n{currentIndent}OwnerID: {OwnerID}"
                   + "\n" + currentIndent + "roomSeq: " + roomSeq;

        }
    }

    public class LobbyRoomMemberChange : EventBase
    {
        public UInt64 RoomID;
        public UInt64 TriggerID;
        public UInt64 OwnerID;
    }

    public class LobbyRoomLeaveEvent : EventBase
    {
        public UInt64 ownerID;
        public  UInt64 UserPlatformIDWhoLeftTheRoom ;
        public  UInt64 RoomID ;
        public  UInt64 TriggerID;

    }
        
    public class LobbyJoinRequest : EventBase
    {
        public UInt64 m_IDFriend;
        public UInt64 m_LobbyID;
        public string roomSeq;
    }
        
    public class LobbyInviteReceive : EventBase
    {
        public UInt64 m_IDFriend;
        public UInt64 m_LobbyID;
        public string nicknameFriend;
        public System.Action acceptAction;
        public System.Action rejectAction;
    }

    public class LobbyReady : EventBase
    {
        public UInt64 readyPlayer;
    }


    public class GameVaildCheck : EventBase
    {
        public UInt64 userID;
        public int p2pConnIdx;
        public int suit;
    }


    public class LevelLoadFinish : EventBase
    {
        public UInt64 finishPlayer;
        public int p2pConnIdx;
    }

    public class GamePlayEvent : EventBase
    {
        public uint sendID;
        public uint sendIndex;
        public EventRange rang;

        public GamePlayEvent(EEvent evTy)
        {
            eventType = evTy;
        }

        public virtual void Encode(WriteStream stream)
        {
        }

        public virtual void Decode(ReadStream stream)
        {
        }

        /// <summary>
        /// Returns null for any type with no registered class, including every type before Init has
        /// run. Activator needs a public parameterless constructor on the registered class, or it
        /// throws MissingMethodException.
        /// </summary>
        public static GamePlayEvent CreateEvent(EEvent type)
        {
            System.Type t;
            if (playEventMap.TryGetValue(type, out t))
            {
                return System.Activator.CreateInstance(t) as GamePlayEvent;
            }
            
            return null;
        }

        public static  GamePlayEvent DecodeEvent(ReadStream stream)
        {
            return null;
        }
        
        
        /// <summary>
        /// This map is static and shared by every caller; Init fills it and CreateEvent reads it.
        /// </summary>
        static System.Collections.Generic.Dictionary<EEvent, System.Type> playEventMap = new System.Collections.Generic.Dictionary<EEvent, System.Type>();
        public static void  Init()
        {
            ClassEnumerator enumer = new ClassEnumerator(typeof(GamePlayeEventAttribute), null, typeof(GamePlayEvent).Assembly, true, false, false);
            foreach (var type in enumer.results)
            {
                // Takes the first matching attribute. Dictionary.Add throws ArgumentException if
                // two classes claim the same EEvent, and so does a second call to Init for every
                // entry.
                GamePlayeEventAttribute statusAttribute = type.GetCustomAttributes(typeof(GamePlayeEventAttribute), true)[0] as GamePlayeEventAttribute;
                playEventMap.Add(statusAttribute.evTy_, type);
            }
        }
    }


    /// <summary>
    /// Because Inherited is false, subclasses of a tagged class do not pick up its event type.
    /// </summary>
    [System.AttributeUsageAttribute(System.AttributeTargets.Class, Inherited = false)]
    class GamePlayeEventAttribute : System.Attribute
    {
        public EEvent evTy_;
        public GamePlayeEventAttribute(EEvent et_)
        {
            evTy_ = et_;
        }
    }

}
