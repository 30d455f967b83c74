// Stand-in for the Epic Online Services C# SDK: Epic.OnlineServices.Connect. Login gives the local
// product user; there are no other users, so account mappings find nothing.
using Epic.OnlineServices.Platform;

namespace Epic.OnlineServices.Connect
{
    public struct Credentials
    {
        public Utf8String Token { get; set; }
        public ExternalCredentialType Type { get; set; }
    }

    public struct LoginOptions
    {
        public Credentials? Credentials { get; set; }
    }

    public struct LoginCallbackInfo
    {
        public Result ResultCode { get; set; }
        public object ClientData { get; set; }
        public ProductUserId LocalUserId { get; set; }
        public ContinuanceToken ContinuanceToken { get; set; }
    }

    public struct CreateUserOptions
    {
        public ContinuanceToken ContinuanceToken { get; set; }
    }

    public struct CreateUserCallbackInfo
    {
        public Result ResultCode { get; set; }
        public object ClientData { get; set; }
        public ProductUserId LocalUserId { get; set; }
    }

    public struct QueryExternalAccountMappingsOptions
    {
        public ProductUserId LocalUserId { get; set; }
        public ExternalAccountType AccountIdType { get; set; }
        public Utf8String[] ExternalAccountIds { get; set; }
    }

    public struct QueryExternalAccountMappingsCallbackInfo
    {
        public Result ResultCode { get; set; }
        public object ClientData { get; set; }
        public ProductUserId LocalUserId { get; set; }
    }

    public struct GetExternalAccountMappingsOptions
    {
        public ProductUserId LocalUserId { get; set; }
        public ExternalAccountType AccountIdType { get; set; }
        public Utf8String TargetExternalUserId { get; set; }
    }

    public struct QueryProductUserIdMappingsOptions
    {
        public ProductUserId LocalUserId { get; set; }
        public ProductUserId[] ProductUserIds { get; set; }
    }

    public struct QueryProductUserIdMappingsCallbackInfo
    {
        public Result ResultCode { get; set; }
        public object ClientData { get; set; }
        public ProductUserId LocalUserId { get; set; }
    }

    public struct GetProductUserIdMappingOptions
    {
        public ProductUserId LocalUserId { get; set; }
        public ExternalAccountType AccountIdType { get; set; }
        public ProductUserId TargetProductUserId { get; set; }
    }

    public delegate void OnLoginCallback(ref LoginCallbackInfo data);
    public delegate void OnCreateUserCallback(ref CreateUserCallbackInfo data);
    public delegate void OnQueryExternalAccountMappingsCallback(ref QueryExternalAccountMappingsCallbackInfo data);
    public delegate void OnQueryProductUserIdMappingsCallback(ref QueryProductUserIdMappingsCallbackInfo data);

    public sealed class ConnectInterface
    {
        readonly PlatformInterface platform;

        internal ConnectInterface(PlatformInterface platform)
        {
            this.platform = platform;
        }

        public void Login(ref LoginOptions options, object clientData, OnLoginCallback completionDelegate)
        {
            platform.Post(() =>
            {
                var info = new LoginCallbackInfo { ResultCode = Result.Success, ClientData = clientData, LocalUserId = LocalUser.ProductId };
                completionDelegate?.Invoke(ref info);
            });
        }

        public void CreateUser(ref CreateUserOptions options, object clientData, OnCreateUserCallback completionDelegate)
        {
            // No continuance token is checked here, and any call gives the local product user. The
            // SDK needs the token that a failed Connect login returns.
            platform.Post(() =>
            {
                var info = new CreateUserCallbackInfo { ResultCode = Result.Success, ClientData = clientData, LocalUserId = LocalUser.ProductId };
                completionDelegate?.Invoke(ref info);
            });
        }

        public void QueryExternalAccountMappings(ref QueryExternalAccountMappingsOptions options, object clientData, OnQueryExternalAccountMappingsCallback completionDelegate)
        {
            var user = options.LocalUserId;
            platform.Post(() =>
            {
                var info = new QueryExternalAccountMappingsCallbackInfo { ResultCode = Result.Success, ClientData = clientData, LocalUserId = user };
                completionDelegate?.Invoke(ref info);
            });
        }

        /// <summary>Only the local account maps to a product user.</summary>
        public ProductUserId GetExternalAccountMapping(ref GetExternalAccountMappingsOptions options)
        {
            return (string)options.TargetExternalUserId == LocalUser.AccountId.ToString() ? LocalUser.ProductId : null;
        }

        public void QueryProductUserIdMappings(ref QueryProductUserIdMappingsOptions options, object clientData, OnQueryProductUserIdMappingsCallback completionDelegate)
        {
            var user = options.LocalUserId;
            platform.Post(() =>
            {
                var info = new QueryProductUserIdMappingsCallbackInfo { ResultCode = Result.Success, ClientData = clientData, LocalUserId = user };
                completionDelegate?.Invoke(ref info);
            });
        }

        public Result GetProductUserIdMapping(ref GetProductUserIdMappingOptions options, out Utf8String outBuffer)
        {
            bool local = options.TargetProductUserId != null && options.TargetProductUserId.ToString() == LocalUser.ProductId.ToString();
            outBuffer = local ? LocalUser.AccountId.ToString() : string.Empty;
            return local ? Result.Success : Result.NotFound;
        }
    }
}
