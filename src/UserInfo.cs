/*
 * Managed handle to a native user record with two 64-bit ids that are read and written in native
 * memory on each access. Ownership follows cMemoryOwn: an owned wrapper deletes the native record
 * once on Dispose or finalization, while a borrowed one only drops its handle.
 */
using System;
using System.Runtime.InteropServices;

public class UserInfo : IDisposable
{
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;

    internal UserInfo(IntPtr cPtr, bool cMemoryOwn)
    {
        swigCMemOwn = cMemoryOwn;
        swigCPtr = new HandleRef(this, cPtr);
    }

    public UserInfo() : this(easyp2spPINVOKE.new_UserInfo(), true)
    {
    }

    /// <summary>
    /// Null maps to a zero handle, which is how the SessionInfo setters pass a missing user.
    /// </summary>
    internal static HandleRef getCPtr(UserInfo obj)
    {
        return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~UserInfo()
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
                    easyp2spPINVOKE.delete_UserInfo(swigCPtr);
                }
                swigCPtr = new HandleRef(null, IntPtr.Zero);
            }
            GC.SuppressFinalize(this);
        }
    }

    public ulong user_id
    {
        get { return easyp2spPINVOKE.UserInfo_user_id_get(swigCPtr); }
        set { easyp2spPINVOKE.UserInfo_user_id_set(swigCPtr, value); }
    }

    public ulong game_id
    {
        get { return easyp2spPINVOKE.UserInfo_game_id_get(swigCPtr); }
        set { easyp2spPINVOKE.UserInfo_game_id_set(swigCPtr, value); }
    }
}
