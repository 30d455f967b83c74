
/*
 * Starts or ends a challenge group from the console. Execute scans the current ECS world's
 * challenge components for the first one whose groupID matches args[1]. It then acts according to
 * args[2] and that challenge's state. A missing world or group only produces an error log.
 */
namespace Biped.GameCmd
{
    public class ChallengeCmd : IGameCommand
    {
        public override GameCommadType cmdType
        {
            get
            {
                return GameCommadType.CMD_CHALLENGE;
            }
        }

        protected override bool Execute(string[] args)
        {
            var groupID = int.Parse(args[1]);
            var status = int.Parse(args[2]);

            if(ECS.Current != null)
            {
                var iter = ECS.Current.GetComponentIterator(EntityComponentType.ECT_Challenge);
                while(iter.MoveNext())
                {
                    var chanlenge = iter.Current as Challenge;
                    if(chanlenge.groupID == groupID)
                    {
                        // "challenge 3 0" starts group 3 only if it is idle, and "challenge 3 1"
                        // ends it only if it has started. Any other status or state leaves it
                        // untouched, yet the command returns true at the first match.
                        if(status == 0 && chanlenge.state == ChallengeState.CS_IDEL)
                        {
                            chanlenge.DoStartChallenge();
                        }
                        else if(status == 1 && chanlenge.state == ChallengeState.CS_START)
                        {
                            chanlenge.DoEndChallenge();
                        }
                        return true;
                    }
                }
            }

            // Reached when no world is active or no challenge carries the group id; the command
            // still reports true.
            Logger.LogError("challenge " + groupID + " not found");

            return true;
        }

        public override string CommadHeader()
        {
            return "challenge";
        }

        protected override string GetHelper()
        {
            return "challenge id 0/1";
        }

        protected override string GetRespInfo()
        {
            return "";
        }

        private bool enable = true;
    }

}
