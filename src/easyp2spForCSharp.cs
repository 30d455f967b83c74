/*
 * Managed wrappers over a native peer-to-peer networking library, with every operation forwarded
 * to easyp2spPINVOKE. CommStat wraps one native statistics record. It keeps the record's address
 * in a HandleRef, each property reads or writes the native field on every access, and an ownership
 * flag decides whether Dispose frees it. The static easyp2sp class covers module setup, user
 * activation, callbacks and messaging. Calls taking UserInfo or SessionInfo wrappers pass their
 * native handles and, once the native call returns, rethrow any exception queued during it. The X
 * variants take raw ulong ids and skip that check.
 */
using System;
using System.Runtime.InteropServices;

public class CommStat : IDisposable
{
    /// <summary>
    /// Pairs the native address with this wrapper so the wrapper stays reachable while a native
    /// call uses it. Dispose resets it to a zero handle.
    /// </summary>
    private HandleRef swigCPtr;
    /// <summary>
    /// True only when this wrapper must free the native record. The public constructor sets it,
    /// while the internal one takes the caller's choice.
    /// </summary>
    protected bool swigCMemOwn;

    /// <summary>
    /// No value is cached: every get and set goes straight to the native record, so readings
    /// reflect whatever the native side last wrote.
    /// </summary>
    public uint delay_avg
    {
        get
        {
            return easyp2spPINVOKE.CommStat_delay_avg_get(swigCPtr);
        }
        set
        {
            easyp2spPINVOKE.CommStat_delay_avg_set(swigCPtr, value);
        }
    }

    public uint amp_avg
    {
        get
        {
            return easyp2spPINVOKE.CommStat_amp_avg_get(swigCPtr);
        }
        set
        {
            easyp2spPINVOKE.CommStat_amp_avg_set(swigCPtr, value);
        }
    }

    public uint upload_lost
    {
        get
        {
            return easyp2spPINVOKE.CommStat_upload_lost_get(swigCPtr);
        }
        set
        {
            easyp2spPINVOKE.CommStat_upload_lost_set(swigCPtr, value);
        }
    }

    public uint download_lost
    {
        get
        {
            return easyp2spPINVOKE.CommStat_download_lost_get(swigCPtr);
        }
        set
        {
            easyp2spPINVOKE.CommStat_download_lost_set(swigCPtr, value);
        }
    }

    public uint send_bytes
    {
        get
        {
            return easyp2spPINVOKE.CommStat_send_bytes_get(swigCPtr);
        }
        set
        {
            easyp2spPINVOKE.CommStat_send_bytes_set(swigCPtr, value);
        }
    }

    public uint send_packages
    {
        get
        {
            return easyp2spPINVOKE.CommStat_send_packages_get(swigCPtr);
        }
        set
        {
            easyp2spPINVOKE.CommStat_send_packages_set(swigCPtr, value);
        }
    }

    public uint recv_bytes
    {
        get
        {
            return easyp2spPINVOKE.CommStat_recv_bytes_get(swigCPtr);
        }
        set
        {
            easyp2spPINVOKE.CommStat_recv_bytes_set(swigCPtr, value);
        }
    }

    public uint recv_packages
    {
        get
        {
            return easyp2spPINVOKE.CommStat_recv_packages_get(swigCPtr);
        }
        set
        {
            easyp2spPINVOKE.CommStat_recv_packages_set(swigCPtr, value);
        }
    }

    /// <summary>
    /// Wraps an existing native pointer. Pass false when the native side keeps ownership, so
    /// Dispose only drops the handle.
    /// </summary>
    internal CommStat(IntPtr cPtr, bool cMemoryOwn)
    {
        swigCMemOwn = cMemoryOwn;
        swigCPtr = new HandleRef(this, cPtr);
    }

