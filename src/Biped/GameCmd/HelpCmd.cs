/*
 * Help command whose Execute always succeeds, so ExecuteCmd always returns the response text in
 * blue tags and never shows the helper text.
 */
using Biped.Lobby;
using UnityEngine;
using UnityEngine.UI;

namespace Biped.GameCmd
{
    public class HelpCmd : IGameCommand
    {
        public override GameCommadType cmdType{get { return GameCommadType.CMD_HELP; }}

        protected override bool Execute(string[] args)
        {
            return true;
        }
        public override string CommadHeader()
        {
            return "Help";
        }

        protected override string GetHelper()
        {
            return "you can do string with game command";
        }

        protected override string GetRespInfo()
        {
            return "You will get some info about the command.";
        }
    }
}
