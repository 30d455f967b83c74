/*
 * Managed view of a native session-state record: a relay flag plus two CommStat values, one for
 * traffic via relay and one without it. Each property reads or writes native memory on every
 * access, and a wrapper from the public constructor deletes its native object on Dispose or
 * finalization.
 */
using System;
using System.Runtime.InteropServices;

public class SessionState : IDisposable
{
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;

    /// <summary>
    /// With cMemoryOwn set to false, this gives a borrowed view whose Dispose only clears the
    /// handle.
    /// </summary>
    internal SessionState(IntPtr cPtr, bool cMemoryOwn)
    {
        swigCMemOwn = cMemoryOwn;
        swigCPtr = new HandleRef(this, cPtr);
    }

    public SessionState() : this(easyp2spPINVOKE.new_SessionState(), true)
    {
    }

    internal static HandleRef getCPtr(SessionState obj)
    {
        return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~SessionState()
    {
        Dispose();
    }

    public virtual void Dispose()
    {
        lock (this)
        {
            if (swigCPtr.Handle != IntPtr.Zero)
            {
                if (swigCMemOwn)
                {
                    swigCMemOwn = false;
                    easyp2spPINVOKE.delete_SessionState(swigCPtr);
                }
                swigCPtr = new HandleRef(null, IntPtr.Zero);
            }
            GC.SuppressFinalize(this);
        }
    }

    public bool is_using_relay
    {
        get { return easyp2spPINVOKE.SessionState_is_using_relay_get(swigCPtr); }
        set { easyp2spPINVOKE.SessionState_is_using_relay_set(swigCPtr, value); }
    }

    /// <summary>
    /// Each read wraps the native pointer in a new non-owning CommStat, or returns null for a zero
    /// pointer, so the result frees nothing when disposed.
    /// </summary>
    public CommStat state_via_relay
    {
        get
        {
            IntPtr cPtr = easyp2spPINVOKE.SessionState_state_via_relay_get(swigCPtr);
            return (cPtr == IntPtr.Zero) ? null : new CommStat(cPtr, false);
        }
        set
        {
            // A null value goes to native code as a zero pointer.
            easyp2spPINVOKE.SessionState_state_via_relay_set(swigCPtr, CommStat.getCPtr(value));
        }
    }

    public CommStat state_without_relay
    {
        get
        {
            IntPtr cPtr = easyp2spPINVOKE.SessionState_state_without_relay_get(swigCPtr);
            return (cPtr == IntPtr.Zero) ? null : new CommStat(cPtr, false);
        }
        set
        {
            easyp2spPINVOKE.SessionState_state_without_relay_set(swigCPtr, CommStat.getCPtr(value));
        }
    }
}