    /// <summary>
    /// A null wrapper maps to a zero handle, so the native side receives a null pointer rather than
    /// the call failing in managed code.
    /// </summary>
    internal static HandleRef getCPtr(CommStat obj)
    {
        return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    /// <summary>
    /// Runs Dispose so an owned native record is still freed if the caller never disposes.
    /// </summary>
    ~CommStat()
    {
        Dispose();
    }

    /// <summary>
    /// The lock serialises concurrent Dispose calls. Clearing swigCMemOwn before delete_CommStat
    /// and zeroing the handle make any repeat call skip both steps, so the record is deleted at
    /// most once. SuppressFinalize then stops the finalizer from running Dispose again.
    /// </summary>
    public virtual void Dispose()
    {
        lock (this)
        {
            if (swigCPtr.Handle != IntPtr.Zero)
            {
                if (swigCMemOwn)
                {
                    swigCMemOwn = false;
                    easyp2spPINVOKE.delete_CommStat(swigCPtr);
                }
                swigCPtr = new HandleRef(null, IntPtr.Zero);
            }
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Allocates a fresh native record and takes ownership of it, so Dispose deletes it.
    /// </summary>
    public CommStat() : this(easyp2spPINVOKE.new_CommStat(), true)
    {
    }
}

public class easyp2sp
{
    /// <summary>
    /// These constants are fetched from the native library on each access rather than stored here.
    /// </summary>
    public static uint SCOPE_ID_WEGAME
    {
        get
        {
            return easyp2spPINVOKE.SCOPE_ID_WEGAME_get();
        }
    }

    public static uint SCOPE_ID_GAME_CONSOLE
    {
        get
        {
            return easyp2spPINVOKE.SCOPE_ID_GAME_CONSOLE_get();
        }
    }

    public static byte MESSAGE_FLAG_GAME_DATA
    {
        get
        {
            return easyp2spPINVOKE.MESSAGE_FLAG_GAME_DATA_get();
        }
    }

    public static byte MESSAGE_FLAG_USER_BASE
    {
        get
        {
            return easyp2spPINVOKE.MESSAGE_FLAG_USER_BASE_get();
        }
    }

    /// <summary>
    /// The raw native int is cast to ResultKind unchecked, so a value with no matching member still
    /// comes through. A queued exception is thrown before any result is returned.
    /// </summary>
    public static ResultKind ModuleInit(uint scope_id, UserInfo user_id)
    {
        int raw = easyp2spPINVOKE.ModuleInit(scope_id, UserInfo.getCPtr(user_id));
        if (easyp2spPINVOKE.SWIGPendingException.Pending) throw easyp2spPINVOKE.SWIGPendingException.Retrieve();
        return (ResultKind)raw;
    }

    public static void ModuleCleanup()
    {
        easyp2spPINVOKE.ModuleCleanup();
    }

    public static void SetEnvironment(string env_buf, int env_buf_len)
    {
        easyp2spPINVOKE.SetEnvironment(env_buf, env_buf_len);
    }

    public static ulong GetMasterUserId()
    {
        return easyp2spPINVOKE.GetMasterUserId();
    }

    public static uint GetScopeId()
    {
        return easyp2spPINVOKE.GetScopeId();
    }

    public static ulong GetGameId()
    {
        return easyp2spPINVOKE.GetGameId();
    }

    /// <summary>
    /// Takes a UserInfo wrapper; ActivateUserIdX below takes the raw id and does no
    /// pending-exception check.
    /// </summary>
    public static void ActivateUserId(UserInfo user_id)
    {
        easyp2spPINVOKE.ActivateUserId(UserInfo.getCPtr(user_id));
        if (easyp2spPINVOKE.SWIGPendingException.Pending) throw easyp2spPINVOKE.SWIGPendingException.Retrieve();
    }

    public static void ActivateUserIdX(ulong user_id)
    {
        easyp2spPINVOKE.ActivateUserIdX(user_id);
    }

    public static void InactivateUserId(UserInfo user_id)
    {
        easyp2spPINVOKE.InactivateUserId(UserInfo.getCPtr(user_id));
        if (easyp2spPINVOKE.SWIGPendingException.Pending) throw easyp2spPINVOKE.SWIGPendingException.Retrieve();
    }

    public static void InactivateUserIdX(ulong user_id)
    {
        easyp2spPINVOKE.InactivateUserIdX(user_id);
    }

    /// <summary>
    /// Registration is keyed by both the callback and message_flag, and
    /// UnRegisterNetworkingCallback takes the same pair.
    /// </summary>
    public static void RegisterNetworkingCallback(INetworkingCallback cb, byte message_flag)
    {
        easyp2spPINVOKE.RegisterNetworkingCallback(INetworkingCallback.getCPtr(cb), message_flag);
    }

    public static void UnRegisterNetworkingCallback(INetworkingCallback cb, byte message_flag)
    {
        easyp2spPINVOKE.UnRegisterNetworkingCallback(INetworkingCallback.getCPtr(cb), message_flag);
    }

    /// <summary>
    /// A zero pointer comes back as null. Otherwise the wrapper is built with false, marking it as
    /// not owning the handle, and ReleaseInfoHandle is the call that hands it back.
    /// </summary>
    public static INetworkingInfo GetInfoHandle()
    {
        IntPtr cPtr = easyp2spPINVOKE.GetInfoHandle();
        return (cPtr == IntPtr.Zero) ? null : new INetworkingInfo(cPtr, false);
    }

    public static void ReleaseInfoHandle(INetworkingInfo handle)
    {
        easyp2spPINVOKE.ReleaseInfoHandle(INetworkingInfo.getCPtr(handle));
    }

    /// <summary>
    /// cmd is passed as its int value, and argp is forwarded untouched as a raw pointer whose
    /// contents the native side interprets.
    /// </summary>
    public static bool IoCtlSession(SessionInfo sess, IoCtlSessCmd cmd, IntPtr argp)
    {
        bool ret = easyp2spPINVOKE.IoCtlSession(SessionInfo.getCPtr(sess), (int)cmd, argp);
        if (easyp2spPINVOKE.SWIGPendingException.Pending) throw easyp2spPINVOKE.SWIGPendingException.Retrieve();
        return ret;
    }

    /// <summary>
    /// data is a raw pointer to len bytes. If it points into managed memory, that memory must stay
    /// pinned for the whole call.
    /// </summary>
    public static bool SendPackageToUser(UserInfo sender_user_id, UserInfo receiver_user_id, IntPtr data, int len, bool reliable, uint message_type, byte message_flag)
    {
        bool ret = easyp2spPINVOKE.SendPackageToUser(UserInfo.getCPtr(sender_user_id), UserInfo.getCPtr(receiver_user_id), data, len, reliable, message_type, message_flag);
        if (easyp2spPINVOKE.SWIGPendingException.Pending) throw easyp2spPINVOKE.SWIGPendingException.Retrieve();
        return ret;
    }

    /// <summary>
    /// Same send using raw ids. Its bool result is returned directly, with no pending-exception
    /// check.
    /// </summary>
    public static bool SendPackageToUserX(ulong sender_user_id, ulong receiver_user_id, IntPtr data, int len, bool reliable, uint message_type, byte message_flag)
    {
        return easyp2spPINVOKE.SendPackageToUserX(sender_user_id, receiver_user_id, data, len, reliable, message_type, message_flag);
    }

    public static void AcceptUserRequest(UserInfo local_user_id, UserInfo peer_user_id, byte message_flag)
    {
        easyp2spPINVOKE.AcceptUserRequest(UserInfo.getCPtr(local_user_id), UserInfo.getCPtr(peer_user_id), message_flag);
        if (easyp2spPINVOKE.SWIGPendingException.Pending) throw easyp2spPINVOKE.SWIGPendingException.Retrieve();
    }

    public static void AcceptUserRequestX(ulong local_user_id, ulong peer_user_id, byte message_flag)
    {
        easyp2spPINVOKE.AcceptUserRequestX(local_user_id, peer_user_id, message_flag);
    }

    public static void BlockMessageType(UserInfo local_user_id, uint message_type, byte message_flag)
    {
        easyp2spPINVOKE.BlockMessageType(UserInfo.getCPtr(local_user_id), message_type, message_flag);
        if (easyp2spPINVOKE.SWIGPendingException.Pending) throw easyp2spPINVOKE.SWIGPendingException.Retrieve();
    }

    public static void BlockMessageTypeX(ulong local_user_id, uint message_type, byte message_flag)
    {
        easyp2spPINVOKE.BlockMessageTypeX(local_user_id, message_type, message_flag);
    }

    public static void UnblockMessageType(UserInfo local_user_id, uint message_type, byte message_flag)
    {
        easyp2spPINVOKE.UnblockMessageType(UserInfo.getCPtr(local_user_id), message_type, message_flag);
        if (easyp2spPINVOKE.SWIGPendingException.Pending) throw easyp2spPINVOKE.SWIGPendingException.Retrieve();
    }

    public static void UnblockMessageTypeX(ulong local_user_id, uint message_type, byte message_flag)
    {
        easyp2spPINVOKE.UnblockMessageTypeX(local_user_id, message_type, message_flag);
    }

    /// <summary>
    /// Ends the session between the two users for the given message flag; CloseUserSessionX does
    /// the same with raw ids.
    /// </summary>
    public static void CloseUserSession(UserInfo local_user_id, UserInfo peer_user_id, byte message_flag)
    {
        easyp2spPINVOKE.CloseUserSession(UserInfo.getCPtr(local_user_id), UserInfo.getCPtr(peer_user_id), message_flag);
        if (easyp2spPINVOKE.SWIGPendingException.Pending) throw easyp2spPINVOKE.SWIGPendingException.Retrieve();
    }

    public static void CloseUserSessionX(ulong local_user_id, ulong peer_user_id, byte message_flag)
    {
        easyp2spPINVOKE.CloseUserSessionX(local_user_id, peer_user_id, message_flag);
    }
}
