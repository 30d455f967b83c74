// Stand-in for the native P2SP networking library behind the game's SWIG wrappers (easyp2spPINVOKE).
// "Native" structs are kept in a handle table in managed memory. A package sent to a user of this
// module is handed to the registered callback; a package for anyone else is kept for that user.
// Nothing leaves the machine.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public enum ResultKind
{
    Success = 0,
    Failure = 1,
}

public enum NetworkingExceptionKind
{
}

public enum UserIdActivateResultKind
{
}

public enum IoCtlSessCmd
{
}

public static class easyp2spPINVOKE
{
    /// <summary>Exceptions the library queued during a call; this stand-in queues none.</summary>
    public static class SWIGPendingException
    {
        [ThreadStatic] static Exception pending;

        public static bool Pending => pending != null;

        public static Exception Retrieve()
        {
            var e = pending;
            pending = null;
            return e;
        }
    }

    class Native
    {
        public readonly Dictionary<string, object> fields = new Dictionary<string, object>();
        public Delegate[] director;

        public T Get<T>(string name)
        {
            object v;
            return fields.TryGetValue(name, out v) ? (T)v : default(T);
        }
    }

    static readonly object gate = new object();
    static readonly Dictionary<IntPtr, Native> objects = new Dictionary<IntPtr, Native>();
    static long nextHandle = 0x1000;
    static readonly Dictionary<byte, IntPtr> callbacks = new Dictionary<byte, IntPtr>();
    static readonly HashSet<ulong> activeUsers = new HashSet<ulong>();
    static readonly HashSet<KeyValuePair<ulong, ulong>> sessions = new HashSet<KeyValuePair<ulong, ulong>>();
    static readonly Dictionary<ulong, Queue<byte[]>> keptForUser = new Dictionary<ulong, Queue<byte[]>>();
    static readonly HashSet<KeyValuePair<ulong, uint>> blocked = new HashSet<KeyValuePair<ulong, uint>>();
    static ulong masterUser;
    static ulong gameId;
    static uint scopeId;
    static string environment = string.Empty;

    static IntPtr New(params string[] children)
    {
        lock (gate)
        {
            var handle = new IntPtr(nextHandle++);
            var obj = new Native();
            objects[handle] = obj;
            foreach (var child in children)
            {
                obj.fields[child] = New();
            }
            return handle;
        }
    }

    static Native Obj(HandleRef h)
    {
        return Obj(h.Handle);
    }

    /// <summary>
    /// An unknown or deleted handle reads as a new empty struct with default fields, so such a use
    /// goes on silently, where native code would touch memory that holds no such struct.
    /// </summary>
    static Native Obj(IntPtr h)
    {
        lock (gate)
        {
            Native obj;
            objects.TryGetValue(h, out obj);
            return obj ?? new Native();
        }
    }

    static void Delete(HandleRef h)
    {
        lock (gate)
        {
            objects.Remove(h.Handle);
        }
    }

    static T Get<T>(HandleRef h, string name)
    {
        lock (gate)
        {
            return Obj(h).Get<T>(name);
        }
    }

    static void Set(HandleRef h, string name, object value)
    {
        lock (gate)
        {
            Obj(h).fields[name] = value;
        }
    }

    /// <summary>Copies the fields of an embedded struct, as assigning a C struct member does.</summary>
    static void CopyInto(HandleRef h, string name, HandleRef source)
    {
        lock (gate)
        {
            var target = Obj(Obj(h).Get<IntPtr>(name));
            target.fields.Clear();
            foreach (var kv in Obj(source).fields)
            {
                target.fields[kv.Key] = kv.Value;
            }
        }
    }

    static IntPtr NewUser(ulong user)
    {
        lock (gate)
        {
            var h = New();
            Obj(h).fields["user_id"] = user;
            Obj(h).fields["game_id"] = gameId;
            return h;
        }
    }

    public static uint SCOPE_ID_WEGAME_get() => 1;
    public static uint SCOPE_ID_GAME_CONSOLE_get() => 2;
    public static byte MESSAGE_FLAG_GAME_DATA_get() => 1;
    public static byte MESSAGE_FLAG_USER_BASE_get() => 2;

