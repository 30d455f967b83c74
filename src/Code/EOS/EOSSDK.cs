/*
 * Signs the player in to Epic Online Services from a Steam game and keeps the SDK running, all
 * through static shared state. Init sets up the SDK and its logging, then CreatePlatform builds
 * the platform, raises OnPlatformCreated and, when the saved auto-login flag is set, signs in with
 * a Steam session ticket. A successful Auth login flows through GetLocalUserData into
 * GetProductUserId, which trades the Epic access token for a Connect product user id, then sets
 * IsInitialized, saves the auto-login flag and raises OnLogin. A scene instance must keep ticking
 * the platform in Update, because SDK callbacks are delivered from Tick.
 */
using Epic.OnlineServices;
using Epic.OnlineServices.Auth;
using Epic.OnlineServices.Logging;
using Epic.OnlineServices.Platform;
using Epic.OnlineServices.UserInfo;
using System;
using System.Linq;
using System.Text;
using Steamworks;
using UnityEngine;
namespace Code.EOS
{
    /// <summary>
    /// Only Update and OnApplicationQuit depend on an instance; everything else is static, so one
    /// live instance in the scene is enough to tick and shut down the SDK.
    /// </summary>
    public class EOSSDK : MonoBehaviour
    {
        // The product name and version are used, in part, to satisfy certain platform requirements regarding using the Overlay.
        static string m_ProductName = "Biped";
        static string m_ProductVersion = "1.0";
        // All of these ID values can be found in the EOS Product Portal https://dev.epicgames.com/portal
        internal static string m_ProductId = "YOUR_PRODUCT_ID";
        static string m_SandboxId = "YOUR_SANDBOX_ID";
        static string m_DeploymentId = "YOUR_DEPLOYMENT_ID";
        static string m_ClientId = "YOUR_CLIENT_ID";
        static string m_ClientSecret = "YOUR_CLIENT_SECRET";

        /// <summary>
        /// Steam ID and hex session ticket from LoginWithSteamLink; Login reuses them as Id and
        /// Token for types other than ExternalAuth and ExchangeCode, and the Logout callback sets
        /// them back to null.
        /// </summary>
        static string m_LoginCredentialId;
        static string m_LoginCredentialToken;

        /// <summary>
        /// Raised with the Epic account id only after the Connect login succeeds, not right after
        /// the Auth login.
        /// </summary>
        public static Action<EpicAccountId> OnLogin;

        public static Action OnLogout;

        public static Action OnPlatformCreated;

        /// <summary>
        /// Connect id, set by a successful Connect login or by CreateProductUser; LocalUserId is
        /// the Auth id, set in GetLocalUserData and cleared when logout completes.
        /// </summary>
        public static ProductUserId ProductUserId;
        public static EpicAccountId LocalUserId;

        public static string NickName;

        /// <summary>
        /// True only between a successful Connect login and the next Logout or application quit.
        /// </summary>
        public static bool IsInitialized;
        static PlatformInterface s_PlatformInterface;
        public static PlatformInterface PlatformInterface {
            get {
                return s_PlatformInterface;
            }
        }

        /// <summary>
        /// Release drops this platform handle before the SDK-wide Shutdown; the null check makes a
        /// quit with no platform created do nothing.
        /// </summary>
        void OnApplicationQuit() {
            if (s_PlatformInterface != null) {
                s_PlatformInterface.Release();
                s_PlatformInterface = null;
                // With both a property and a type named PlatformInterface, this call binds to the
                // type's static Shutdown, not to the property that was just set to null.
                PlatformInterface.Shutdown();
                IsInitialized = false;
            }
        }

        /// <summary>
        /// Must run once before any other member; a failed SDK initialization throws and nothing
        /// else is set up.
        /// </summary>
        public static void Init() {
            var initializeOptions = new InitializeOptions() {
                ProductName = m_ProductName,
                ProductVersion = m_ProductVersion
            };

            var initializeResult = PlatformInterface.Initialize(ref initializeOptions);

            if (initializeResult != Result.Success) {
                throw new Exception("Failed to initialize platform: " + initializeResult);
            }

            // The SDK outputs lots of information that is useful for debugging.
            // Make sure to set up the logging interface as early as possible, after initializing.
            LoggingInterface.SetLogLevel(LogCategory.AllCategories, LogLevel.Error);
            // Only Error-level and more severe SDK messages reach this callback, and each one is
            // written through Logger.LogInfo.
            LoggingInterface.SetCallback((ref LogMessage message) => { Logger.LogInfo(message.Message); });


            CreatePlatform();

            new EOSFriends();
        }

