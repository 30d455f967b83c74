using rail;

namespace Biped.Lobby
{
    public partial class JoinRoomTask
    {
        /// <summary>
        /// Once the room is open its data is fetched, which OnRoomData checks before joining; a
        /// room that cannot be opened ends the task as a room that does not exist.
        /// </summary>
        private void OnRoomOpen(RAILEventID id, rail.EventBase data_)
        {
            if (data_.user_data != taskID.ToString())
                return;
            if (data_.result == RailResult.kSuccess)
            {
                curRoom.room.AsyncGetAllRoomData(taskID.ToString());
            }
            else
            {
                FinishTask();
                JoinNotify(EnterResponse.k_EChatRoomEnterResponseDoesntExist, roomId_, 0, "");
            }
        }
    }
}
