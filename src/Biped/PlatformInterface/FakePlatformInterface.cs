/*
 * Implements IPlatformInterface without any external service. Start runs SetUp once, which
 * registers a handler for EEvent.EQuickGame on the EventManager singleton and picks a random local
 * ID and nickname. Stop, or that event firing, runs TearDown, which removes the handler and clears
 * the initialized flag.
 */
using System.Threading.Tasks;

namespace Biped.PlatformInterface {
 public class FakePlatformInterface : IPlatformInterface {
  bool mIsRestartingApp;
  public bool IsRestartingApp => mIsRestartingApp;
  bool mIsInitialized;
  static ulong mCachedLocalUID = 0;
  string mNickname = null;
  public async Task<bool> Start() {
   Logger.LogInfo($"#### {GetType().Name} :: Start()");
   SetUp(out mIsRestartingApp);

   // SetUp always reports no restart, so this is true whenever setup has completed.
   return await Task.Run(() => !IsRestartingApp && mIsInitialized);
  }

  public void Stop() {
   Logger.LogInfo($"#### {GetType().Name} :: Stop()");
   TearDown();
  }

  void SetUp(out bool isRestartingApp) {
   isRestartingApp = false;
   // A repeated Start skips re-registering the handler and keeps the same ID and nickname.
   if(mIsInitialized) {
    return;
   }

   Logger.LogInfo("Starting Switch Setup");

   SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EQuickGame, OnQuitGame, false);

   var rand = new System.Random();
   byte[] randomBytes = new byte[4];
   rand.NextBytes(randomBytes);
   // Only four bytes are drawn, so the ID stays below 2^32. A later fresh SetUp overwrites any
   // value given to SetLocalUID.
   mCachedLocalUID = System.BitConverter.ToUInt32(randomBytes, 0);
   // The upper bound is exclusive, so this yields a four-digit suffix from 1000 to 9999, such as
   // "Player 4821".
   mNickname = $"Player {rand.Next(1000, 10000)}";

   mIsInitialized = true;
  }
  void TearDown() {
   if(!mIsInitialized) {
    return;
   }

   SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EQuickGame, OnQuitGame);
   mIsInitialized = false;
  }
  void OnQuitGame(object ev) {
   TearDown();
  }

  public bool IsLoggedIn() => true;

  public ulong LocalUID() {
   return mCachedLocalUID;
  }

  public static void SetLocalUID(ulong uid) => mCachedLocalUID = uid;
  public string GetNickname() {
   return mNickname;
  }

  public FriendInfo GetFriendInfo(ulong friendId) => new FriendInfo() {friendID = friendId, friendName = "..."};

  public bool IsMyFriend(ulong friendId) {
   return false;
  }

  public void Update() {
  }
 }
}
