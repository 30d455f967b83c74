// Stand-in for the Epic Online Services C# SDK: Epic.OnlineServices.Platform. Initialize and Create
// always succeed; each interface answers its calls with a plain result on the next Tick.
using System;
using System.Collections.Generic;
using Epic.OnlineServices.Achievements;
using Epic.OnlineServices.Auth;
using Epic.OnlineServices.Connect;
using Epic.OnlineServices.CustomInvites;
using Epic.OnlineServices.Friends;
using Epic.OnlineServices.Presence;
using Epic.OnlineServices.UserInfo;

namespace Epic.OnlineServices.Platform
{
    public struct InitializeOptions
    {
        public Utf8String ProductName { get; set; }
        public Utf8String ProductVersion { get; set; }
    }

    public struct ClientCredentials
    {
        public Utf8String ClientId { get; set; }
        public Utf8String ClientSecret { get; set; }
    }

    public struct Options
    {
        public Utf8String ProductId { get; set; }
        public Utf8String SandboxId { get; set; }
        public Utf8String DeploymentId { get; set; }
        public ClientCredentials ClientCredentials { get; set; }
    }

    /// <summary>The native layout the game's Android binding names; it is never filled here.</summary>
    public struct AndroidInitializeOptionsInternal
    {
    }

    public sealed class PlatformInterface
    {
        static bool initialized;
        internal readonly Utf8String productId;
        readonly Queue<Action> pending = new Queue<Action>();
        readonly AuthInterface auth;
        readonly ConnectInterface connect;
        readonly UserInfoInterface userInfo;
        readonly FriendsInterface friends;
        readonly PresenceInterface presence;
        readonly CustomInvitesInterface customInvites;
        readonly AchievementsInterface achievements;

        PlatformInterface(Utf8String productId)
        {
            this.productId = productId;
            auth = new AuthInterface(this);
            connect = new ConnectInterface(this);
            userInfo = new UserInfoInterface(this);
            friends = new FriendsInterface(this);
            presence = new PresenceInterface(this);
            customInvites = new CustomInvitesInterface(this);
            achievements = new AchievementsInterface(this);
        }

        public static Result Initialize(ref InitializeOptions options)
        {
            // Succeeds again on a repeat call, where the SDK answers AlreadyConfigured.
            initialized = true;
            return Result.Success;
        }

        /// <summary>Null before Initialize, as the SDK gives.</summary>
        public static PlatformInterface Create(ref Options options)
        {
            return initialized ? new PlatformInterface(options.ProductId) : null;
        }

        public static Result Shutdown()
        {
            initialized = false;
            return Result.Success;
        }

        public void Release()
        {
            // Drops answers not yet run. Unlike the SDK, where a released handle must not be used,
            // the interfaces still work afterwards.
            pending.Clear();
        }

        /// <summary>Runs the answers queued since the last tick.</summary>
        public void Tick()
        {
            int count = pending.Count;
            for (int i = 0; i < count; i++)
            {
                pending.Dequeue()();
            }
        }

        internal void Post(Action answer)
        {
            pending.Enqueue(answer);
        }

        public AuthInterface GetAuthInterface() => auth;
        public ConnectInterface GetConnectInterface() => connect;
        public UserInfoInterface GetUserInfoInterface() => userInfo;
        public FriendsInterface GetFriendsInterface() => friends;
        public PresenceInterface GetPresenceInterface() => presence;
        public CustomInvitesInterface GetCustomInvitesInterface() => customInvites;
        public AchievementsInterface GetAchievementsInterface() => achievements;
    }
}
