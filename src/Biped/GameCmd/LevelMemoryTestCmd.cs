/*
 * Configures and starts an MMAutoCheck run from the console. args[1] selects a single level or a
 * preset group of test levels, along with the start mode, and args[2] becomes timeCount. Each
 * branch up to -5 clears testLevelList before filling it, so levels from earlier runs do not carry
 * over. The -6 branch touches neither the list nor levelId.
 */
namespace Biped.GameCmd
{
    public class LevelMemoryTestCmd : IGameCommand
    {
        public override GameCommadType cmdType
        {
            get
            {
                return GameCommadType.CMD_LMMTEST;
            }
        }

        protected override bool Execute(string[] args)
        {
            // The returned instance is discarded; this call comes before any use of Instance.
            MonoSingleton<MMAutoCheck>.GetInstance();
            var levelId = int.Parse(args[1]);
            // A non-negative value runs just that level locally with an empty testLevelList. For
            // example, "lmmtest 12 5" sets levelId to 12, starts the run, and then sets timeCount
            // to 5.
            if (levelId >= 0)
            {
                MonoSingleton<MMAutoCheck>.Instance.testLevelList.Clear();

                MonoSingleton<MMAutoCheck>.Instance.levelId = levelId;
                MonoSingleton<MMAutoCheck>.Instance.StartLocal();
            }
            //第一章
            else if (levelId == -1)
            {
                MonoSingleton<MMAutoCheck>.Instance.testLevelList.Clear();

                // The preset branches all store levelId -1 and pass their levels through
                // testLevelList instead.
                MonoSingleton<MMAutoCheck>.Instance.levelId = -1;
                MonoSingleton<MMAutoCheck>.Instance.testLevelList.AddRange(MonoSingleton<MMAutoCheck>.Instance.mmTestLevel_1);
                MonoSingleton<MMAutoCheck>.Instance.StartLocal();
            }
            //第二章
            else if (levelId == -2)
            {
                MonoSingleton<MMAutoCheck>.Instance.testLevelList.Clear();

                MonoSingleton<MMAutoCheck>.Instance.levelId = -1;
                MonoSingleton<MMAutoCheck>.Instance.testLevelList.AddRange(MonoSingleton<MMAutoCheck>.Instance.mmTestLevel_2);
                MonoSingleton<MMAutoCheck>.Instance.StartLocal();
            }
            //第三章
            else if (levelId == -3)
            {
                MonoSingleton<MMAutoCheck>.Instance.testLevelList.Clear();

                MonoSingleton<MMAutoCheck>.Instance.levelId = -1;
                MonoSingleton<MMAutoCheck>.Instance.testLevelList.AddRange(MonoSingleton<MMAutoCheck>.Instance.mmTestLevel_3);
                MonoSingleton<MMAutoCheck>.Instance.StartLocal();
            }
            //全章
            else if (levelId == -4)
            {
                MonoSingleton<MMAutoCheck>.Instance.testLevelList.Clear();

                MonoSingleton<MMAutoCheck>.Instance.levelId = -1;
                // For -4 the three preset lists are appended in the order 1, 2, 3.
                MonoSingleton<MMAutoCheck>.Instance.testLevelList.AddRange(MonoSingleton<MMAutoCheck>.Instance.mmTestLevel_1);
                MonoSingleton<MMAutoCheck>.Instance.testLevelList.AddRange(MonoSingleton<MMAutoCheck>.Instance.mmTestLevel_2);
                MonoSingleton<MMAutoCheck>.Instance.testLevelList.AddRange(MonoSingleton<MMAutoCheck>.Instance.mmTestLevel_3);
                MonoSingleton<MMAutoCheck>.Instance.StartLocal();
            }
            else if (levelId == -5)
            {
                // -5 loads only the first preset list and calls StartNetSvr instead of running
                // locally.
                MonoSingleton<MMAutoCheck>.Instance.testLevelList.Clear();

                MonoSingleton<MMAutoCheck>.Instance.levelId = -1;
                MonoSingleton<MMAutoCheck>.Instance.testLevelList.AddRange(MonoSingleton<MMAutoCheck>.Instance.mmTestLevel_1);
                MonoSingleton<MMAutoCheck>.Instance.StartNetSvr();
            }
            else if (levelId == -6)
            {
                // -6 only calls StartNetClient, keeping whatever list and levelId are already set.
                MonoSingleton<MMAutoCheck>.Instance.StartNetClient();
            }

            // Runs after whichever start call was made, and also for values below -6, where
            // nothing starts. A missing args[2] throws here, after the start call.
            MonoSingleton<MMAutoCheck>.Instance.timeCount = int.Parse(args[2]);
            return true;
        }

        public override string CommadHeader()
        {
            return "lmmtest";
        }

        protected override string GetHelper()
        {
            return "lmmtest levelId count";
        }

        protected override string GetRespInfo()
        {
            return "";
        }

        private bool enable = true;
    }
}
