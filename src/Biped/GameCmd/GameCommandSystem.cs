/*
 * Registers and dispatches console commands. Init creates one instance of each built-in command,
 * indexes them by lowercase header in dicGameCmd, and adds the delegate-based "exec" command.
 * ExecuteGameCommand trims a line, tokenizes it with TokenUtils and looks up the first token. It
 * then hands the whole token array to the matching command. exec feeds each line of a file back
 * through that same path.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Biped.GameCmd
{
    public class GameCommandSystem : SimpleSingleton<GameCommandSystem>
    {
        /// <summary>
        /// Holds raw lines as typed. Only calls with record set to true add to it, so script lines
        /// run by exec are left out.
        /// </summary>
        List<string> historyCmdLines = new List<string>();
        string strCurrentCmd = "";

        // 命令表
        Dictionary<GameCommadType, IGameCommand> mapGameCmd = new Dictionary<GameCommadType, IGameCommand>();
        /// <summary>
        /// The only table ExecuteGameCommand consults, keyed by lowercase header. Init fills it
        /// from mapGameCmd, and RegisterCommand adds to it.
        /// </summary>
        Dictionary<string, IGameCommand> dicGameCmd = new Dictionary<string, IGameCommand>();

        /// <summary>
        /// These shared result objects are filled in by Init. The same instance is returned for
        /// every failure of its kind.
        /// </summary>
        CmdResult NotFindCmd = new CmdResult();
        CmdResult ErrorCmdFormat = new CmdResult();

        public delegate void MethodDelegate (string[] args);

        /// <summary>
        /// Init registers each instance under the key it is stored with here, not by its own
        /// cmdType property.
        /// </summary>
        void MapTypeToCmd()
        {
            mapGameCmd[Biped.GameCmd.GameCommadType.CMD_HELP] = new HelpCmd();
            mapGameCmd[Biped.GameCmd.GameCommadType.CMD_MOVETOCHECKPOINT] = new MoveToCheckPointCmd();     
            mapGameCmd[Biped.GameCmd.GameCommadType.CMD_LOAD] = new LoadCmd();
            mapGameCmd[Biped.GameCmd.GameCommadType.CMD_SIMPLEMOVE] = new SimpleMoveToCheckPointCmd();
            mapGameCmd[Biped.GameCmd.GameCommadType.CMD_LOCK] = new LockLevelCmd();
            mapGameCmd[Biped.GameCmd.GameCommadType.CMD_ENABLELEVELTICK] = new EnableLevelTick();
            mapGameCmd[Biped.GameCmd.GameCommadType.CMD_ENABLEGAMEOBJECT] = new EnableGameObject();
            mapGameCmd[Biped.GameCmd.GameCommadType.CMD_SHADOW_RESOLUTION] = new ShadowResolution();
            mapGameCmd[Biped.GameCmd.GameCommadType.CMD_UNLOCK] = new UnLockLevelCmd();
            mapGameCmd[Biped.GameCmd.GameCommadType.CMD_RELOADJSON] = new ReloadJsonCmd();
            mapGameCmd[Biped.GameCmd.GameCommadType.CMD_FINISH] = new FinishLevelCmd();
            mapGameCmd[Biped.GameCmd.GameCommadType.CMD_CLEAR] = new ClearSaveCmd();
            mapGameCmd[Biped.GameCmd.GameCommadType.CMD_LMMTEST] = new LevelMemoryTestCmd();
            mapGameCmd[Biped.GameCmd.GameCommadType.CMD_ADDCOIN] = new AddCoinCmd();
            mapGameCmd[Biped.GameCmd.GameCommadType.CMD_CHALLENGE] = new ChallengeCmd();
            mapGameCmd[Biped.GameCmd.GameCommadType.CMD_CLEARSTAT] = new ClearStatCmd();
        }

        /// <summary>
        /// Wraps a delegate as a command so callers can add console commands without writing a new
        /// class. Every instance reports CMD_DELEGATE and exists only in dicGameCmd.
        /// </summary>
        public class DelegateCommand : IGameCommand
        {
            public DelegateCommand(string name, MethodDelegate excuteMethod, string helpDesc = "", string respDesc = "")
            {
                strName = name;
                method = excuteMethod;
                strHelpDesc = helpDesc;
                strRespDesc = respDesc;
            }

            public override GameCommadType cmdType
            {
                get
                {
                    return GameCommadType.CMD_DELEGATE;
                }
            }

            /// <summary>
            /// Any exception from the delegate propagates to the caller. Otherwise the result is
            /// true, whatever the delegate did.
            /// </summary>
            protected override bool Execute(string[] args)
            {
                method(args);
                return true;
            }

            public override string CommadHeader()
            {
                return strName;
            }

            protected override string GetHelper()
            {
                return strHelpDesc;
            }

            protected override string GetRespInfo()
            {
                return strRespDesc;
            }

            public MethodDelegate method;

            private string strName;
            private string strHelpDesc;
            private string strRespDesc;
        }

        /// <summary>
        /// Must run exactly once before ExecuteGameCommand. Until then dicGameCmd is empty and
        /// every non-empty line yields NotFindCmd. A second call throws, because Add rejects
        /// headers already present.
        /// </summary>
        public override void Init()
        {
            MapTypeToCmd();
            // Depends on the command types before CMD_COUNT being contiguous; two commands
            // sharing a header make Add throw.
            for (Biped.GameCmd.GameCommadType type = Biped.GameCmd.GameCommadType.CMD_HELP; type < Biped.GameCmd.GameCommadType.CMD_COUNT; ++type)
            {
                dicGameCmd.Add(mapGameCmd[type].CommadHeader().ToLower(), mapGameCmd[type]);
            }

            // exec is added after the built-in commands, so a built-in with that header would make
            // RegisterCommand log a clash instead of replacing it.
            RegisterCommand("exec", CmdExec, "Executes commands from file");

            NotFindCmd.bGameCmdResult = false;
            NotFindCmd.strRespond = "<color=yellow>Not Find Command</color>";

            ErrorCmdFormat.bGameCmdResult = false;
            ErrorCmdFormat.strRespond = "<color=yellow>Command Format Error</color>";
        }

        /// <summary>
        /// Accepts "exec file" or "exec -s file". For example, "exec -s boot.txt" runs each line of
        /// boot.txt and hides any error. The lines are not recorded, and their results are ignored.
        /// The first exception, whether from reading the file or from a command, stops the
        /// remaining lines.
        /// </summary>
        public void CmdExec(string[] arguments)
        {
            Debug.Log("CmdExec");
            bool suppressErrors = false;
            string scriptPath = "";

            // 解析命令行参数
            if (arguments.Length == 2)
            {
                // 普通执行模式
                scriptPath = arguments[1];
            }
            else if (arguments.Length == 3 && arguments[1] == "-s")
            {
                // 静默模式
                suppressErrors = true;
                scriptPath = arguments[2];
            }
            else
            {
                Debug.LogError("Usage: exec [-s] <filename>");
                return;
            }

            try
            {
                string[] commands = System.IO.File.ReadAllLines(scriptPath);
                for (int i = 0; i < commands.Length; i++)
                {
                    ExecuteGameCommand(commands[i], false);
                }
            }
            catch(System.Exception e)
            {
                if(!suppressErrors)
                {
                    Debug.LogError("Exec failed: " + e.Message);
                }
            }

        }

        /// <summary>
        /// A name already present is logged and left unchanged. Otherwise the command is stored
        /// under its lowercase name, so lookups ignore case.
        /// </summary>
        public void RegisterCommand(string name, MethodDelegate method, string help = "", string resp = "")
        {
            if(!dicGameCmd.ContainsKey(name))
            {
                var cmd = new DelegateCommand(name, method, help, resp);
                dicGameCmd.Add(cmd.CommadHeader().ToLower(), cmd);
            }
            else
            {
                Debug.LogError("Already add command " + name);
            }
        }

        /// <summary>
        /// Only the first token is lowercased for the lookup; the other tokens keep their case. For
        /// "AddCoin 5" the key is "addcoin" and the command receives ["AddCoin", "5"]. An empty or
        /// all-whitespace line produces no tokens and returns ErrorCmdFormat.
        /// </summary>
        public CmdResult ExecuteGameCommand(string strCmdLine, bool record = true)    // 返回是否成功
        {
            Debug.Log("ExecuteGameCommand");
            if (record)
            {
                historyCmdLines.Add(strCmdLine);
            }
            strCurrentCmd = strCmdLine.Trim();

            var commands = TokenUtils.Tokenize(strCurrentCmd);
            if (commands.Count >= 1)
            {
                IGameCommand cmd;
                string strCmd = commands[0].ToLower();
                if (dicGameCmd.TryGetValue(strCmd, out cmd))
                {
                    return cmd.ExecuteCmd(commands.ToArray());
                }
                else
                {
                    return NotFindCmd;
                }
            }
            return ErrorCmdFormat;
        }
    }
}
