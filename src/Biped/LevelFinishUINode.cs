/*
 * Runs the level-finish results screen. InitShowMenu reads the finished level's stats, fills the
 * labels and compares them with the level table's limits, switches the audio from level to UI, and
 * picks the coop panel and reveal delay by whether both P1 and P2 creatures exist. OnEnable then
 * starts two coroutines at once: AnimNum counts the beacon and tacit percentages up, and AnimGet
 * hides the value labels and reveals them one by one with medal triggers. transitionDone is set
 * only at the end of AnimGet, and FireInputEvent needs it before a submit goes through. OnSubmit
 * and the static network handler then either enter the cutscene state or send a leave-game event.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Biped
{

    /// <summary>
    /// OnSubmit broadcasts NetMsgId.LeaveFinisNode, and the static OnLevelNodeMsg below is tagged
    /// as the handler for that same id.
    /// </summary>
    [GameMessageSink]
    public class LevelFinishUINode : GameUIBaseNode
    {

        //初始效果所需要的时间
        float animNumDuration = 3;
        #region 可编辑

        #region UI节点
        public TextMeshProUGUI Title;

        public TextMeshProUGUI Time;

        public TextMeshProUGUI TimeLimit;

        public TextMeshProUGUI Moon;

        public TextMeshProUGUI MoonCount;

        public TextMeshProUGUI DeadTimes;

        public TextMeshProUGUI DeadLimit;

        public TextMeshProUGUI Tacit;

        public TextMeshProUGUI Beacon;

        public Animator MoonGetAnim;

        public Animator DeathGetAnim;

        public Animator TimeGetAnim;

        /// <summary>
        /// Applied to a moon count below the level's maximum, and to a time or death count above
        /// its limit.
        /// </summary>
        public Color overLimitColor;

        public Color inLimitColor;

        public GameObject FinishUICoopMode;

        public Image HeartIcon;
        /// <summary>
        /// Indexed 0 to 3 from the average challenge score in InitShowMenu, so it needs at least
        /// four sprites.
        /// </summary>
        public Sprite[] HeartIconGrade;
        #endregion

        /// <summary>
        /// Shown only in a local room or to the room owner, the same players whose submit
        /// FireInputEvent acts on.
        /// </summary>
        public JoystickHint hint;

        #endregion

        #region 变量
        //月亮
        private int moonCnt = 0;
        //时间
        private int timeSec =0;
        //死亡次数
        private int DeadCount = 0;
        //灯塔的值
        private float BeaconValue =0;
        //挑战关平均分
        private int AvgChallengeScore = 0;
        //是否动画完成
        private bool transitionDone;
        //UI节点类型
        public override GameMenuType menuType { get { return GameMenuType.Game_Menu_Gaming_LevelFinish; } }

        #endregion

        #region 本地方法

        /// <summary>
        /// 获得结束统计数据
        /// </summary>
        private void GetEndStat()
        {
            // If there is no current level, the fields keep their earlier values, so a second show
            // can display stale numbers.
            if (Level.CurLevel)
            {
                moonCnt = Level.CurLevel.LevelBadgeNum;
                DeadCount = GameUIDataUtil.GetInstance().GetToTalDeadTimes();
                // The result is truncated to whole seconds. If the constant is 1/60, then 3599
                // ticks gives 59.
                timeSec = (int)(Level.CurLevel.FinishUseTick * TimeUtil.ONE_DIVIDED_BY_SIXTY);
                BeaconValue = Level.CurLevel.BeaconValue;
                AvgChallengeScore = GameUIDataUtil.GetInstance().GetAverageChallengeScore();
            }
        }
        #endregion

        #region 生命周期
        public override void InitShowMenu()
        {
            base.InitShowMenu();

            // Cleared so that submit input is ignored until AnimGet finishes its reveal again.
            transitionDone = false;
            // 显示结算界面
            CreatureRegisterSystem ms = ECS.Current.GetEntitySystem(EntitySystemType.EST_CreatureRegisterSystem) as CreatureRegisterSystem;
            // Coop mode is chosen only when creatures are registered for both P1 and P2. It shows
            // the coop node, which AnimNum checks later.
            if (ms.GetCreatureByControllerType(PlayerControllerType.PLAYER_CONTROLLER_P1) != null && ms.GetCreatureByControllerType(PlayerControllerType.PLAYER_CONTROLLER_P2) != null)
            {
                GameMenuManager.GetInstance().ShowMenu(GameMenuType.Game_Menu_Gaming_Finish_Coop_Node_1);
                // AnimGet waits this long before its reveal, so coop mode starts half a second
                // later.
                animNumDuration = 3.5f;
            }
            else
            {
                GameMenuManager.GetInstance().HideMenu(GameMenuType.Game_Menu_Gaming_Finish_Coop_Node_1);
                animNumDuration = 3;
            }

            // Must run before the labels below are filled, because they read the fields it sets.
            GetEndStat();

            Moon.text = moonCnt.ToString();


            FinishUICoopMode.SetActive(true);
            DeadTimes.text = DeadCount.ToString();
            LevelDataTableItem itemData = GameUIDataUtil.GetInstance().GetLevelSheetDataByLevelId((int)SimpleSingleton<GameRoomInfo>.GetInstance().curLevelSelected);
            // Without a table row, the title, limits and colors keep their previous values, and
            // AnimGet skips the whole reveal.
            if (itemData != null)
            {
                Title.text = SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString(itemData.levelName);
                MoonCount.text = "/" + itemData.nBadgeMax.ToString();
                DeadLimit.text = "/" + itemData.nLimitDeath.ToString();
                TimeLimit.text = "/" + GetTimeStr(itemData.nLimitTime);
                // The moon test is reversed from the others: collecting fewer than the maximum
                // counts as failing, while time and deaths fail when they are greater than the
                // limit.
                Moon.color = moonCnt < itemData.nBadgeMax ? overLimitColor : inLimitColor;
                // timeSec is in seconds, so nLimitTime is treated as seconds here and in
                // GetTimeStr.
                Time.color = timeSec > itemData.nLimitTime ? overLimitColor : inLimitColor;
                DeadTimes.color = DeadCount > itemData.nLimitDeath ? overLimitColor : inLimitColor;
            }
            Time.text = GetTimeStr(timeSec);
            int grade = AvgChallengeScore;
            // A score of 0 maps to sprite 0, 1 to 50 maps to 1, 51 to 99 maps to 2, and anything
            // else maps to 3, negatives included. For example, 75 gives sprite 2.
            if (grade == 0)
                HeartIcon.sprite = HeartIconGrade[0];
            else if (grade > 0 && grade <=50)
                HeartIcon.sprite = HeartIconGrade[1];
            else if (grade > 50 && grade < 100)
                HeartIcon.sprite = HeartIconGrade[2];
            else
                HeartIcon.sprite = HeartIconGrade[3];
            // Both labels start at 0% so that AnimNum can count them up.
            Tacit.text = 0 + "%";
            Beacon.text = 0 + "%";

            // Level music and its listener are turned off before the UI listener and music start,
            // and then the conclusion effect plays.
            MonoSingleton<SoundManager>.GetInstance().StopLevelMusic();
            MonoSingleton<SoundManager>.GetInstance().DisableLevelListener();
            MonoSingleton<SoundManager>.GetInstance().EnableUIListener();
            MonoSingleton<SoundManager>.GetInstance().PlayUIMusic();
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Ani_Menu_Conclusion");


            hint.gameObject.SetActive(GameState.IsLocalRoom() || GameState.IsRoomOwner);


            // Tells listeners that the finish screen has been shown.
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELevelUIFinish, null);
        }
        /// <summary>
        /// Turns all six value and limit labels back on so their text can be measured, then starts
        /// both coroutines, which run side by side.
        /// </summary>
        public void OnEnable()
        {
            Moon.gameObject.SetActive(true);
            MoonCount.gameObject.SetActive(true);
            Time.gameObject.SetActive(true);
            TimeLimit.gameObject.SetActive(true);
            DeadTimes.gameObject.SetActive(true);
            DeadLimit.gameObject.SetActive(true);
            ResizeTxt();
            StartCoroutine(AnimNum());
            StartCoroutine(AnimGet());
        }

        /// <summary>
        /// For each value/limit pair, sets the limit label's width to its rendered text width plus
        /// 30 and places the value label to its left.
        /// </summary>
        private void ResizeTxt()
        {

            var limitText = TimeLimit;
            var valueRect = Time.GetComponent<RectTransform>();
            var limitRect = TimeLimit.GetComponent<RectTransform>();
            // Forces a mesh update so that textBounds reflects the text set in InitShowMenu.
            limitText.ForceMeshUpdate();
            limitRect.sizeDelta = new Vector2(limitText.textBounds.size.x + 30, limitRect.sizeDelta.y);
            // Time is offset by the full limit width. With text 50 wide, the rect is 80 wide and
            // the value sits at limit.x - 80.
            valueRect.anchoredPosition = new Vector2(limitRect.anchoredPosition.x - limitRect.sizeDelta.x, valueRect.anchoredPosition.y);

            limitText = MoonCount;
            valueRect = Moon.GetComponent<RectTransform>();
            limitRect = MoonCount.GetComponent<RectTransform>();
            limitText.ForceMeshUpdate();
            limitRect.sizeDelta = new Vector2(limitText.textBounds.size.x + 30, limitRect.sizeDelta.y);
            // Moon and deaths use half the width plus 30. With text 50 wide, the rect is 80 wide
            // and the value sits at limit.x - 40 - 30 = limit.x - 70.
            valueRect.anchoredPosition = new Vector2(limitRect.anchoredPosition.x - limitRect.sizeDelta.x * 0.5f - 30, valueRect.anchoredPosition.y);

            limitText = DeadLimit;
            valueRect = DeadTimes.GetComponent<RectTransform>();
            limitRect = DeadLimit.GetComponent<RectTransform>();
            limitText.ForceMeshUpdate();
            limitRect.sizeDelta = new Vector2(limitText.textBounds.size.x + 30, limitRect.sizeDelta.y);
            valueRect.anchoredPosition = new Vector2(limitRect.anchoredPosition.x - limitRect.sizeDelta.x * 0.5f - 30, valueRect.anchoredPosition.y);

        }
        #endregion



        #region 其它
        //数字变换动画效果
        IEnumerator AnimNum()
        {
            yield return new WaitForSeconds(2f);
            // Skipped when both values are zero. Ceiling is used, so a beacon value of 0.2 still
            // counts as 1 and animates.
            if (Mathf.CeilToInt(BeaconValue) > 0 || AvgChallengeScore > 0)
            {
                float Animdur = 0.5f;
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_score_counting");
                // Tweens from 0 to the ceiling of BeaconValue over half a second, and each step
                // writes the ceiling of the current value.
                LeanTween.value(gameObject, (float score) =>
                {
                    Beacon.text = Mathf.CeilToInt(score) + "%";
                }, 0, Mathf.CeilToInt(BeaconValue), Animdur);

                // The tacit percentage is animated only in coop mode, as decided in InitShowMenu.
                if (GameMenuManager.GetInstance().IsMenuShow(GameMenuType.Game_Menu_Gaming_Finish_Coop_Node_1))
                {
                    // With a positive score, the tacit count starts after the beacon count ends.
                    // With zero, its 0-to-0 tween starts at the same time.
                    if (AvgChallengeScore > 0) { yield return new WaitForSeconds(Animdur); }
                    LeanTween.value(gameObject, (float score) =>
                    {
                        Tacit.text = Mathf.CeilToInt(score) + "%";
                    }, 0, AvgChallengeScore, Animdur);
                    // Waits for the last tween so the stop sound follows the counting.
                    yield return new WaitForSeconds(Animdur);
                }
                else
                {
                    yield return new WaitForSeconds(Animdur);
                }
                // Ends the counting sound started above, which plays only when the branch runs.
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Stop_UI_score_counting");

            }
        }

        IEnumerator AnimGet()
        {
            // Reloads the stats and re-measures the labels before hiding them, in case they
            // changed since InitShowMenu.
            GetEndStat();
            ResizeTxt();
            // The labels stay visible until the end of this frame and are hidden after it.
            yield return new WaitForEndOfFrame();
            Moon.gameObject.SetActive(false);
            MoonCount.gameObject.SetActive(false);
            Time.gameObject.SetActive(false);
            TimeLimit.gameObject.SetActive(false);
            DeadTimes.gameObject.SetActive(false);
            DeadLimit.gameObject.SetActive(false);
            LevelDataTableItem itemData = GameUIDataUtil.GetInstance().GetLevelSheetDataByLevelId((int)SimpleSingleton<GameRoomInfo>.GetInstance().curLevelSelected);
            // Reads animNumDuration only at this point, after the end of the frame.
            yield return new WaitForSeconds(animNumDuration); //延迟整个动画的开始
            if (itemData != null)
            {
                // A medal item waits 0.07 s plus 0.43 s, 0.5 s in total, before the next item. A
                // non-medal item waits only 0.43 s.
                float labelDelay = 0.07f;
                float itemDelay = 0.5f;
                //显示当次收集月亮结果
                MoonCount.gameObject.SetActive(true);
                // The moon medal is earned when the maximum is reached. The idle trigger resets
                // the animator otherwise.
                if (moonCnt >= itemData.nBadgeMax)
                {
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_HUD_Medal");
                    MoonGetAnim.SetTrigger("Fill");
                    yield return new WaitForSeconds(labelDelay);
                    Moon.gameObject.SetActive(true);
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_counting_Appear");
                }
                else
                {
                    MoonGetAnim.SetTrigger("Idle");
                    Moon.gameObject.SetActive(true);
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_counting_Appear");
                }
                //延时间
                yield return new WaitForSeconds(itemDelay - labelDelay);

                //显示死亡限制
                DeadLimit.gameObject.SetActive(true);
                // The death medal is earned when the death count is at or under the limit,
                // matching the color rule.
                if (DeadCount <= itemData.nLimitDeath)
                {
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_HUD_Medal");
                    DeathGetAnim.SetTrigger("Fill");
                    yield return new WaitForSeconds(labelDelay);
                    DeadTimes.gameObject.SetActive(true);
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_counting_Appear");

                }
                else
                {
                    DeathGetAnim.SetTrigger("Idle");

                    DeadTimes.gameObject.SetActive(true);
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_counting_Appear");
                }
                //延时间
                yield return new WaitForSeconds(itemDelay - labelDelay);
                TimeLimit.gameObject.SetActive(true);
                // The time medal is earned when the time is at or under the limit, also in
                // seconds.
                if (timeSec <= itemData.nLimitTime)
                {
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_HUD_Medal");
                    TimeGetAnim.SetTrigger("Fill");
                    yield return new WaitForSeconds(labelDelay);
                    Time.gameObject.SetActive(true);
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_counting_Appear");

                }
                else
                {
                    TimeGetAnim.SetTrigger("Idle");

                    Time.gameObject.SetActive(true);
                    MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_counting_Appear");
                }
                // Set only after a full reveal. Without a table row it stays false and submit
                // never fires.
                transitionDone = true;
            }

        }
        /// <summary>
        /// Formats seconds as hours' minutes' seconds", with the hours omitted under one hour. For
        /// example, 3725 gives 1'02'05" and 95 gives 01'35".
        /// </summary>
        protected string GetTimeStr(int seconds)
        {
            int seconds_temp = seconds % 60;//秒
            int minute_total = seconds / 60;//分
            int hour_total = minute_total / 60;//小时
            int minute_temp = minute_total % 60;


            string secondStr = seconds_temp < 10 ? "0" + seconds_temp.ToString() + "\"" : seconds_temp.ToString() + "\"";
            string minuteStr = minute_temp < 10 ? "0" + minute_temp.ToString() + "'" : minute_temp.ToString() + "'";

            return (hour_total > 0 ? hour_total.ToString() + "'" : "") + minuteStr + secondStr;
        }

        /// <summary>
        /// Once the reveal is done, submit is consumed, returning true, for every player. Only
        /// local or owner players act on it, and other clients wait for the network message.
        /// </summary>
        protected override bool FireInputEvent()
        {
            if (BipedInputControl.isSubmit && transitionDone)
            {
                if (GameState.IsLocalRoom() || GameState.IsRoomOwner)
                {
                    OnSubmit();
                }
                return true;
            }

            return base.FireInputEvent();
        }
        #endregion

        #region 事件处理
        void OnClosePopup()
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", this.gameObject);
        }

        void OnLeaveGame()
        {

            // Leaves with LevelAbort, unlike the LevelFinish reason used after submit.
            SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveGameOp, ELeaveReason.LevelAbort);
        }


        /// <summary>
        /// Static handler for clients that receive the broadcast. It has no instance, so it finds
        /// the finish node through the menu manager to attach the confirm sound.
        /// </summary>
        [GameMessageHandler(NetMsgId.LeaveFinisNode)]
        public static void OnLevelNodeMsg(NetHost svr_, Message msg)
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Gaming_LevelFinish).gameObject, (int)ESOUND_LAYERMASK.UI);
            // Same branch as OnSubmit: go to the cutscene state after a just-completed main level
            // or a first training completion, and leave with LevelFinish otherwise.
            if (GameUIDataUtil.GetInstance().IsMainLevelJustComplete() || GameUIDataUtil.GetInstance().IsTrainingLevelFirstComplete())
            {
                GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_CutScene);
            }
            else
            {
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveGameOp, ELeaveReason.LevelFinish);
            }
        }

        public void OnSubmit()
        {

            // Only the server broadcasts, so clients follow through OnLevelNodeMsg. The local
            // steps below still run on this machine as well.
            if (Game.isServer)
            {
                GameNetWorkSystem.BroadcastMessage(Message.CreateMessage(NetMsgId.LeaveFinisNode) as LeaveFinishNodeMsg);
            }
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", this.gameObject, (int)ESOUND_LAYERMASK.UI);

            if (GameUIDataUtil.GetInstance().IsMainLevelJustComplete() || GameUIDataUtil.GetInstance().IsTrainingLevelFirstComplete())
            {
                GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_CutScene);
            }
            else
            {
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveGameOp, ELeaveReason.LevelFinish);
            }
        }

        #endregion
    }
}
