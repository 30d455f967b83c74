using System.Threading.Tasks;
using Biped.Lobby;
using Biped.Multiplayer.Photon;
using Photon.Realtime;

namespace Biped.PlatformInterface.Photon
{
    /// <summary>
    /// We want to map all of the plugin calls through a platform interface interface like this.
    /// This way we can easily swap out the plugins for another and avoid having to rewrite
    /// most of the code if we want to target another platform.
    /// </summary>
    public class PhotonPlatformInterface : IPlatformInterface
    {
        #region IPlatformInterface implemenation
        /// <summary>
        /// Whether we have confirmed that the platform interface has been setup.
        /// </summary>
        private bool mIsInitialized = false;

        /// <summary>
        /// Called to start the IPlatformInterface.
        /// </summary>
        /// <returns>True on successful startup of the interface, False otherwise.</returns>
        public async Task<bool> Start()
        {
            Logger.LogInfo($"#### {GetType().Name} :: Start()");

            SetUp();
            // Always reports success; no connection is made here, because PhotonClient connects
            // elsewhere.
            return await Task.Run(() => { return true; });
        }

        /// <summary>
        /// Called to stop the IPlatformInterface.
        /// </summary>
        public void Stop()
        {
            Logger.LogInfo($"#### {GetType().Name} :: Stop()");

            TearDown();
        }
        #endregion

        /// <summary>
        /// Performs initialization of the Photon API.
        /// </summary>
        private void SetUp()
        {
            // Only initialize once if we've already fired the EInit event earlier.
            if (mIsInitialized)
            {
                return;
            }

            Logger.LogInfo("#### " + GetType().Name + " :: SetUp() connecting client");
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EQuickGame, OnQuitGame);

            mIsInitialized = true;
        }

        /// <summary>
        /// Should occur on Unity quit.
        /// Performs shutdown of Photon API.
        /// </summary>
        private void TearDown()
        {
            if (!mIsInitialized)
            {
                return;
            }

            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EQuickGame, OnQuitGame);

            // On quit the singleton may already have been destroyed, so it is checked before
            // Disconnect.
            if (MonoSingleton<PhotonClient>.Instance != null)
                MonoSingleton<PhotonClient>.Instance.Disconnect();

            mIsInitialized = false;
        }

        private void OnQuitGame(object ev)
        {
            TearDown();
        }

        /// <summary>
        /// The finalizer can run on the GC thread, where this TearDown calls EventManager and
        /// PhotonClient outside Unity's main thread.
        /// </summary>
        ~PhotonPlatformInterface()
        {
            TearDown();
        }

        public bool IsLoggedIn()
        {
            return MonoSingleton<PhotonClient>.Instance.GetIsLoggedIn();
        }

        public ulong LocalUID()
        {
            return SimpleSingleton<LobbySystem>.Instance.LocalUID();
        }

        public string GetNickname()
        {
            // GetPlayer is looked up by the decimal string form of the id; a null result here
            // throws, unlike in GetFriendInfo.
            return MonoSingleton<PhotonClient>.Instance.GetPlayer(LocalUID().ToString()).NickName;
        }

        public FriendInfo GetFriendInfo(ulong friendId)
        {
            Player player = MonoSingleton<PhotonClient>.Instance.GetPlayer(friendId.ToString());
            // An unknown player gives an empty name rather than null.
            return new FriendInfo() { friendID = friendId, friendName = player?.NickName ?? "" };
        }

        public bool IsMyFriend(ulong friendId)
        {
            // Every id counts as a friend on this platform.
            return true;
        }

        public void Update()
        {
        }
    }
}