    public static int ModuleInit(uint scope_id, HandleRef user_id)
    {
        lock (gate)
        {
            scopeId = scope_id;
            masterUser = Get<ulong>(user_id, "user_id");
            gameId = Get<ulong>(user_id, "game_id");
            activeUsers.Add(masterUser);
        }
        return (int)ResultKind.Success;
    }

    public static void ModuleCleanup()
    {
        lock (gate)
        {
            activeUsers.Clear();
            sessions.Clear();
            masterUser = 0;
        }
    }

    public static void SetEnvironment(string env_buf, int env_buf_len)
    {
        environment = env_buf ?? string.Empty;
    }

    public static ulong GetMasterUserId() => masterUser;
    public static uint GetScopeId() => scopeId;
    public static ulong GetGameId() => gameId;

    public static void ActivateUserId(HandleRef user_id) => ActivateUserIdX(Get<ulong>(user_id, "user_id"));
    public static void InactivateUserId(HandleRef user_id) => InactivateUserIdX(Get<ulong>(user_id, "user_id"));

    public static void ActivateUserIdX(ulong user_id)
    {
        lock (gate)
        {
            activeUsers.Add(user_id);
        }
    }

    public static void InactivateUserIdX(ulong user_id)
    {
        lock (gate)
        {
            activeUsers.Remove(user_id);
        }
    }

    public static void RegisterNetworkingCallback(HandleRef cb, byte message_flag)
    {
        lock (gate)
        {
            callbacks[message_flag] = cb.Handle;
        }
    }

    public static void UnRegisterNetworkingCallback(HandleRef cb, byte message_flag)
    {
        lock (gate)
        {
            IntPtr current;
            if (callbacks.TryGetValue(message_flag, out current) && current == cb.Handle)
                callbacks.Remove(message_flag);
        }
    }

    public static IntPtr GetInfoHandle() => New();
    public static void ReleaseInfoHandle(HandleRef handle) => Delete(handle);

    /// <summary>No session command is carried out here.</summary>
    public static bool IoCtlSession(HandleRef sess, int cmd, IntPtr argp) => false;

    public static bool SendPackageToUser(HandleRef sender_user_id, HandleRef receiver_user_id, IntPtr data, int len, bool reliable, uint message_type, byte message_flag)
    {
        return SendPackageToUserX(Get<ulong>(sender_user_id, "user_id"), Get<ulong>(receiver_user_id, "user_id"), data, len, reliable, message_type, message_flag);
    }

    public static bool SendPackageToUserX(ulong sender_user_id, ulong receiver_user_id, IntPtr data, int len, bool reliable, uint message_type, byte message_flag)
    {
        if (data == IntPtr.Zero || len < 0)
            return false;
        var bytes = new byte[len];
        Marshal.Copy(data, bytes, 0, len);
        Delegate deliver = null;
        lock (gate)
        {
            if (!activeUsers.Contains(sender_user_id) || blocked.Contains(new KeyValuePair<ulong, uint>(receiver_user_id, message_type)))
                return false;
            IntPtr cb;
            if (activeUsers.Contains(receiver_user_id) && callbacks.TryGetValue(message_flag, out cb))
                deliver = Obj(cb).director?[0];
            if (deliver == null)
            {
                Queue<byte[]> q;
                if (!keptForUser.TryGetValue(receiver_user_id, out q))
                    keptForUser[receiver_user_id] = q = new Queue<byte[]>();
                q.Enqueue(bytes);
                return true;
            }
        }
        IntPtr copy = Marshal.AllocHGlobal(Math.Max(len, 1));
        try
        {
            Marshal.Copy(bytes, 0, copy, len);
            deliver.DynamicInvoke(NewUser(sender_user_id), NewUser(receiver_user_id), copy, len, message_type, message_flag);
        }
        finally
        {
            Marshal.FreeHGlobal(copy);
        }
        return true;
    }

