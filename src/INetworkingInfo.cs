/*
 * Managed handle to a native networking-info object with one query, which passes a SessionInfo and
 * a SessionState to native code and returns its bool result.
 */
using System;
using System.Runtime.InteropServices;

public class INetworkingInfo : IDisposable
{
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;

    /// <summary>
    /// Built only from an existing native pointer; no public constructor creates the native object.
    /// </summary>
    internal INetworkingInfo(IntPtr cPtr, bool cMemoryOwn)
    {
        swigCMemOwn = cMemoryOwn;
        swigCPtr = new HandleRef(this, cPtr);
    }

    internal static HandleRef getCPtr(INetworkingInfo obj)
    {
        return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~INetworkingInfo()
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
                    easyp2spPINVOKE.delete_INetworkingInfo(swigCPtr);
                }
                swigCPtr = new HandleRef(null, IntPtr.Zero);
            }
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Null arguments reach native code as zero pointers through getCPtr, and a native error
    /// recorded during the call is rethrown before the result is returned.
    /// </summary>
    public virtual bool GetSessionState(SessionInfo sess, SessionState state)
    {
        bool ret = easyp2spPINVOKE.INetworkingInfo_GetSessionState(swigCPtr, SessionInfo.getCPtr(sess), SessionState.getCPtr(state));
        if (easyp2spPINVOKE.SWIGPendingException.Pending) throw easyp2spPINVOKE.SWIGPendingException.Retrieve();
        return ret;
    }
}
