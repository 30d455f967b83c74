/*
 * Base for console-style game commands. ExecuteCmd runs a subclass's Execute and turns its boolean
 * outcome into a CmdResult: on success the response is GetRespInfo's text in blue, and on failure
 * it is GetHelper's text in red. Subclasses also supply the header string and command type that
 * identify them.
 */
using Biped.Lobby;
using UnityEngine;
using UnityEngine.UI;

namespace Biped.GameCmd
{
    public class CmdResult
    {
        public bool bGameCmdResult = true;
        public string strRespond = "";
    }    

    public abstract class IGameCommand
    {
        protected abstract bool Execute(string[] args);
        protected abstract string GetHelper();
        protected abstract string GetRespInfo();
        /// <summary>
        /// Empty text gives an empty response with no color tags. For example, success with
        /// GetRespInfo returning "" yields strRespond "", while failure with helper
        /// "MoveToCheckPoint number." yields "&lt;color=red&gt;MoveToCheckPoint
        /// number.&lt;/color&gt;".
        /// </summary>
        public virtual CmdResult ExecuteCmd( string[] args )
        {
            CmdResult cmdRst = new CmdResult();
            bool bExecuteRst = Execute(args);

            cmdRst.bGameCmdResult = bExecuteRst;
            if (bExecuteRst)
            {
                string strInfo = GetRespInfo();
                if (!strInfo.Equals(""))
                {
                    cmdRst.strRespond = "<color=blue>" + strInfo + "</color>";
                }
                else
                {
                    cmdRst.strRespond = "";
                }   
            }
            else
            {                
                string strHelper = GetHelper();
                if (!strHelper.Equals(""))
                {
                    cmdRst.strRespond = "<color=red>" + strHelper + "</color>";
                }
                else
                {
                    cmdRst.strRespond = "";
                }
            }
            return cmdRst;
        }
        public abstract string CommadHeader();

        public abstract GameCommadType cmdType { get; }
    }
}
