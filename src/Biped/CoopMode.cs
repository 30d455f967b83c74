/*
 * Runs a coop level as a small state machine. It stays in LevelInit until the ELevelStart event
 * arrives; Initialize subscribes to that event and Dispose unsubscribes. The event resets the
 * welcome timer and moves the mode to LevelStart. Tick then waits for that timer before entering
 * LevelGaming, and in LevelGaming it finishes once the completed sublevel index reaches the
 * level's goal. The cinematic helpers hand playback to the game menu and block level input for its
 * length.
 */
using UnityEngine;

namespace Biped
{
    public class CoopMode : LevelMode
    {
        public enum CenterBoardState
        {
            CBS_NULL = 0,
            CBS_GO,
        }

        public enum State
        {
            LevelInit = 0,
            LevelStart,
            LevelGaming,
            LevelFinish,
        }
        public State state = State.LevelInit;

        [ReadOnly]
        public int subLevelCompleteIndex = -1;

        public TickTimer welcomeTimer;    
        public TickTimer cinematicTimer;
        [ReadOnly]
        public TickTimer countDownTimer;

        public override bool Initialize(Level l)
        {
            if (!base.Initialize(l))
            {
                return false;
            }
            SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELevelStart, OnLevelStart);
            return true;
        }

        public float cinematicFadeTime = 2.0f;

        public override void Dispose()
        {
            base.Dispose();
            SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ELevelStart, OnLevelStart);
        }

        public bool InCinematic
        {
            get
            {
                return !cinematicTimer.Finish;
            }
        }

        public void EnterCinematicMode(float cinematicTime)
        {
            GameMenuManager.GetInstance().AutoPlayCinematic(cinematicTime);
            // Input stays blocked for the cinematic plus a fade on each side, counted at 60 ticks
            // per second. For example, 5 s with the default 2 s fade gives 9 s, which is 540
            // ticks.
            cinematicTime += cinematicFadeTime * 2.0f;
            Level.CurLevel.DisableInput((int)(cinematicTime * 60f));
        }

        public void ExitCinematicMode()
        {
            GameMenuManager.GetInstance().AutoExitCinematic();
            Level.CurLevel.KillInputDisableTimer();
            Level.CurLevel.EnableInput();
        }

        private void OnLevelStart(object ev)
        {
            welcomeTimer.Reset();
            state = State.LevelStart;
        }

        public override void Tick(float deltaTime)
        {
            if (!Validate())
                return;

            // Ticked before the IsFinish early return, so InCinematic keeps updating after the
            // level ends.
            cinematicTimer.Tick();
            
            base.Tick(deltaTime);

            if (IsFinish)
                return;

            // LevelInit and LevelFinish have no case here. The mode waits for the ELevelStart
            // event in the first and stays put in the second.
            switch (state)
            {
                case State.LevelStart:
                    if(welcomeTimer.Tick())
                    {
                        state = State.LevelGaming;
                    }
                    break;
                case State.LevelGaming:
                    {
                        state = CheckState();
                    }
                    
                    break;
            }
        }

        //验证数据完整性
        public bool Validate()
        {
            return true;
        }

        protected State CheckState()
        {
            // subLevelCompleteIndex starts at -1, so the level cannot finish until something
            // writes a completed index that matches goalSublLevelIndex.
            if(level != null && level.goalSublLevelIndex == subLevelCompleteIndex)
            {
                return State.LevelFinish;
            }

            return State.LevelGaming;
        }


        public override bool Reset()
        {
            return true;
        }
    }
}
