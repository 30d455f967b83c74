// Stand-in for the Epic Online Services C# SDK: Epic.OnlineServices.Auth. Every login and link
// signs in the local user; no credential is checked and the copied token carries no key.
using System;
using Epic.OnlineServices.Platform;

namespace Epic.OnlineServices.Auth
{
    public enum LoginCredentialType
    {
        ExchangeCode = 0,
        PersistentAuth = 1,
        AccountPortal = 2,
        ExternalAuth = 3,
    }

    [Flags]
    public enum AuthScopeFlags
    {
        NoFlags = 0,
        BasicProfile = 0x1,
        FriendsList = 0x2,
        Presence = 0x4,
        Country = 0x8,
    }

    public enum LinkAccountFlags
    {
        NoFlags = 0,
    }

    public struct Credentials
    {
        public Utf8String Id { get; set; }
        public Utf8String Token { get; set; }
        public LoginCredentialType Type { get; set; }
        public ExternalCredentialType ExternalType { get; set; }
    }

    public struct LoginOptions
    {
        public Credentials? Credentials { get; set; }
        public AuthScopeFlags ScopeFlags { get; set; }
    }

    public struct LoginCallbackInfo
    {
        public Result ResultCode { get; set; }
        public object ClientData { get; set; }
        public EpicAccountId LocalUserId { get; set; }
        public ContinuanceToken ContinuanceToken { get; set; }
    }

    public struct LinkAccountOptions
    {
        public LinkAccountFlags LinkAccountFlags { get; set; }
        public ContinuanceToken ContinuanceToken { get; set; }
        public EpicAccountId LocalUserId { get; set; }
    }

    public struct LinkAccountCallbackInfo
    {
        public Result ResultCode { get; set; }
        public object ClientData { get; set; }
        public EpicAccountId LocalUserId { get; set; }
    }

    public struct LogoutOptions
    {
        public EpicAccountId LocalUserId { get; set; }
    }

    public struct LogoutCallbackInfo
    {
        public Result ResultCode { get; set; }
        public object ClientData { get; set; }
        public EpicAccountId LocalUserId { get; set; }
    }

    public struct CopyUserAuthTokenOptions
    {
    }

    public struct Token
    {
        public Utf8String AccessToken { get; set; }
        public EpicAccountId AccountId { get; set; }
    }

    public delegate void OnLoginCallback(ref LoginCallbackInfo data);
    public delegate void OnLinkAccountCallback(ref LinkAccountCallbackInfo data);
    public delegate void OnLogoutCallback(ref LogoutCallbackInfo data);

    public sealed class AuthInterface
    {
        readonly PlatformInterface platform;
        bool loggedIn;

        internal AuthInterface(PlatformInterface platform)
        {
            this.platform = platform;
        }

        public void Login(ref LoginOptions options, object clientData, OnLoginCallback completionDelegate)
        {
            loggedIn = true;
            platform.Post(() =>
            {
                var info = new LoginCallbackInfo { ResultCode = Result.Success, ClientData = clientData, LocalUserId = LocalUser.AccountId };
                completionDelegate?.Invoke(ref info);
            });
        }

        public void LinkAccount(ref LinkAccountOptions options, object clientData, OnLinkAccountCallback completionDelegate)
        {
            // The continuance token is not checked here. The SDK needs the one given by a failed
            // login. Unlike Login, this call leaves loggedIn as it was.
            platform.Post(() =>
            {
                var info = new LinkAccountCallbackInfo { ResultCode = Result.Success, ClientData = clientData, LocalUserId = LocalUser.AccountId };
                completionDelegate?.Invoke(ref info);
            });
        }

        /// <summary>The token of a signed-in local user; its access token is empty.</summary>
        public Result CopyUserAuthToken(ref CopyUserAuthTokenOptions options, EpicAccountId localUserId, out Token? outUserAuthToken)
        {
            outUserAuthToken = null;
            if (!loggedIn || !LocalUser.Is(localUserId))
                return Result.NotFound;
            outUserAuthToken = new Token { AccessToken = string.Empty, AccountId = localUserId };
            return Result.Success;
        }

        public void Logout(ref LogoutOptions options, object clientData, OnLogoutCallback completionDelegate)
        {
            loggedIn = false;
            var user = options.LocalUserId;
            platform.Post(() =>
            {
                var info = new LogoutCallbackInfo { ResultCode = Result.Success, ClientData = clientData, LocalUserId = user };
                completionDelegate?.Invoke(ref info);
            });
        }
    }
}
