/*
 * Sends the leave-game event, with LevelAbort as its reason, when LeaveGame is called.
 */
using UnityEngine;

namespace Biped;

public class PauseUI : MonoBehaviour
{
  public void LeaveGame()
  {
    SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveGameOp, ELeaveReason.LevelAbort);
  }
}
