
/*
 * Base for a pending Steam lobby operation: it records its start time and an increasing id,
 * reports when real time passes StartTime plus Timeout, and clears SteamLobby.currentTask in
 * FinishTask.
 */
namespace Biped.Lobby.SteamLobby
{
    public abstract class SteamTask
    {
        public float StartTime;
        public int taskID;
        public float Timeout = 20f;
        public string taskName = "";
        static int nextTaskId = 1;
        /// <summary>
        /// The default of 10 seconds replaces the field's 20 for any subclass that passes no value.
        /// </summary>
        protected SteamTask(float timeout_ = 10f)
        {
            StartTime = Timestamp.curRealTime;
            Timeout = timeout_;
            // Pre-increment from 1 makes the first task id 2.
            taskID = ++nextTaskId;
        }

        public bool isTimeOut()
        {
            // For example, StartTime 100 with Timeout 10 times out once the current real time
            // exceeds 110.
            return StartTime + Timeout < Timestamp.curRealTime;
        }

        public virtual void FinishTask()
        {
            SteamLobby.currentTask = null;
            Logger.LogInfo("task finish:" + taskName);
        }

        public virtual void OnTimeOut()
        {
            Logger.LogInfo("task timeout:" + taskName);
        }
    }
}