        private static void CreatePlatform() {
            var options = new Options() {
                ProductId = m_ProductId,
                SandboxId = m_SandboxId,
                DeploymentId = m_DeploymentId,
                ClientCredentials = new ClientCredentials() {
                    ClientId = m_ClientId,
                    ClientSecret = m_ClientSecret
                }
            };


            s_PlatformInterface = PlatformInterface.Create(ref options);
            // A null handle means platform creation failed, and it is turned into an exception
            // here.
            if (s_PlatformInterface == null) {
                throw new Exception("Failed to create platform");
            }

            //this also initializes our friends.
            OnPlatformCreated?.Invoke();

            // Auto-login uses only the Steam path, and only when a previous run reached a full
            // Connect login without logging out since.
            if (PlayerPrefs.GetInt(AUTOLOGIN_KEY, 0) == 0) {
                return;
            }
            Login(LoginCredentialType.ExternalAuth);
        }

        /// <summary>
        /// Builds ExternalAuth credentials from the current Steam user and keeps the id and ticket
        /// in the static credential fields. Success continues into GetLocalUserData. An InvalidUser
        /// result is treated as needing an account link and goes to LinkAccount with the
        /// continuance token. Any other completed failure logs out.
        /// </summary>
        private static void LoginWithSteamLink() {
            var steamId = SteamUser.GetSteamID();
            m_LoginCredentialId = steamId.m_SteamID.ToString();
            m_LoginCredentialToken = GetSteamAuthTicket();
            LoginOptions _LoginOptions = new LoginOptions() {

                Credentials = new Credentials() {
                    Type = LoginCredentialType.ExternalAuth,
                    ExternalType = ExternalCredentialType.SteamSessionTicket,
                    Id = m_LoginCredentialId,
                    Token = m_LoginCredentialToken
                },
                ScopeFlags = AuthScopeFlags.BasicProfile | AuthScopeFlags.FriendsList | AuthScopeFlags.Presence | AuthScopeFlags.Country
            };
            s_PlatformInterface.GetAuthInterface().Login(ref _LoginOptions, null, (ref LoginCallbackInfo loginCallbackInfo) => {
                if (loginCallbackInfo.ResultCode == Result.Success) {
                    Logger.LogInfo("Login succeeded: " + loginCallbackInfo.LocalUserId);
                    GetLocalUserData(loginCallbackInfo.LocalUserId);
                }
                else if (Common.IsOperationComplete(loginCallbackInfo.ResultCode)) {
                    Logger.LogError("Login failed: " + loginCallbackInfo.ResultCode);
                    if (loginCallbackInfo.ResultCode == Result.InvalidUser) {
                        //we need to link our accounts.
                        LinkAccount(loginCallbackInfo.ContinuanceToken);
                        return;
                    }
                    Logout();
                }
            });
        }

        /// <summary>
        /// Copies the ticket into a 1024-byte buffer, trims it to the reported size and hex-encodes
        /// it in lower case, two characters per byte; for example, bytes 0x0A and 0xFF become 0aff.
        /// </summary>
        private static string GetSteamAuthTicket() {
            byte[] ticket = new byte[1024];
            SteamUser.GetAuthSessionTicket(ticket, ticket.Length, out uint size);
            Array.Resize(ref ticket, (int)size);

            StringBuilder hexTicket = new();
            for (int i = 0; i < size; i++)
                hexTicket.AppendFormat("{0:x2}", ticket[i]);
            return hexTicket.ToString();
        }

        /// <summary>
        /// Links the external identity behind the continuance token to an Epic account, passing
        /// whatever LocalUserId is stored at that moment. Success restarts the Steam login so the
        /// normal success path runs; failure logs out.
        /// </summary>
        private static void LinkAccount(ContinuanceToken token) {
            var _LinkAccountOptions = new LinkAccountOptions() {
                ContinuanceToken = token,
                LinkAccountFlags = LinkAccountFlags.NoFlags,
                LocalUserId = LocalUserId
            };
            s_PlatformInterface.GetAuthInterface().LinkAccount(ref _LinkAccountOptions, null, (ref LinkAccountCallbackInfo data) => {
                if (data.ResultCode == Result.Success) {
                    Logger.LogInfo("LinkAccount OK" + data.ResultCode);
                    //Must revert back to normal ExternalAuth to make use of the normal login flow.
                    Login(LoginCredentialType.ExternalAuth);
                } else {
                    Logout();
                }
            });
        }

