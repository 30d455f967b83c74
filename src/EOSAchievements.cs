/*
 * Wraps the Epic Online Services achievements interface in two static calls that act for the
 * product user id held by EOSSDK. UnlockAchievement unlocks one achievement, and
 * RegisterAchievement starts a definitions query and a query of the local player's own
 * achievements. Every call is asynchronous, and its result code only reaches the Unity log.
 */
using UnityEngine;
using Code.EOS;
using Epic.OnlineServices;
using Epic.OnlineServices.Logging;
using Epic.OnlineServices.UserInfo;
using Epic.OnlineServices.Achievements;
using Epic.OnlineServices.Presence;

public class EOSAchievements : MonoBehaviour
{
  public static void UnlockAchievement(int achievementId)
  {
    // The integer id becomes its decimal string, so an id of 7 is sent as the single-element array
    // holding "7".
    UnlockAchievementsOptions options = new UnlockAchievementsOptions()
    {
      UserId = EOSSDK.ProductUserId,
      AchievementIds = new Utf8String[] { achievementId.ToString() }
    };

    EOSSDK.PlatformInterface.GetAchievementsInterface().UnlockAchievements(ref options, null, (ref OnUnlockAchievementsCompleteCallbackInfo data) =>
    {
      Debug.Log("UnlockAchievement: " + data.ResultCode);
    });
  }

  public static void RegisterAchievement()
  {
    // RegisterAchievement in EGS by calling QueryDefinitions
    QueryDefinitionsOptions queryDefinitionOptions = new QueryDefinitionsOptions()
    {
      LocalUserId = EOSSDK.ProductUserId
    };
    AchievementsInterface interfaceHandle = EOSSDK.PlatformInterface.GetAchievementsInterface();
    interfaceHandle.QueryDefinitions(ref queryDefinitionOptions, null, (ref OnQueryDefinitionsCompleteCallbackInfo data) =>
    {
      Debug.Log("RegisterAchievement: " + data.ResultCode);
    });

    // QueryPlayerAchievements
    QueryPlayerAchievementsOptions queryPlayerAchievementsOptions = new QueryPlayerAchievementsOptions()
    {
      LocalUserId = EOSSDK.ProductUserId,
      TargetUserId = EOSSDK.ProductUserId
    };
    // This starts right after QueryDefinitions without waiting for its callback, so the two
    // queries may complete in either order.
    interfaceHandle.QueryPlayerAchievements(ref queryPlayerAchievementsOptions, null, (ref OnQueryPlayerAchievementsCompleteCallbackInfo data) =>
    {
      Debug.Log("QueryPlayerAchievements: " + data.ResultCode);
    });
  }
}
