/*
 * Opaque holder for an untyped native pointer; it owns nothing and never frees the memory it
 * points to.
 */
using System;
using System.Runtime.InteropServices;

public class SWIGTYPE_p_void
{
    private HandleRef swigCPtr;

    internal SWIGTYPE_p_void(IntPtr cPtr, bool futureUse)
    {
        swigCPtr = new HandleRef(this, cPtr);
    }

    /// <summary>
    /// Gives a holder with a zero handle.
    /// </summary>
    protected SWIGTYPE_p_void()
    {
        swigCPtr = new HandleRef(null, IntPtr.Zero);
    }

    internal static HandleRef getCPtr(SWIGTYPE_p_void obj)
    {
        return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }
}