    public static void AcceptUserRequest(HandleRef local_user_id, HandleRef peer_user_id, byte message_flag)
    {
        AcceptUserRequestX(Get<ulong>(local_user_id, "user_id"), Get<ulong>(peer_user_id, "user_id"), message_flag);
    }

    public static void AcceptUserRequestX(ulong local_user_id, ulong peer_user_id, byte message_flag)
    {
        lock (gate)
        {
            sessions.Add(new KeyValuePair<ulong, ulong>(local_user_id, peer_user_id));
        }
    }

    public static void BlockMessageType(HandleRef local_user_id, uint message_type, byte message_flag) => BlockMessageTypeX(Get<ulong>(local_user_id, "user_id"), message_type, message_flag);
    public static void UnblockMessageType(HandleRef local_user_id, uint message_type, byte message_flag) => UnblockMessageTypeX(Get<ulong>(local_user_id, "user_id"), message_type, message_flag);

    public static void BlockMessageTypeX(ulong local_user_id, uint message_type, byte message_flag)
    {
        lock (gate)
        {
            blocked.Add(new KeyValuePair<ulong, uint>(local_user_id, message_type));
        }
    }

    public static void UnblockMessageTypeX(ulong local_user_id, uint message_type, byte message_flag)
    {
        lock (gate)
        {
            blocked.Remove(new KeyValuePair<ulong, uint>(local_user_id, message_type));
        }
    }

    public static void CloseUserSession(HandleRef local_user_id, HandleRef peer_user_id, byte message_flag)
    {
        CloseUserSessionX(Get<ulong>(local_user_id, "user_id"), Get<ulong>(peer_user_id, "user_id"), message_flag);
    }

    public static void CloseUserSessionX(ulong local_user_id, ulong peer_user_id, byte message_flag)
    {
        lock (gate)
        {
            sessions.Remove(new KeyValuePair<ulong, ulong>(local_user_id, peer_user_id));
        }
    }

    public static IntPtr new_CommStat() => New();
    public static void delete_CommStat(HandleRef p) => Delete(p);
    public static uint CommStat_delay_avg_get(HandleRef p) => Get<uint>(p, "delay_avg");
    public static void CommStat_delay_avg_set(HandleRef p, uint v) => Set(p, "delay_avg", v);
    public static uint CommStat_amp_avg_get(HandleRef p) => Get<uint>(p, "amp_avg");
    public static void CommStat_amp_avg_set(HandleRef p, uint v) => Set(p, "amp_avg", v);
    public static uint CommStat_upload_lost_get(HandleRef p) => Get<uint>(p, "upload_lost");
    public static void CommStat_upload_lost_set(HandleRef p, uint v) => Set(p, "upload_lost", v);
    public static uint CommStat_download_lost_get(HandleRef p) => Get<uint>(p, "download_lost");
    public static void CommStat_download_lost_set(HandleRef p, uint v) => Set(p, "download_lost", v);
    public static uint CommStat_send_bytes_get(HandleRef p) => Get<uint>(p, "send_bytes");
    public static void CommStat_send_bytes_set(HandleRef p, uint v) => Set(p, "send_bytes", v);
    public static uint CommStat_send_packages_get(HandleRef p) => Get<uint>(p, "send_packages");
    public static void CommStat_send_packages_set(HandleRef p, uint v) => Set(p, "send_packages", v);
    public static uint CommStat_recv_bytes_get(HandleRef p) => Get<uint>(p, "recv_bytes");
    public static void CommStat_recv_bytes_set(HandleRef p, uint v) => Set(p, "recv_bytes", v);
    public static uint CommStat_recv_packages_get(HandleRef p) => Get<uint>(p, "recv_packages");
    public static void CommStat_recv_packages_set(HandleRef p, uint v) => Set(p, "recv_packages", v);

    public static IntPtr new_UserInfo() => New();
    public static void delete_UserInfo(HandleRef p) => Delete(p);
    public static ulong UserInfo_user_id_get(HandleRef p) => Get<ulong>(p, "user_id");
    public static void UserInfo_user_id_set(HandleRef p, ulong v) => Set(p, "user_id", v);
    public static ulong UserInfo_game_id_get(HandleRef p) => Get<ulong>(p, "game_id");
    public static void UserInfo_game_id_set(HandleRef p, ulong v) => Set(p, "game_id", v);

