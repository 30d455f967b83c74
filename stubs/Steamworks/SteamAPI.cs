// Stand-in for Steamworks.NET (the Steam client API): start-up, the callback pump and the local user.
// Init signs in one local user whose id and name come from LOCAL_USER_ID / LOCAL_USER_NAME
// (fixed test values when unset; an id below 2^32 is taken as an account number); nothing talks
// to a Steam client and nothing leaves the machine.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        internal static bool initialized;
        internal static AppId_t appId = new AppId_t(0);
        static readonly Queue<Action> pending = new Queue<Action>();

        /// <summary>No restart is ever needed: the game counts as started through the client.</summary>
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
        {
            appId = unOwnAppID;
            return false;
        }

        public static bool Init()
        {
            initialized = true;
            return true;
        }

        public static bool IsSteamRunning()
        {
            return initialized;
        }

        public static void Shutdown()
        {
            initialized = false;
            lock (pending)
            {
                pending.Clear();
            }
        }

        /// <summary>Delivers the callbacks posted since the last call, in order.</summary>
        public static void RunCallbacks()
        {
            while (true)
            {
                Action next;
                lock (pending)
                {
                    if (pending.Count == 0)
                        return;
                    next = pending.Dequeue();
                }
                next();
            }
        }

        internal static void Post<T>(T data)
        {
            lock (pending)
            {
                pending.Enqueue(() => Callback<T>.Dispatch(data));
            }
        }
    }

    /// <summary>A registered handler for callbacks of type T, called from SteamAPI.RunCallbacks.</summary>
    public class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        static readonly List<Callback<T>> registered = new List<Callback<T>>();
        readonly DispatchDelegate func;

        Callback(DispatchDelegate func)
        {
            this.func = func;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            var cb = new Callback<T>(func);
            lock (registered)
            {
                registered.Add(cb);
            }
            return cb;
        }

        internal static void Dispatch(T data)
        {
            Callback<T>[] targets;
            lock (registered)
            {
                targets = registered.ToArray();
            }
            foreach (var cb in targets)
            {
                cb.func(data);
            }
        }
    }

    public static class Packsize
    {
        public static bool Test()
        {
            return true;
        }
    }

    public static class DllCheck
    {
        public static bool Test()
        {
            return true;
        }
    }

    /// <summary>The signed-in user of this process.</summary>
    internal static class LocalUser
    {
        public static readonly CSteamID Id = new CSteamID(ReadId());
        public static readonly string Name = Environment.GetEnvironmentVariable("LOCAL_USER_NAME") ?? "LocalPlayer";

        static ulong ReadId()
        {
            ulong id;
            if (!ulong.TryParse(Environment.GetEnvironmentVariable("LOCAL_USER_ID"), out id) || id == 0)
                id = 1;
            return Individual(id);
        }

        /// <summary>The Steam id of a user named by its account number (below 2^32) or full id.</summary>
        internal static ulong Individual(ulong id)
        {
            return id <= uint.MaxValue ? CSteamID.IndividualBase + id : id;
        }
    }
}
