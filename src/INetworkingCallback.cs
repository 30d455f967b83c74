/*
 * Managed wrapper for a native networking callback object that lets C# subclasses receive native
 * events. The public constructor creates and owns the native object, then registers a delegate for
 * each of the five callbacks that the runtime subclass overrides. Native code invokes those
 * delegates, which wrap raw pointers in UserInfo objects and dispatch to the virtual methods. The
 * base virtual methods instead forward a call to the native implementation. Dispose or the
 * finalizer deletes an owned native object at most once.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

public class INetworkingCallback : IDisposable
{
    /// <summary>
    /// Native pointer paired with this object; it is reset to zero by Dispose, so any later call
    /// passes a zero handle.
    /// </summary>
    private HandleRef swigCPtr;
    /// <summary>
    /// True while this wrapper must delete the native object; it is cleared before deletion, so
    /// deletion happens at most once.
    /// </summary>
    protected bool swigCMemOwn;

    /// <summary>
    /// These are held as fields so the delegates handed to native code stay reachable for as long
    /// as this object lives; a field stays null when its callback is not overridden.
    /// </summary>
    private SwigDelegateINetworkingCallback_0 swigDelegate0;
    private SwigDelegateINetworkingCallback_1 swigDelegate1;
    private SwigDelegateINetworkingCallback_2 swigDelegate2;
    private SwigDelegateINetworkingCallback_3 swigDelegate3;
    private SwigDelegateINetworkingCallback_4 swigDelegate4;

    /// <summary>
    /// Managed parameter lists of the five virtual callbacks, used to find overrides by exact
    /// signature; the last two lists are identical because activation and deactivation share a
    /// signature.
    /// </summary>
    private static Type[] swigMethodTypes0 = new Type[] { typeof(UserInfo), typeof(UserInfo), typeof(IntPtr), typeof(int), typeof(uint), typeof(byte) };
    private static Type[] swigMethodTypes1 = new Type[] { typeof(UserInfo), typeof(UserInfo), typeof(byte) };
    private static Type[] swigMethodTypes2 = new Type[] { typeof(UserInfo), typeof(UserInfo), typeof(NetworkingExceptionKind) };
    private static Type[] swigMethodTypes3 = new Type[] { typeof(UserInfo), typeof(UserIdActivateResultKind) };
    private static Type[] swigMethodTypes4 = new Type[] { typeof(UserInfo), typeof(UserIdActivateResultKind) };

    /// <summary>
    /// Native-facing signatures, in which UserInfo arguments arrive as raw pointers and enum
    /// arguments as int.
    /// </summary>
    public delegate void SwigDelegateINetworkingCallback_0(IntPtr sender_user_id, IntPtr receiver_user_id, IntPtr data, int len, uint message_type, byte message_flag);
    public delegate void SwigDelegateINetworkingCallback_1(IntPtr local_user_id, IntPtr peer_user_id, byte message_flag);
    public delegate void SwigDelegateINetworkingCallback_2(IntPtr local_user_id, IntPtr peer_user_id, int exception_kind);
    public delegate void SwigDelegateINetworkingCallback_3(IntPtr user_id, int result);
    public delegate void SwigDelegateINetworkingCallback_4(IntPtr user_id, int result);

    /// <summary>
    /// Wraps an existing native pointer; cMemoryOwn decides whether Dispose deletes it.
    /// </summary>
    internal INetworkingCallback(IntPtr cPtr, bool cMemoryOwn)
    {
        swigCMemOwn = cMemoryOwn;
        swigCPtr = new HandleRef(this, cPtr);
    }

    /// <summary>
    /// Creates a fresh native object owned by this wrapper and registers the overridden callbacks
    /// with it.
    /// </summary>
    public INetworkingCallback() : this(easyp2spPINVOKE.new_INetworkingCallback(), true)
    {
        SwigDirectorConnect();
    }

    /// <summary>
    /// A null wrapper maps to a zero handle, so native code receives a null pointer.
    /// </summary>
    internal static HandleRef getCPtr(INetworkingCallback obj)
    {
        return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~INetworkingCallback()
    {
        Dispose();
    }

    /// <summary>
    /// Locked so that overlapping calls cannot both delete; a second call finds the zero handle and
    /// only suppresses finalization.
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
                    easyp2spPINVOKE.delete_INetworkingCallback(swigCPtr);
                }
                swigCPtr = new HandleRef(null, IntPtr.Zero);
            }
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// The base behaviour forwards to the native implementation, then rethrows any exception the
    /// native side recorded during the call.
    /// </summary>
    public virtual void OnUserPackageReceived(UserInfo sender_user_id, UserInfo receiver_user_id, IntPtr data, int len, uint message_type, byte message_flag)
    {
        easyp2spPINVOKE.INetworkingCallback_OnUserPackageReceived(swigCPtr, UserInfo.getCPtr(sender_user_id), UserInfo.getCPtr(receiver_user_id), data, len, message_type, message_flag);
        if (easyp2spPINVOKE.SWIGPendingException.Pending) throw easyp2spPINVOKE.SWIGPendingException.Retrieve();
    }

    public virtual void OnUserRequestNotify(UserInfo local_user_id, UserInfo peer_user_id, byte message_flag)
    {
        easyp2spPINVOKE.INetworkingCallback_OnUserRequestNotify(swigCPtr, UserInfo.getCPtr(local_user_id), UserInfo.getCPtr(peer_user_id), message_flag);
        if (easyp2spPINVOKE.SWIGPendingException.Pending) throw easyp2spPINVOKE.SWIGPendingException.Retrieve();
    }

    public virtual void OnNetworkingException(UserInfo local_user_id, UserInfo peer_user_id, NetworkingExceptionKind exception_kind)
    {
        easyp2spPINVOKE.INetworkingCallback_OnNetworkingException(swigCPtr, UserInfo.getCPtr(local_user_id), UserInfo.getCPtr(peer_user_id), (int)exception_kind);
        if (easyp2spPINVOKE.SWIGPendingException.Pending) throw easyp2spPINVOKE.SWIGPendingException.Retrieve();
    }

    public virtual void OnUserIdActivated(UserInfo user_id, UserIdActivateResultKind result)
    {
        easyp2spPINVOKE.INetworkingCallback_OnUserIdActivated(swigCPtr, UserInfo.getCPtr(user_id), (int)result);
        if (easyp2spPINVOKE.SWIGPendingException.Pending) throw easyp2spPINVOKE.SWIGPendingException.Retrieve();
    }

    public virtual void OnUserIdDeactivated(UserInfo user_id, UserIdActivateResultKind result)
    {
        easyp2spPINVOKE.INetworkingCallback_OnUserIdDeactivated(swigCPtr, UserInfo.getCPtr(user_id), (int)result);
        if (easyp2spPINVOKE.SWIGPendingException.Pending) throw easyp2spPINVOKE.SWIGPendingException.Retrieve();
    }

    /// <summary>
    /// For example, a subclass that overrides only OnUserIdActivated sets swigDelegate3 alone, and
    /// the four null delegates are passed to native code along with it.
    /// </summary>
    private void SwigDirectorConnect()
    {
        if (SwigDerivedClassHasMethod("OnUserPackageReceived", swigMethodTypes0))
            swigDelegate0 = new SwigDelegateINetworkingCallback_0(SwigDirectorOnUserPackageReceived);
        if (SwigDerivedClassHasMethod("OnUserRequestNotify", swigMethodTypes1))
            swigDelegate1 = new SwigDelegateINetworkingCallback_1(SwigDirectorOnUserRequestNotify);
        if (SwigDerivedClassHasMethod("OnNetworkingException", swigMethodTypes2))
            swigDelegate2 = new SwigDelegateINetworkingCallback_2(SwigDirectorOnNetworkingException);
        if (SwigDerivedClassHasMethod("OnUserIdActivated", swigMethodTypes3))
            swigDelegate3 = new SwigDelegateINetworkingCallback_3(SwigDirectorOnUserIdActivated);
        if (SwigDerivedClassHasMethod("OnUserIdDeactivated", swigMethodTypes4))
            swigDelegate4 = new SwigDelegateINetworkingCallback_4(SwigDirectorOnUserIdDeactivated);
        easyp2spPINVOKE.INetworkingCallback_director_connect(swigCPtr, swigDelegate0, swigDelegate1, swigDelegate2, swigDelegate3, swigDelegate4);
    }

    /// <summary>
    /// GetMethod finds the most derived declaration with that exact signature, and IsSubclassOf is
    /// false for INetworkingCallback itself, so only a declaration in a subclass counts.
    /// </summary>
    private bool SwigDerivedClassHasMethod(string methodName, Type[] methodTypes)
    {
        MethodInfo methodInfo = GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, methodTypes, null);
        return methodInfo.DeclaringType.IsSubclassOf(typeof(INetworkingCallback));
    }

    /// <summary>
    /// Each director wrapper builds UserInfo objects with cMemoryOwn set to true, so disposing or
    /// finalizing them deletes the native user records passed in; enum values are cast back from
    /// int.
    /// </summary>
    private void SwigDirectorOnUserPackageReceived(IntPtr sender_user_id, IntPtr receiver_user_id, IntPtr data, int len, uint message_type, byte message_flag)
    {
        OnUserPackageReceived(new UserInfo(sender_user_id, true), new UserInfo(receiver_user_id, true), data, len, message_type, message_flag);
    }

    private void SwigDirectorOnUserRequestNotify(IntPtr local_user_id, IntPtr peer_user_id, byte message_flag)
    {
        OnUserRequestNotify(new UserInfo(local_user_id, true), new UserInfo(peer_user_id, true), message_flag);
    }

    private void SwigDirectorOnNetworkingException(IntPtr local_user_id, IntPtr peer_user_id, int exception_kind)
    {
        OnNetworkingException(new UserInfo(local_user_id, true), new UserInfo(peer_user_id, true), (NetworkingExceptionKind)exception_kind);
    }

    private void SwigDirectorOnUserIdActivated(IntPtr user_id, int result)
    {
        OnUserIdActivated(new UserInfo(user_id, true), (UserIdActivateResultKind)result);
    }

    private void SwigDirectorOnUserIdDeactivated(IntPtr user_id, int result)
    {
        OnUserIdDeactivated(new UserInfo(user_id, true), (UserIdActivateResultKind)result);
    }
}