    public static IntPtr new_SessionInfo() => New("local_user_id", "peer_user_id");
    public static void delete_SessionInfo(HandleRef p) => Delete(p);
    public static IntPtr SessionInfo_local_user_id_get(HandleRef p) => Get<IntPtr>(p, "local_user_id");
    public static void SessionInfo_local_user_id_set(HandleRef p, HandleRef v) => CopyInto(p, "local_user_id", v);
    public static IntPtr SessionInfo_peer_user_id_get(HandleRef p) => Get<IntPtr>(p, "peer_user_id");
    public static void SessionInfo_peer_user_id_set(HandleRef p, HandleRef v) => CopyInto(p, "peer_user_id", v);
    public static byte SessionInfo_message_flag_get(HandleRef p) => Get<byte>(p, "message_flag");
    public static void SessionInfo_message_flag_set(HandleRef p, byte v) => Set(p, "message_flag", v);

    public static IntPtr new_SessionState() => New("state_via_relay", "state_without_relay");
    public static void delete_SessionState(HandleRef p) => Delete(p);
    public static bool SessionState_is_using_relay_get(HandleRef p) => Get<bool>(p, "is_using_relay");
    public static void SessionState_is_using_relay_set(HandleRef p, bool v) => Set(p, "is_using_relay", v);
    public static IntPtr SessionState_state_via_relay_get(HandleRef p) => Get<IntPtr>(p, "state_via_relay");
    public static void SessionState_state_via_relay_set(HandleRef p, HandleRef v) => CopyInto(p, "state_via_relay", v);
    public static IntPtr SessionState_state_without_relay_get(HandleRef p) => Get<IntPtr>(p, "state_without_relay");
    public static void SessionState_state_without_relay_set(HandleRef p, HandleRef v) => CopyInto(p, "state_without_relay", v);

    public static void delete_INetworkingInfo(HandleRef p) => Delete(p);

    /// <summary>True for a session accepted between the two users; no relay is used.</summary>
    public static bool INetworkingInfo_GetSessionState(HandleRef info, HandleRef sess, HandleRef state)
    {
        lock (gate)
        {
            var s = Obj(sess);
            var local = Obj(s.Get<IntPtr>("local_user_id")).Get<ulong>("user_id");
            var peer = Obj(s.Get<IntPtr>("peer_user_id")).Get<ulong>("user_id");
            if (!sessions.Contains(new KeyValuePair<ulong, ulong>(local, peer)))
                return false;
            Obj(state).fields["is_using_relay"] = false;
            return true;
        }
    }

    public static IntPtr new_INetworkingCallback() => New();
    public static void delete_INetworkingCallback(HandleRef p) => Delete(p);

    /// <summary>Keeps the wrapper's overrides; a null entry means the default (do nothing).</summary>
    public static void INetworkingCallback_director_connect(HandleRef self, Delegate onPackage, Delegate onRequest, Delegate onException, Delegate onActivated, Delegate onDeactivated)
    {
        lock (gate)
        {
            Obj(self).director = new[] { onPackage, onRequest, onException, onActivated, onDeactivated };
        }
    }

    public static void INetworkingCallback_OnUserPackageReceived(HandleRef self, HandleRef sender_user_id, HandleRef receiver_user_id, IntPtr data, int len, uint message_type, byte message_flag)
    {
    }

    public static void INetworkingCallback_OnUserRequestNotify(HandleRef self, HandleRef local_user_id, HandleRef peer_user_id, byte message_flag)
    {
    }

    public static void INetworkingCallback_OnNetworkingException(HandleRef self, HandleRef local_user_id, HandleRef peer_user_id, int exception_kind)
    {
    }

    public static void INetworkingCallback_OnUserIdActivated(HandleRef self, HandleRef user_id, int result)
    {
    }

    public static void INetworkingCallback_OnUserIdDeactivated(HandleRef self, HandleRef user_id, int result)
    {
    }
}
