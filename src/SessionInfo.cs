/*
 * Managed view of a native session record that holds the local and peer users and a message flag,
 * where each property read or write goes straight to native memory. A wrapper made by the public
 * constructor owns its native object and deletes it on Dispose or finalization.
 */
using System;
using System.Runtime.InteropServices;

public class SessionInfo : IDisposable
{
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;

    internal SessionInfo(IntPtr cPtr, bool cMemoryOwn)
    {
        swigCMemOwn = cMemoryOwn;
        swigCPtr = new HandleRef(this, cPtr);
    }

    public SessionInfo() : this(easyp2spPINVOKE.new_SessionInfo(), true)
    {
    }

    internal static HandleRef getCPtr(SessionInfo obj)
    {
        return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~SessionInfo()
    {
        Dispose();
    }

    /// <summary>
    /// A second call finds the zero handle and skips deletion, and a wrapper created with
    /// cMemoryOwn set to false never deletes.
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
                    easyp2spPINVOKE.delete_SessionInfo(swigCPtr);
                }
                swigCPtr = new HandleRef(null, IntPtr.Zero);
            }
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Each read returns a new non-owning UserInfo, or null for a zero pointer, so disposing the
    /// result frees nothing.
    /// </summary>
    public UserInfo local_user_id
    {
        get
        {
            IntPtr cPtr = easyp2spPINVOKE.SessionInfo_local_user_id_get(swigCPtr);
            return (cPtr == IntPtr.Zero) ? null : new UserInfo(cPtr, false);
        }
        set
        {
            // A null value is passed as a zero pointer.
            easyp2spPINVOKE.SessionInfo_local_user_id_set(swigCPtr, UserInfo.getCPtr(value));
        }
    }

    public UserInfo peer_user_id
    {
        get
        {
            IntPtr cPtr = easyp2spPINVOKE.SessionInfo_peer_user_id_get(swigCPtr);
            return (cPtr == IntPtr.Zero) ? null : new UserInfo(cPtr, false);
        }
        set
        {
            easyp2spPINVOKE.SessionInfo_peer_user_id_set(swigCPtr, UserInfo.getCPtr(value));
        }
    }

    public byte message_flag
    {
        get { return easyp2spPINVOKE.SessionInfo_message_flag_get(swigCPtr); }
        set { easyp2spPINVOKE.SessionInfo_message_flag_set(swigCPtr, value); }
    }
}
