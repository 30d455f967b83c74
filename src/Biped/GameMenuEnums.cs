/*
 * Numbers the top-level menu states, the menu UI node states, the menu kinds and the menu
 * transition phases. Every value comes from position alone, so reordering renumbers all later
 * members.
 */
namespace Biped
{
    public enum GameMenuStateType
    {
        Game_MenuState_None,
        Game_MenuState_MainMenu,
        Game_MenuState_Loading,
        Game_MenuState_ExitLoading,
        Game_MenuState_Reloading,
        Game_MenuState_Gaming,
        Game_MenuState_Rhythm_Note,
        /// <summary>
        /// Equals 7, the number of states before it, Game_MenuState_None included.
        /// </summary>
        Game_MenuState_Count
    }

    public enum MenuUINodeState
    {
        Game_NodeState_None,    // 0
        Game_NodeState_Welcome,
        Game_NodeState_JoystickPerference,
        Game_NodeState_Facebook,
        Game_NodeState_MainMenu,
        Game_NodeState_LevelList,
        Game_NodeState_DocList,
        Game_NodeState_CutScene,
        Game_NodeState_Tutorial,
        Game_NodeState_Credit,
        Game_NodeState_Continue,
        Game_NodeState_FaceBook_Option,
        /// <summary>
        /// Holds 12 in the middle of the list. Game_NodeState_Store and the members after it take
        /// 13 to 20, so Num does not count all members, and a range bounded by Num leaves them out.
        /// </summary>
        Game_NodeState_Num,
        Game_NodeState_Store,
        Game_NodeState_Popup,
        Game_NodeState_Cinematic,
        Game_NodeState_Gaming_Idle,
        Game_NodeState_Gaming_Pause,
        Game_NodeState_Gaming_Finish,
        Game_NodeState_Workshop,
        Game_NodeState_WorkshopBrowser,
    }

    public enum GameMenuType
    {
        /// <summary>
        /// Has forty-one members, numbered from Game_Menu_None at 0 to Game_Menu_WorkshopBrowser at
        /// 40, with no count member.
        /// </summary>
        Game_Menu_None,
        Game_Menu_Loading,
        Game_Menu_ExitLoading,
        Game_Menu_Debug_Loading,
        Game_Menu_Welcome,
        Game_Menu_Facebook,
        Game_Menu_NewGame,
        Game_Menu_LoadLevel,
        Game_Menu_Level_List,
        Game_Menu_ReadDoc,
        Game_Menu_Continue,
        Game_Menu_Anim,
        Game_Menu_Tutorial,
        Game_Menu_Credit,
        Game_Menu_FaceBook_Confirm_Panel,
        Game_Menu_FaceBook_Option,
        Game_Menu_Gaming_Rhythm_Note,
        Game_Menu_Gaming_Idle,
        Game_Menu_Gaming_Pause,
        Game_Menu_Gaming_Cinematic,
        Game_Menu_Gaming_LevelFinish,
        Game_Menu_Gaming_Finish_Coop_Node_1,
        Game_Menu_Gaming_Finish_Coop_Node_2,
        Game_Menu_Gaming_Finish_Coop_Node_3,
        Game_Menu_Gaming_Finish_Coop_Node_4,
        Game_Menu_Gaming_Finish_Rhythm_Node_1,
        Game_Menu_Gaming_Finish_Rhythm_Node_2,
        Game_Menu_Gaming_LevelStage,
        Game_Menu_Gaming_Saving,
        Game_Menu_Gaming_Beacon,
        Game_Menu_Gaming_Idle_Rhythm,
        Game_Menu_Gaming_ChallengeMedal,
        Game_Menu_Gaming_ChallengeScoreBoard,
        Game_Menu_Store,
        Game_Menu_RangeWarning,
        Game_Menu_Popup,
        Game_Menu_AgreementPanel,
        Game_Menu_GameCmdPanel,
        Game_Menu_JoystickPerference,
        Game_Menu_Workshop,
        Game_Menu_WorkshopBrowser,
    }

    /// <summary>
    /// Declared with an explicit int base, which is also the default; FadeOut is 0, FadeIn 1 and
    /// Done 2.
    /// </summary>
    public enum GameMenuTransitionState : int
    {
        FadeOut,
        FadeIn,
        Done,
    }
}