        /// <summary>
        /// Chooses credentials by type: ExternalAuth hands off to the Steam path, ExchangeCode
        /// takes its token from the command line, and every other type uses the stored credential
        /// id and token. A completed failure of ExchangeCode or PersistentAuth retries with
        /// AccountPortal, and a Canceled result also logs out.
        /// </summary>
        public static void Login(LoginCredentialType loginType) {
            print("loginType : " + loginType);

            // The platform is created here only if none exists yet; logout keeps it for the next login.
            if (s_PlatformInterface == null) {
                CreatePlatform();
            }

            if (loginType == LoginCredentialType.ExternalAuth) {
                LoginWithSteamLink();
                return;
            }
            LoginOptions loginOptions;
            if (loginType == LoginCredentialType.ExchangeCode) {
                loginOptions = new LoginOptions() {
                    Credentials = new Credentials() {
                        Type = loginType,
                        Token = GetEpicGamesLauncherToken()
                    },
                    ScopeFlags = AuthScopeFlags.BasicProfile | AuthScopeFlags.FriendsList | AuthScopeFlags.Presence | AuthScopeFlags.Country

                };
            } else {
                loginOptions = new LoginOptions() {
                    Credentials = new Credentials() {
                        Type = loginType,
                        Id = m_LoginCredentialId,
                        Token = m_LoginCredentialToken
                    },
                    ScopeFlags = AuthScopeFlags.BasicProfile | AuthScopeFlags.FriendsList | AuthScopeFlags.Presence | AuthScopeFlags.Country
                };
            }

            s_PlatformInterface.GetAuthInterface().Login(ref loginOptions, null, (ref LoginCallbackInfo loginCallbackInfo) => {
                // The success path matches the Steam path: account data first, then the product
                // user id.
                if (loginCallbackInfo.ResultCode == Result.Success) {
                    Logger.LogInfo("Login succeeded: " + loginCallbackInfo.LocalUserId);
                    GetLocalUserData(loginCallbackInfo.LocalUserId);
                }
                else if (Common.IsOperationComplete(loginCallbackInfo.ResultCode)) {
                    Logger.LogError($"Login ({loginType}) failed: ${loginCallbackInfo.ResultCode}");
                    if (loginType == LoginCredentialType.ExchangeCode) {
                        //Prompt the user if the Exchange Code does not work to maybe login to their Epic Games account
                        Login(LoginCredentialType.AccountPortal);
                    }

                    if (loginType == LoginCredentialType.PersistentAuth) {
                        Login(LoginCredentialType.AccountPortal);
                    }

                    if (loginCallbackInfo.ResultCode == Result.Canceled) {
                        Logout();
                    }
                }
            });
        }

        /// <summary>
        /// The SDK delivers its callbacks from Tick, so no login, query or logout continuation runs
        /// unless this keeps being called. At 60 frames per second deltaTime is about 0.0167, so
        /// the timer reaches 0.1 about every sixth frame; resetting it to zero drops any overshoot.
        /// </summary>
        void Update() {
            if (s_PlatformInterface != null) {
                m_PlatformTickTimer += Time.deltaTime;
                if (m_PlatformTickTimer >= c_PlatformTickInterval) {
                    m_PlatformTickTimer = 0.0f;

                    s_PlatformInterface.Tick();
                }
            }
        }

        const float c_PlatformTickInterval = 0.1f;
        float m_PlatformTickTimer = 0.0f;


        /// <summary>
        /// Stores the account id first, because Logout and LinkAccount read LocalUserId.
        /// QueryUserInfo fetches the account's own record into the SDK cache, and CopyUserInfo then
        /// reads it out. NickName is set and the product user id requested only when that copy
        /// succeeds; otherwise the chain stops here.
        /// </summary>
        private static void GetLocalUserData(EpicAccountId localUserId) {
            Logger.LogInfo("Getting local user data...");
            LocalUserId = localUserId;

            var _QueryUserInfoOptions = new QueryUserInfoOptions() {
                LocalUserId = LocalUserId,
                TargetUserId = LocalUserId
            };

            s_PlatformInterface.GetUserInfoInterface().QueryUserInfo(ref _QueryUserInfoOptions, null, (ref QueryUserInfoCallbackInfo epicAccountId) => {
                Logger.LogInfo("Got local user data with result: " + epicAccountId.ResultCode);
                if (epicAccountId.ResultCode != Result.Success) {
                    Logger.LogError("Failed to get local user data: " + epicAccountId.ResultCode);
                    return;
                }


                var userId = localUserId;
                CopyUserInfoOptions _CopyUserInfoOptions = new CopyUserInfoOptions() {
                    LocalUserId = userId,
                    TargetUserId = userId
                };
                if (s_PlatformInterface.GetUserInfoInterface().CopyUserInfo(ref _CopyUserInfoOptions, out UserInfoData? data) == Result.Success && data is UserInfoData userInfoData) {
                    NickName = userInfoData.DisplayName;
                    Logger.LogInfo("User info: " + userInfoData.DisplayName);
                    Logger.LogInfo("User country: " + userInfoData.Country);
                    GetProductUserId(localUserId);
                }
            });
        }

