/*
 * Loads the signed-in player's Epic friends and handles custom invites. The constructor subscribes
 * to EOSSDK.OnLogin. Each login then registers the invite notifications again, clears the shared
 * friends list and queries the friends. For each valid friend it looks up the user info and then
 * the presence. When the last lookup ends, one external-account mapping query attaches product
 * user ids and raises OnInitialize. FriendsList and the pending counter are static and shared with
 * UpdateFriendsOnlineStatus. Invite payloads are read as lobby ids and handed to the game through
 * EventManager events.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Epic.OnlineServices;
using Epic.OnlineServices.Connect;
using Epic.OnlineServices.Friends;
using Epic.OnlineServices.CustomInvites;
using Epic.OnlineServices.UserInfo;
using Epic.OnlineServices.Presence;
using Code.EOS;

/// <summary>
/// Filled in stages: the ids when the friends list is read, Name after the user-info copy, the two
/// flags after presence, and FriendProductId after the account mapping. A stage that fails leaves
/// its fields at their defaults.
/// </summary>
public class FriendData
{
  public string Name;
  /// <summary>
  /// Holds the local Epic account the friend was listed for, not the friend; the info and presence
  /// queries pass it as LocalUserId.
  /// </summary>
  public EpicAccountId UserId;
  public EpicAccountId FriendId;
  /// <summary>
  /// Stays null until QueryFriendsConnectMappings finds a valid mapping; SendInvite puts it into
  /// the target array as it is.
  /// </summary>
  public ProductUserId FriendProductId;

  // Biped flags
  public bool PlayThisGame;
  public bool IsOnline;
}

public class EOSFriends
{
  /// <summary>
  /// Static and shared by every instance; it is cleared and refilled on each login, and
  /// UpdateFriendsOnlineStatus walks it.
  /// </summary>
  public static List<FriendData> FriendsList = new List<FriendData>();
  /// <summary>
  /// Raised once the friend lookups and the mapping query finish, or straight after the friends
  /// query when it yields no valid friends.
  /// </summary>
  public static Action OnInitialize;

  /// <summary>
  /// Static because the login load and UpdateFriendsOnlineStatus both reset it and count it down.
  /// </summary>
  private static int m_FriendsCount = 0;
  /// <summary>
  /// Notification handles where zero means none is registered, so InitInviteCallback knows whether
  /// an earlier registration must be removed first.
  /// </summary>
  private ulong m_InviteReceivedId = 0;
  private ulong m_InviteAcceptedId = 0;

  /// <summary>
  /// Subscribes to EOSSDK.OnLogin, so the friend load runs on every later login.
  /// </summary>
  public EOSFriends()
  {
    EOSSDK.OnLogin += GetFriendsData;
  }

  private void InitInviteCallback()
  {
    CustomInvitesInterface customInvitesInterface = EOSSDK.PlatformInterface.GetCustomInvitesInterface();

    var invOpt = new AddNotifyCustomInviteReceivedOptions();
    if (m_InviteReceivedId != 0)
      customInvitesInterface.RemoveNotifyCustomInviteReceived(m_InviteReceivedId);
    // The returned id is kept so the next login can remove this registration before adding a new
    // one; the handler is bound to this instance.
    m_InviteReceivedId = customInvitesInterface.AddNotifyCustomInviteReceived(ref invOpt, null, OnInviteReceived);

    var acceptOpt = new AddNotifyCustomInviteAcceptedOptions();
    if (m_InviteAcceptedId != 0)
      customInvitesInterface.RemoveNotifyCustomInviteAccepted(m_InviteAcceptedId);
    m_InviteAcceptedId = customInvitesInterface.AddNotifyCustomInviteAccepted(ref acceptOpt, null, OnInviteAccepted);
  }

  private void GetFriendsData(EpicAccountId localUserId)
  {
    // Runs on every login; earlier invite notifications are removed before being registered again.
    InitInviteCallback();

    // Entries from the previous login are dropped before the new query, so readers see an empty
    // list until its callback fills it again.
    FriendsList.Clear();
    // Incremented once per valid friend and decremented once per finished lookup; the
    // mapping query starts when it returns to zero.
    m_FriendsCount = 0;

    Debug.Log("Getting friends data...");

    QueryFriendsOptions options = new QueryFriendsOptions()
    {
      LocalUserId = localUserId
    };

    FriendsInterface friendsInterface = EOSSDK.PlatformInterface.GetFriendsInterface();
    friendsInterface.QueryFriends(ref options, null, (ref QueryFriendsCallbackInfo data) =>
    {
      Debug.Log("Friends: " + data.ResultCode);
      // On failure no friend is added and OnInitialize is not raised for this login.
      if (data.ResultCode != Result.Success)
      {
        Debug.LogError("Failed to get friends: " + data.ResultCode);
        return;
      }

      GetFriendsCountOptions friendsCountOptions = new GetFriendsCountOptions()
      {
        LocalUserId = localUserId
      };
      int friendsCount = friendsInterface.GetFriendsCount(ref friendsCountOptions);
      Debug.LogFormat("Friends (QueryFriendsCallback): Number of friends: {0}", friendsCount);

      GetFriendAtIndexOptions friendAtIndexOptions = new GetFriendAtIndexOptions()
      {
        LocalUserId = localUserId
      };
      // With zero friends nothing is queued, so OnInitialize is raised right after the loop.
      for (int i = 0; i < friendsCount; ++i)
      {
        friendAtIndexOptions.Index = i;

        // Invalid ids are skipped without counting, so m_FriendsCount equals the number of entries
        // added.
        var friendId = friendsInterface.GetFriendAtIndex(ref friendAtIndexOptions);
        if (friendId.IsValid())
        {
          FriendData friendData = new FriendData()
          {
            UserId = localUserId,
            FriendId = friendId
          };
          FriendsList.Add(friendData);
          m_FriendsCount++;

          // Example: three valid friends raise the counter to 3, each finished lookup lowers it,
          // and the third to finish starts QueryFriendsConnectMappings.
          QueryFriendInfo(friendData);
        }
        else
          Debug.LogWarning("Friends (QueryFriendsCallback): Invalid friend found in friends list");
      }

      if (m_FriendsCount == 0)
        OnInitialize?.Invoke();
    });
  }

  /// <summary>
  /// Queries user info for one friend, copies the display name and then queries presence. Each exit
  /// path lowers m_FriendsCount exactly once: the failure exits through OnFriendQueried, the
  /// success path through the presence callback.
  /// </summary>
  private void QueryFriendInfo(FriendData friendData)
  {
    QueryUserInfoOptions options = new QueryUserInfoOptions()
    {
      LocalUserId = friendData.UserId,
      TargetUserId = friendData.FriendId
    };

    var UserInfoHandle = EOSSDK.PlatformInterface.GetUserInfoInterface();
    UserInfoHandle.QueryUserInfo(ref options, null, (ref QueryUserInfoCallbackInfo data) =>
    {
      // An early return here still decrements the counter, so one failed friend does not stop
      // QueryFriendsConnectMappings and OnInitialize from running.
      if (data.ResultCode != Result.Success)
      {
        Debug.LogErrorFormat("Friends (OnQueryUserInfoCompleted): Error calling QueryUserInfo: {0}", data.ResultCode);
        OnFriendQueried();
        return;
      }

      Debug.Log("Friends (OnQueryUserInfoCompleted): QueryUserInfo successful");

      GetStatusOptions statusOptions = new GetStatusOptions()
      {
        LocalUserId = friendData.UserId,
        TargetUserId = friendData.FriendId
      };
      EOSSDK.PlatformInterface.GetFriendsInterface().GetStatus(ref statusOptions);

      CopyUserInfoOptions copyUserInfoOptions = new CopyUserInfoOptions()
      {
        LocalUserId = friendData.UserId,
        TargetUserId = friendData.FriendId
      };
      Result result = UserInfoHandle.CopyUserInfo(ref copyUserInfoOptions, out var copyUserInfoData);
      if (result != Result.Success)
      {
        Debug.LogErrorFormat("Friends (OnQueryUserInfoCompleted): CopyUserInfo error: {0}", result);
        OnFriendQueried();
        return;
      }

      // If the copied info is null, Name becomes null.
      friendData.Name = copyUserInfoData?.DisplayName;

      // Query friend online status
      QueryFriendOnlineStatus(friendData, () =>
      {
        m_FriendsCount--;
        if (m_FriendsCount == 0)
          QueryFriendsConnectMappings();
      });
    });
  }

  /// <summary>
  /// Shared decrement for the failure exits; whichever call brings the count to zero starts the
  /// mapping query.
  /// </summary>
  private void OnFriendQueried()
  {
    m_FriendsCount--;
    if (m_FriendsCount == 0)
      QueryFriendsConnectMappings();
  }

  /// <summary>
  /// Static so UpdateFriendsOnlineStatus can reuse it; callback runs on success and on failure, so
  /// the caller's counter always reaches zero.
  /// </summary>
  private static void QueryFriendOnlineStatus(FriendData friendData, Action callback)
  {
    // Before the SDK is initialized, the friend's flags stay unchanged and the callback still
    // fires.
    if (!EOSSDK.IsInitialized)
    {
      Logger.LogError("EGS is not initialized");
      callback?.Invoke();
      return;
    }

    QueryPresenceOptions options = new QueryPresenceOptions()
    {
      LocalUserId = friendData.UserId,
      TargetUserId = friendData.FriendId
    };

    PresenceInterface presenceHandle = EOSSDK.PlatformInterface.GetPresenceInterface();
    presenceHandle.QueryPresence(ref options, null, (ref QueryPresenceCallbackInfo data) =>
    {
      if (data.ResultCode != Result.Success)
      {
        Debug.LogErrorFormat("Friends (OnQueryPresenceCompleted): Error calling QueryPresence: {0}", data.ResultCode);
        callback?.Invoke();
        return;
      }

      Debug.Log("Friends (OnQueryPresenceCompleted): QueryPresence successful");

      CopyPresenceOptions copyPresenceOptions = new CopyPresenceOptions()
      {
        LocalUserId = friendData.UserId,
        TargetUserId = friendData.FriendId
      };
      Result result = presenceHandle.CopyPresence(ref copyPresenceOptions, out Info? presenceInfo);
      if (result != Result.Success)
      {
        Debug.LogErrorFormat("Friends (OnQueryPresenceCompleted): CopyPresence error: {0}", result);
        callback?.Invoke();
        return;
      }

      Debug.Log("Friend: " + friendData.Name + " Status : " + presenceInfo?.Status);

      // True only for Status.Online; other presence states such as away give false.
      friendData.IsOnline = ((presenceInfo == null)? false : (presenceInfo.GetValueOrDefault().Status == Status.Online));
      // Only a presence in this game's product counts as playing this game; another product id or
      // none gives false.
      friendData.PlayThisGame = (presenceInfo == null) ? false : (string)presenceInfo.GetValueOrDefault().ProductId == EOSSDK.m_ProductId;

      callback?.Invoke();
    });
  }

  private void QueryFriendsConnectMappings()
  {
    Debug.Log("QueryFriendsConnectMappings");

    // Convert all friends from EpicAccountID to string
    Utf8String[] friendsId = new Utf8String[FriendsList.Count];
    for (int i = 0; i < FriendsList.Count; ++i)
    {
      var resultCode = FriendsList[i].FriendId.ToString(out var utf8String);
      if (resultCode != Result.Success)
      {
        Debug.LogErrorFormat("Friends (QueryFriendsConnectMappings): Couldn't convert EpicAccountId to string: {0}", resultCode);
        return;
      }

      friendsId[i] = utf8String;
    }

    // Create and send request
    QueryExternalAccountMappingsOptions options = new QueryExternalAccountMappingsOptions()
    {
      AccountIdType = ExternalAccountType.Epic,
      LocalUserId = EOSSDK.ProductUserId,
      ExternalAccountIds = friendsId
    };

    ConnectInterface ConnectHandle = EOSSDK.PlatformInterface.GetConnectInterface();
    // Translates Epic account ids into product user ids, the id type that SendInvite targets.
    ConnectHandle.QueryExternalAccountMappings(ref options, null, (ref QueryExternalAccountMappingsCallbackInfo data) =>
    {
      if (data.ResultCode != Result.Success)
      {
        Debug.LogErrorFormat("Friends (OnQueryExternalAccountMappingsCompleted): Error calling QueryExternalAccountMappings: " + data.ResultCode);
        return;
      }

      Debug.Log("Friends (OnQueryExternalAccountMappingsCompleted): QueryExternalAccountMappings successful");

      // Update connected Epic Accounts associated with our friends
      foreach (var friend in FriendsList)
      {
        // Converted again because the cached lookup below is keyed by the same string form used in
        // the query.
        var resultCode = friend.FriendId.ToString(out var utf8String);
        if (resultCode == Result.Success)
        {
          GetExternalAccountMappingsOptions externalAccountMappingOptions = new GetExternalAccountMappingsOptions()
          {
            AccountIdType = ExternalAccountType.Epic,
            LocalUserId = data.LocalUserId,
            TargetExternalUserId = utf8String
          };

          // Reads the mapping cached by the query; a friend with no product account keeps
          // FriendProductId null.
          ProductUserId productUserId = ConnectHandle.GetExternalAccountMapping(ref externalAccountMappingOptions);
          if (productUserId != null && productUserId.IsValid())
          {
            friend.FriendProductId = productUserId;

            Debug.Log("-------------------------");
            Debug.Log("Name: " + friend.Name);
            Debug.Log("PlayBiped: " + friend.PlayThisGame);
            Debug.Log("IsOnline: " + friend.IsOnline);
            Debug.Log("-------------------------");
          }
          else
            Debug.LogWarningFormat("Friends (OnQueryExternalAccountMappingsCompleted): No connected Epic Account associated with EpicAccountId = ({0})", utf8String);
        }
        else
        {
          Debug.LogErrorFormat("Friends (OnQueryExternalAccountMappingsCompleted): ToString of FriendData.UserId failed with result = {0}", resultCode);
        }
      }

      // Raised here only after the mapping query succeeds; with no friends GetFriendsData raises it
      // instead.
      OnInitialize?.Invoke();
      Debug.Log("<color=green>EOS inititalize successful</color>");
    });
  }

  /// <summary>
  /// Fires callback after every friend's presence returns; with an empty list it fires at once.
  /// </summary>
  public static void UpdateFriendsOnlineStatus(Action callback)
  {
    // Example: with four friends the counter starts at 4, each presence callback lowers it, and
    // the fourth to return fires callback.
    m_FriendsCount = FriendsList.Count;
    if (m_FriendsCount == 0)
    {
      callback?.Invoke();
      return;
    }
    foreach (var friend in FriendsList)
      QueryFriendOnlineStatus(friend, () =>
      {
        m_FriendsCount--;
        if (m_FriendsCount == 0)
          callback?.Invoke();
      });
  }

  // --- Custom Invites --------------------------------------------------
  public static void SetInvitePayload(string InvitePayload)
  {
    if (!EOSSDK.IsInitialized)
      return;

    // OnInviteReceived and OnInviteAccepted accept only payloads that parse as a ulong lobby id,
    // such as "123456", so this string is expected in that form.
    SetCustomInviteOptions options = new SetCustomInviteOptions()
    {
      LocalUserId = EOSSDK.ProductUserId,
      Payload = InvitePayload
    };
    var result = EOSSDK.PlatformInterface.GetCustomInvitesInterface().SetCustomInvite(ref options);
    if (result == Result.Success)
      Debug.LogFormat("CustomInvites (SetPayload): custom payload set to \"{0}\"", InvitePayload);
    else
      Debug.LogError("CustomInvites (SetPayload): failed to set custom invite payload");
  }

  public static void SendInvite(FriendData friendData)
  {
    Debug.Log("SendInvite to " + friendData.Name);

    // Targets FriendProductId, which only a successful mapping query fills; the outcome is only
    // logged.
    SendCustomInviteOptions options = new SendCustomInviteOptions()
    {
      LocalUserId = EOSSDK.ProductUserId,
      TargetUserIds = new ProductUserId[] { friendData.FriendProductId }
    };

    CustomInvitesInterface customInvitesInterface = EOSSDK.PlatformInterface.GetCustomInvitesInterface();
    customInvitesInterface.SendCustomInvite(ref options, null, (ref SendCustomInviteCallbackInfo data) =>
    {
      if (data.ResultCode == Result.Success)
        Debug.Log("CustomInvites (OnSendCustomInvite): custom invite sent");
      else
        Debug.Log("CustomInvites (OnSendCustomInvite): failed to send custom invite");
    });
  }

  /// <summary>
  /// Parses the payload as a lobby id, looks up the display name and posts ELobbyInviteReceive with
  /// accept and reject actions. Both actions finalize the invite; accept runs OnInviteAccepted
  /// first.
  /// </summary>
  void OnInviteReceived(ref OnCustomInviteReceivedCallbackInfo data)
  {
    Logger.LogInfo("---------- OnInviteReceived ------------");
    Logger.LogInfo("CustomInviteId: " + data.CustomInviteId);
    Logger.LogInfo("Payload: " + data.Payload);
    Logger.LogInfo("TargetUserId: " + data.TargetUserId);
    Logger.LogInfo("LocalUserId: " + data.LocalUserId);
    Logger.LogInfo("----------------------------------------");

    if (!ulong.TryParse(data.Payload, out ulong lobbyId))
    {
      Logger.LogError("CustomInvites (OnInviteReceived): invalid lobby id in invite payload");
      return;
    }
    // The invite's TargetUserId is the id used for the name lookup and stored as the friend id.
    ProductUserId friendProductId = data.TargetUserId;
    FinalizeInviteOptions confirmInvite = new FinalizeInviteOptions
    {
      LocalUserId = data.LocalUserId,
      TargetUserId = data.TargetUserId,
      CustomInviteId = data.CustomInviteId,
      ProcessingResult = Result.Success
    };
    // Built here so the accept action can run OnInviteAccepted with this invite's users and
    // payload.
    OnCustomInviteAcceptedCallbackInfo acceptInviteInfo = new OnCustomInviteAcceptedCallbackInfo
    {
      LocalUserId = data.LocalUserId,
      TargetUserId = data.TargetUserId,
      Payload = data.Payload
    };

    // Posting waits for the name lookup. GetUsernameFromInvite calls back only when every step
    // succeeds; otherwise no event is posted.
    GetUsernameFromInvite(friendProductId, (string username) =>
    {
      Biped.LobbyInviteReceive lobbyInfo = new Biped.LobbyInviteReceive()
      {
        m_IDFriend = (ulong)friendProductId.InnerHandle.ToInt64(),
        m_LobbyID = lobbyId,
        nicknameFriend = username,
        acceptAction = () =>
        {
          OnInviteAccepted(ref acceptInviteInfo);
          EOSSDK.PlatformInterface.GetCustomInvitesInterface().FinalizeInvite(ref confirmInvite);
        },
        rejectAction = () =>
        {
          EOSSDK.PlatformInterface.GetCustomInvitesInterface().FinalizeInvite(ref confirmInvite);
        }
      };

      Logger.LogInfo($"Receive invite from friend:{lobbyInfo.m_IDFriend} lobby:{lobbyInfo.m_LobbyID}");
      SimpleSingleton<EventManager>.Instance.SendEvent(Biped.EEvent.ELobbyInviteReceive, lobbyInfo);
    });
  }

  /// <summary>
  /// Runs both for the SDK's accepted notification and from the accept action. It finalizes the
  /// invite and posts ELobbyJoinRequest with the parsed lobby id.
  /// </summary>
  void OnInviteAccepted(ref OnCustomInviteAcceptedCallbackInfo data)
  {
    if (!ulong.TryParse(data.Payload, out ulong lobbyId))
    {
      Logger.LogError("CustomInvites (OnInviteAccepted): invalid lobby id in invite payload");
      return;
    }

    Biped.LobbyJoinRequest lobbyInfo = new Biped.LobbyJoinRequest()
    {
      m_IDFriend = (ulong)data.LocalUserId.InnerHandle,
      m_LobbyID = lobbyId
    };

    FinalizeInviteOptions confirmInvite = new FinalizeInviteOptions
    {
      LocalUserId = data.LocalUserId,
      TargetUserId = data.TargetUserId,
      CustomInviteId = data.CustomInviteId,
      ProcessingResult = Result.Success
    };
    EOSSDK.PlatformInterface.GetCustomInvitesInterface().FinalizeInvite(ref confirmInvite);

    Logger.LogInfo($"Receive join request from friend:{lobbyInfo.m_IDFriend} lobby:{lobbyInfo.m_LobbyID}");
    SimpleSingleton<EventManager>.Instance.SendEvent(Biped.EEvent.ELobbyJoinRequest, lobbyInfo);
  }

  /// <summary>
  /// Chains three steps: a product-to-Epic mapping query, a user info query, then a copy of the
  /// display name. The callback runs only at the end of a fully successful chain.
  /// </summary>
  void GetUsernameFromInvite(ProductUserId targetUserId, Action<string> callback)
  {
    QueryProductUserIdMappingsOptions queryOptions = new QueryProductUserIdMappingsOptions()
    {
      LocalUserId = EOSSDK.ProductUserId,
      ProductUserIds = new ProductUserId[] { targetUserId }
    };

    EOSSDK.PlatformInterface.GetConnectInterface().QueryProductUserIdMappings(ref queryOptions, null, (ref QueryProductUserIdMappingsCallbackInfo info) =>
    {
      if (info.ResultCode == Result.Success)
      {
        GetProductUserIdMappingOptions mappingOptions = new GetProductUserIdMappingOptions()
        {
          LocalUserId = EOSSDK.ProductUserId,
          AccountIdType = ExternalAccountType.Epic,
          TargetProductUserId = targetUserId
        };
        EOSSDK.PlatformInterface.GetConnectInterface().GetProductUserIdMapping(ref mappingOptions, out var outAccountId);
        // The mapping gives the Epic account id as a string, which is parsed back into an
        // EpicAccountId for the user info query.
        var userId = EpicAccountId.FromString(outAccountId);

        var options = new QueryUserInfoOptions()
        {
          LocalUserId = EOSSDK.LocalUserId,
          TargetUserId = userId
        };
        EOSSDK.PlatformInterface.GetUserInfoInterface().QueryUserInfo(ref options, null, (ref QueryUserInfoCallbackInfo queryCallbackData) =>
        {
          if (queryCallbackData.ResultCode == Result.Success)
          {
            CopyUserInfoOptions copyOptions = new CopyUserInfoOptions
            {
              LocalUserId = queryCallbackData.LocalUserId,
              TargetUserId = queryCallbackData.TargetUserId
            };
            EOSSDK.PlatformInterface.GetUserInfoInterface().CopyUserInfo(ref copyOptions, out var copyData);
            if (copyData != null)
            {
              callback?.Invoke(copyData?.DisplayName);
            }
          }
        });
      }
    });
  }
}