        /// <summary>
        /// Copies the Auth access token for the account and passes it to the Connect interface as
        /// an Epic credential. On success it records ProductUserId, sets IsInitialized, saves the
        /// auto-login flag and raises OnLogin. An InvalidUser result creates the Connect user from
        /// the continuance token and then calls this method again; other failures are only logged.
        /// </summary>
        private static void GetProductUserId(EpicAccountId epicAccountId) {
            Logger.LogInfo("GetProductUserId");
            var copyOptions = new CopyUserAuthTokenOptions();
            var result = s_PlatformInterface.GetAuthInterface().CopyUserAuthToken(ref copyOptions, epicAccountId, out var token);
            if (result == Result.Success) {
                var loginOptions = new Epic.OnlineServices.Connect.LoginOptions() {
                    Credentials = new Epic.OnlineServices.Connect.Credentials() {
                        Type = ExternalCredentialType.Epic,
                        Token = token?.AccessToken
                    },
                };

                s_PlatformInterface.GetConnectInterface().Login(ref loginOptions, null, (ref Epic.OnlineServices.Connect.LoginCallbackInfo connectResult) => {
                    Logger.LogInfo("GetProductUserId: " + connectResult.ResultCode);
                    if (connectResult.ResultCode == Result.Success) {
                        Logger.LogInfo("LocalUserId : " + connectResult.LocalUserId);
                        ProductUserId = connectResult.LocalUserId;
                        IsInitialized = true;
                        PlayerPrefs.SetInt(AUTOLOGIN_KEY, 1);
                        OnLogin?.Invoke(epicAccountId);

                        return;
                    }

                    if (connectResult.ResultCode == Result.InvalidUser) {
                        Logger.LogInfo("<color=red>Login InvalidUser</color");
                        Logger.LogInfo("ContinuanceToken : " + connectResult.ContinuanceToken);

                        CreateProductUser(connectResult.ContinuanceToken, () => {
                            GetProductUserId(epicAccountId);
                        });
                        return;
                    }
                });

            } else {
                Logger.LogError("GetProductUserId failed: " + result);
            }
        }

        /// <summary>
        /// IsInitialized, OnLogout and the auto-login flag change immediately, before the SDK
        /// confirms the logout.
        /// </summary>
        public static void Logout() {

            LogoutOptions _LogoutOptions = new LogoutOptions() {
                LocalUserId = LocalUserId
            };

            IsInitialized = false;
            OnLogout?.Invoke();
            PlayerPrefs.SetInt(AUTOLOGIN_KEY, 0);

            // Credentials and the account id are cleared only when the SDK reports completion; the
            // platform stays until quit, which releases it and shuts the SDK down.
            s_PlatformInterface.GetAuthInterface().Logout(ref _LogoutOptions, null, (ref LogoutCallbackInfo logoutCallbackInfo) => {
                m_LoginCredentialId = null;
                m_LoginCredentialToken = null;
                LocalUserId = null;
                Logger.LogInfo("Logout result: " + logoutCallbackInfo.ResultCode);
            });

        }

        /// <summary>
        /// Creates the Connect user tied to the continuance token, stores the returned id and
        /// invokes the callback whatever the result code.
        /// </summary>
        static void CreateProductUser(ContinuanceToken continuanceToken, Action callback) {
            Epic.OnlineServices.Connect.CreateUserOptions options = new Epic.OnlineServices.Connect.CreateUserOptions() {
                ContinuanceToken = continuanceToken
            };
            PlatformInterface.GetConnectInterface().CreateUser(ref options, null, (ref Epic.OnlineServices.Connect.CreateUserCallbackInfo data) => {
                ProductUserId = data.LocalUserId;
                callback.Invoke();
            });
        }

        /// <summary>
        /// Finds the first command-line argument that contains AUTH_PASSWORD, compared
        /// case-insensitively, and returns its text after the first '=' up to any next '='. For
        /// example, -AUTH_PASSWORD=abc gives abc. If no argument matches, it returns an empty
        /// string.
        /// </summary>
        static string GetEpicGamesLauncherToken() {
            var args = Environment.GetCommandLineArgs();
            //Parse -AUTH_TYPE / AUTH_PASSWORD for login. You can also use epiclogin().
            var token = args.FirstOrDefault(x => x.ToLower().Contains("AUTH_PASSWORD".ToLower()));
            if (token == null) {
                return string.Empty;
            }
            var authPassword = token.Split('=')[1];
            return authPassword;
        }

        /// <summary>
        /// PlayerPrefs integer set to 1 after a full Connect login and to 0 by Logout;
        /// CreatePlatform reads it with a default of 0.
        /// </summary>
        public const string AUTOLOGIN_KEY = "AutoLogin";
    }
}
