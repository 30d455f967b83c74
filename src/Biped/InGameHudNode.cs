/*
 * Runs the in-game HUD by polling shared game state each frame. InitShowMenu resets the
 * per-showing state (counters, notice state, the enter-level and level-complete flags) and stops
 * leftover coroutines. UpdateMenu then reads GameUIDataUtil, GameNetWorkSystem, Level.CurLevel and
 * the coop mode to refresh the collectible counters, network sign, room text and countdown timer.
 * It also starts coroutines for timed popups such as saving, beacon, tutorial and expression
 * notices. EnterCinematic and ExitCinematic set cinematicTimer, whose Finish flag decides whether
 * the global animator shows the HUD.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using DG.Tweening;
using TMPro;

namespace Biped
{
    public class InGameHudNode : GameUIBaseNode
    {
        //道具数量
        public Text txtitem1;
        public Text txtitem2;

        //图标动画
        public Animator itemAnim1;
        public Animator itemAnim2;

        //提示面板
        public GameObject tutorialPanel;
        public GameObject expressionPanel;
        public Image imgTrainingNotice;
        public Image imgTrainingNoticeIcon;
        public TextMeshProUGUI txtTrainingNoticeDesc;
        public AutoPlayVideo  VideoNotice;
        public Animator noticeAnimator;


        //计时器
        public Animator timer;
        public Text timerText;
        //NETWORK
        public Image networkSign;
        /// <summary>
        /// Last status shown on networkSign; -1 after InitShowMenu, so the first frame replays the
        /// sign unless GetNetStatus returns -1.
        /// </summary>
        int networkStatus;
        public GameObject uiMask;
        
        
        //NET INFO
        public GameObject netRoomInfo;
        public Text roomInfoTxt;
        //Player info
        public TMP_Text Player1Name;
        public TMP_Text Player2Name;
        public GameObject Player1Leader;
        public GameObject Player2Leader;
        private string HostName;
        //ChallengeMode
        public ChallengeModeUI challenge;


        // private if is Item_Type_Moon
        private int item1Cnt;

        // private if is Item_Type_Coin
        private int item2Cnt;

        private int moonMax;
        private int starMax;
        /// <summary>
        /// Reset to NONE in InitShowMenu; UpdateNotice acts only on a notice whose state differs
        /// from it.
        /// </summary>
        private GameUIDataUtil.IngameNoticeState curNoticeState;

        private List<SavePointArea> passedSavePointList;
        private CoopMode mode;

        public CinematicUINode cinematicUI;

        public override GameMenuType menuType
        {
            get { return GameMenuType.Game_Menu_Gaming_Idle; }
        }

        public override void InitMenu()
        {
            base.InitMenu();
        }

        /// <summary>
        /// Countdown flags: isCompleted and isLosed let the Complete and Lose triggers fire once
        /// each. isInNormal is false only while one of them is pending a hide.
        /// </summary>
        private bool isLosed;
        private bool isCompleted;
        private bool isInNormal = true;
        /// <summary>
        /// Handle of the last HideTimer started, kept so a countdown that restarts can cancel the
        /// pending hide.
        /// </summary>
        private Coroutine coroutine;

        /// <summary>
        /// Clearing the counters to 0 means the first UpdateMenu sees any collected items as a
        /// change and animates them.
        /// </summary>
        public override void InitShowMenu()
        {
            base.InitShowMenu();
            enterLevel = true;
            item1Cnt = 0;
            item2Cnt = 0;
            levelComplete = false;
            curNoticeState = GameUIDataUtil.IngameNoticeState.INGAME_NOTICE_NONE;
            passedSavePointList = new List<SavePointArea>();
            txtitem1.text = string.Format("{0}", item1Cnt);
            txtitem2.text = string.Format("{0}", item2Cnt);
            mode = GameUIDataUtil.GetInstance().GetCoopMode();
            tutorialPanel.SetActive(false);
            expressionPanel.SetActive(false);
            // Stops notice, save-popup and timer-hide coroutines left from the previous showing so
            // they can't act on the fresh HUD.
            StopAllCoroutines();
            
            if (passedSavePointList == null) {
                passedSavePointList = new List<SavePointArea>();
            }

            if (mode == null) {
                mode = GameUIDataUtil.GetInstance().GetCoopMode();
            }
            
            if (uiMask != null) {
                uiMask.SetActive(false);
            }
            if(networkSign!=null)
            {
                // Network sign and room info are visible only when the game state is GameClient or
                // GameSvr.
                networkSign.gameObject.SetActive(GameState.CurState() == EGameState.GameClient || GameState.CurState() == EGameState.GameSvr);
            }

            if(netRoomInfo!=null)
            {
                netRoomInfo.gameObject.SetActive(GameState.CurState() == EGameState.GameClient || GameState.CurState() == EGameState.GameSvr);
                
            }

            networkStatus = -1;
            // Each showing restarts the challenge-mode UI, which UpdateMenu then updates every
            // frame.
            challenge.StartUI();
        }

        public void ShowMask() {
            if (uiMask != null) {
                uiMask.SetActive(true);
                uiMask.GetComponent<Animator>().SetTrigger("Out");
            }
        }

        public void HideMask()
        {
            if(uiMask != null)
            {
                uiMask.SetActive(true);
                uiMask.GetComponent<Animator>().SetTrigger("In");
            }
        }
        public override void DisposeMenu()
        {
            base.DisposeMenu();
            // Runs after the base disposal whenever the HUD is torn down.
            GameUIDataUtil.GetInstance().RecoverGame();
        }

        [Header("Global Animator")]
        public Animator globalAnimator;
        public bool inHUD = true;
        public bool showEnterLevelCinematic = false;
        bool enterLevel = false;
        bool levelComplete = false;

        public FloatTimer cinematicTimer;
        /// <summary>
        /// Runs every frame while the HUD is active. Animator triggers and popups are fired on
        /// state changes, which keeps them one-shot.
        /// </summary>
        protected override void UpdateMenu()
        {
            if (globalAnimator)
            {
                cinematicTimer.Tick(Time.deltaTime);
                // While a cinematic timer is running, Finish is false, so ShowHUD is false and the
                // HUD hides.
                inHUD = cinematicTimer.Finish;
                globalAnimator.SetBool("ShowHUD", inHUD);
                // enterLevel is set by InitShowMenu, so the enter trigger fires once per showing.
                // Which trigger fires depends on showEnterLevelCinematic.
                if (enterLevel)
                {
                    if (showEnterLevelCinematic)
                    {
                        globalAnimator.SetTrigger("EnterLevelCinematic");

                    }
                    else globalAnimator.SetTrigger("EnterLevelHUD");

                    enterLevel = false;
                }

                // levelComplete keeps LevelComplete to a single trigger per showing even though
                // IsLevelComplete stays true.
                if (Level.CurLevel && Level.CurLevel.IsLevelComplete && !levelComplete)
                {
                    globalAnimator.SetTrigger("LevelComplete");
                    levelComplete = true;
                }
            }
            challenge.UpdateMenu();
            // The current notice is read and handled before PopupIngameNotice is called on the
            // data util.
            UpdateNotice(GameUIDataUtil.GetInstance().GetInGameNotice());
            GameUIDataUtil.GetInstance().PopupIngameNotice();
            // The sign animation is replayed only when the status changes: 0 green, 1 yellow, 2
            // red. Any other value is recorded but leaves the animation as it was.
            if(networkSign && networkSign.gameObject.activeInHierarchy && networkStatus!= GameNetWorkSystem.GetNetStatus())
            {
                networkStatus = GameNetWorkSystem.GetNetStatus();
                if (networkStatus == 0)
                    networkSign.GetComponent<Animator>().Play("sign_Green");
                else if (networkStatus == 2)
                    networkSign.GetComponent<Animator>().Play("sign_Red");
                else if (networkStatus == 1)
                    networkSign.GetComponent<Animator>().Play("sign_yellow");
            }
            
            if(roomInfoTxt!=null && Game.isNetGame == true)
            {
                roomInfoTxt.text = GameState.RoomSeq; 
            }
            
             if(txtitem1 != null)
            {
                // A change in the maximum alone also refreshes the text and replays the animation,
                // even though only the count is displayed.
                if(item1Cnt != GameUIDataUtil.GetInstance().GetItemSum(ItemType.Item_Type_Moon) ||moonMax !=GameUIDataUtil.GetInstance().GetItemMax(ItemType.Item_Type_Moon) )
                {
                    item1Cnt = GameUIDataUtil.GetInstance().GetItemSum(ItemType.Item_Type_Moon);
                    moonMax = GameUIDataUtil.GetInstance().GetItemMax(ItemType.Item_Type_Moon);
                    txtitem1.text = $"{item1Cnt}";
                    itemAnim1.Play("UI_star01");
                }
            }
            
            if(txtitem2 != null)
            {
                if(starMax !=GameUIDataUtil.GetInstance().GetItemMax(ItemType.Item_Type_Coin) || item2Cnt != GameUIDataUtil.GetInstance().GetItemSum(ItemType.Item_Type_Coin))
                {
                    starMax = GameUIDataUtil.GetInstance().GetItemMax(ItemType.Item_Type_Coin);
                    item2Cnt = GameUIDataUtil.GetInstance().GetItemSum(ItemType.Item_Type_Coin);
                    // Counts above 9999 are capped in the text: 10000 shows as "9999+", while 9999
                    // shows as is.
                    if (item2Cnt > 9999)
                    {
                        txtitem2.text = $"9999+";
                    }
                    else
                    {
                        txtitem2.text = $"{item2Cnt}";
                    }
                    itemAnim2.Play("UI_star01");
                }
            }
            
            if (Level.CurLevel != null && Level.CurLevel.localCreatures != null && GameUIDataUtil.GetInstance().EnterNewSavePointArea())
            {
                // Each frame that EnterNewSavePointArea reports true starts another save popup.
                StartCoroutine(ShowStageComplete());
            }

            //显示saving UI在hud中
            if (!GameMenuManager.GetInstance().IsMenuShow(GameMenuType.Game_Menu_Gaming_Saving))
            {
                // Keeps the saving menu shown so ShowStageComplete can fetch its node.
                GameMenuManager.GetInstance().ShowMenu(GameMenuType.Game_Menu_Gaming_Saving);
            }

            if (!mode)
            {
                mode = GameUIDataUtil.GetInstance().GetCoopMode();
            }
            if (mode != null)
            {
                if (timer.gameObject.activeInHierarchy)
                {
                    // Remaining value is divided by 60 and rounded up before formatting. For
                    // example, 125 gives 2.08, rounded to 3, shown as "00:03", and 3600 gives 60,
                    // shown as "01:00".
                    if (mode.countDownTimer.timer > 0 && mode.countDownTimer.time > 0)
                    {
                        TimeSpan ts = TimeSpan.FromSeconds(Mathf.Ceil(mode.countDownTimer.timer / 60f));
                        timerText.text = String.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
                        isCompleted = false;
                        isLosed = false;
                        // isInNormal is false only after Complete or Lose started a HideTimer, so
                        // coroutine holds that pending hide. Stopping it keeps the restarted
                        // countdown visible.
                        if (!isInNormal)
                        {
                            timer.ResetTrigger("Normal");
                            timer.SetTrigger("Normal");
                            isInNormal = true;
                            var isPro = SimpleSingleton<LevelDataUtils>.GetInstance().IsProLevel(mode.level.nSceneLevelId);
                            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(isPro ? "Play_HUD_Countdown_Pro": "Play_HUD_Countdown_Normal");
                            StopCoroutine(coroutine);
                        }
                    }
                    // Complete wins over Lose: while isCompleted is set, the Lose branch below
                    // can't fire, and each branch fires once until DoHideTimer clears the flags.
                    if (mode.countDownTimer.time == 0 && mode.countDownTimer.timer != 0 && !isCompleted)
                    {
                        timer.ResetTrigger("Complete");
                        timer.SetTrigger("Complete");
                        
                        coroutine = StartCoroutine(HideTimer(1.5f));
                        
                        
                        
                        isCompleted = true;
                        isInNormal = false;
                    }

                    if (mode.countDownTimer.timer == 0 && !isLosed && !isCompleted)
                    {
                        timer.ResetTrigger("Lose");
                        timer.SetTrigger("Lose");
                        timerText.text = "00:00";
                        coroutine =  StartCoroutine(HideTimer(2.5f));
                        isLosed = true;
                        isInNormal = false;
                    }
                }
                else
                {
                    // A hidden timer reappears with its In trigger and start sound as soon as time
                    // is above zero.
                    if (mode.countDownTimer.time > 0)
                    {
                        timer.gameObject.SetActive(true);
                        timer.ResetTrigger("In");
                        timer.SetTrigger("In");
                        TimeSpan ts = TimeSpan.FromSeconds(Mathf.Ceil(mode.countDownTimer.timer / 60f));
                        timerText.text = String.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
                        isInNormal = true;
                        var isPro = SimpleSingleton<LevelDataUtils>.GetInstance().IsProLevel(mode.level.nSceneLevelId);
                        MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(isPro ? "Play_HUD_Countdown_Pro" : "Play_HUD_Countdown_Normal");
                    }
                }
            }
        }

        /// <summary>
        /// Plays the countdown stop sound, hides the timer and resets its image to black with alpha
        /// 171/255 (about 0.67). It also clears the flags so the next countdown starts in the
        /// normal state.
        /// </summary>
        public void DoHideTimer()
        {
            if (mode != null)
            {
                var isPro = SimpleSingleton<LevelDataUtils>.GetInstance().IsProLevel(mode.level.nSceneLevelId);
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(isPro ? "Stop_HUD_Countdown_Pro": "Stop_HUD_Countdown_Normal");
                
            }
            timer.gameObject.SetActive(false);
            // The colour is reset here while the timer is hidden, so the next countdown starts
            // from this colour.
            timer.GetComponent<Image>().color = new Color(0,0,0,171 / 255f );
            isCompleted = false;
            isLosed = false;
            isInNormal = true;
        }

        /// <summary>
        /// Plays the stop sound at once, then hides after the delay (1.5 s after Complete, 2.5 s
        /// after Lose). DoHideTimer then plays the stop sound a second time.
        /// </summary>
        IEnumerator HideTimer(float time)
        {
            if (mode != null)
            {
                var isPro = SimpleSingleton<LevelDataUtils>.GetInstance().IsProLevel(mode.level.nSceneLevelId);
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(isPro ? "Stop_HUD_Countdown_Pro": "Stop_HUD_Countdown_Normal");
            }
            
            yield return new WaitForSeconds(time);
               
            DoHideTimer();
     
 
            
        }

        /// <summary>
        /// Starts the display for the incoming notice state: expression, tutorial and beacon each
        /// run as a coroutine, NONE hides the panels, and VIDEO does nothing here.
        /// </summary>
        public void UpdateNotice(GameUIDataUtil.IngameNotice currentNotice)
        {
            if (currentNotice.noticeState != curNoticeState)
            {
                switch (currentNotice.noticeState)
                {
                    case GameUIDataUtil.IngameNoticeState.INGAME_NOTICE_VIDEO:
                        break;
                    case GameUIDataUtil.IngameNoticeState.INGAME_NOTICE_EXPRESSION:
                        StartCoroutine(ShowExpressionNotice(currentNotice));
                        break;
                    case GameUIDataUtil.IngameNoticeState.INGAME_NOTICE_TRAINNING:
                        StartCoroutine(ShowTutorialNotice(currentNotice));
                        break;
                    case GameUIDataUtil.IngameNoticeState.INGAME_NOTICE_BEACON:
                        StartCoroutine(ShowBeaconNotice(currentNotice));
                        break;
                    case GameUIDataUtil.IngameNoticeState.INGAME_NOTICE_NONE:
                        HideNotice();
                        break;
                    default:
                        break;
                }
            }
        }

        //beacon
        public TextMeshProUGUI beaconReachedTxt;
        public Image beaconReachedImg;
        public Sprite beaconIcon;
        public Sprite missionIcon;

        /// <summary>
        /// Sequence: reset both triggers so none left from an earlier beacon fires early, wait
        /// beaconData.seconds, slide in, wait 2.5 s, slide out. With seconds = 1 the popup ends 3.5
        /// s after the start.
        /// </summary>
        private IEnumerator ShowBeaconNotice(GameUIDataUtil.IngameNotice notice)
        {
            GameMenuManager.GetInstance().ShowMenu(GameMenuType.Game_Menu_Gaming_Beacon);
            BeaconNode beaconNode = GameMenuManager.GetInstance()
                .GetUINode(GameMenuType.Game_Menu_Gaming_Beacon) as BeaconNode;
            
            beaconNode.GetComponent<Animator>().ResetTrigger("StartBeacon");
            beaconNode.GetComponent<Animator>().ResetTrigger("EndBeacon");
            
            beaconNode.ResetTransform();

            yield return new WaitForSeconds(notice.beaconData.seconds);
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_HUD_Mission_Popup_In", gameObject);
            beaconNode.GetComponent<Animator>().SetTrigger("StartBeacon");

            if (notice.beaconData.reach)
            {
                // Without a mode or level, the text and sprite keep whatever they showed last;
                // training levels show the mission icon and completion text.
                if (mode && mode.level != null)
                {
                    var isTrain = SimpleSingleton<LevelDataUtils>.GetInstance().IsTrainingLevel(mode.level.nSceneLevelId);
                    beaconReachedTxt.text = isTrain ? SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Level_end_complete"): SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString("Beacon_Reached");
                    beaconReachedImg.sprite = isTrain ? missionIcon : beaconIcon;
                }
                beaconNode.transform.GetChild(0).GetComponentInChildren<Animator>().Play("Beacon_Reached");
            }
            else
            {
                beaconReachedImg.sprite = beaconIcon;
                beaconNode.transform.GetChild(0).GetComponentInChildren<Animator>().Play("Beacon_UnReached");
            }

            yield return new WaitForSeconds(2.5f);
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_HUD_Mission_Popup_Out", gameObject);
            beaconNode.GetComponent<Animator>().SetTrigger("EndBeacon");
        }

        /// <summary>
        /// Timeline after start: StartSaving at 0 s, save sound and animation at 0.5 s, EndSaving
        /// at 2.5 s, and the inner reset at 3.0 s.
        /// </summary>
        IEnumerator ShowStageComplete()
        {
            SavingNode savingNode = GameMenuManager.GetInstance()
                .GetUINode(GameMenuType.Game_Menu_Gaming_Saving) as SavingNode;
            
            savingNode.GetComponent<Animator>().ResetTrigger("StartSaving");
            savingNode.GetComponent<Animator>().ResetTrigger("EndSaving");
            
            savingNode.transform.GetChild(0).GetComponentInChildren<Animator>().SetTrigger("reset");
            savingNode.GetComponent<Animator>().SetTrigger("StartSaving");
            yield return new WaitForSeconds(0.5f);
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_HUD_Save_Start", gameObject);
            savingNode.transform.GetChild(0).GetComponentInChildren<Animator>().Play("savingAnimation");
            yield return new WaitForSeconds(2f);
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_HUD_Save_Over", gameObject);
            savingNode.GetComponent<Animator>().SetTrigger("EndSaving");
            yield return new WaitForSeconds(0.5f);
            savingNode.transform.GetChild(0).GetComponentInChildren<Animator>().SetTrigger("reset");
        }

        /// <summary>
        /// True only when layer 0 is in the named state and has played through at least once
        /// (normalizedTime at least 1).
        /// </summary>
        private bool isAnimatorFinish(Animator animator, string name)
        {
            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
            if (stateInfo.normalizedTime >= 1.0f && stateInfo.IsName(name))
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Checks only the state name on layer 0, whatever its progress.
        /// </summary>
        private bool isAnimatorPlay(Animator animator, string name)
        {
            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
            if (stateInfo.IsName(name))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns at once while the tutorial panel is already active, so a repeated notice doesn't
        /// stack a second display. The panel is switched off at the end, or in the same frame when
        /// no reader or record is found.
        /// </summary>
        IEnumerator ShowTutorialNotice(GameUIDataUtil.IngameNotice notice)
        {
            if (!tutorialPanel.activeInHierarchy)
            {
                tutorialPanel.SetActive(true);

                GameUIDataUtil.NoticeTrainningType istrainType = notice.trainningType;

                NoticeDataTableReader NoticeReader = ExcelDataManager.GetInstance().GetNoticeDataTableReader();

                if (NoticeReader != null)
                {
                    // The record is looked up by the integer value of the training type.
                    NoticeDataTableItem item = NoticeReader.GetTrainingNoticeData((int) istrainType);

                    if (item != null)
                    {
                        
                        // An empty VideoUrl selects the still-image layout; otherwise the video
                        // layout is used.
                        if (String.IsNullOrEmpty(item.VideoUrl))
                        {
                            
                            VideoNotice.gameObject.SetActive(false);
                            imgTrainingNotice.gameObject.SetActive(true);
                            Sprite image = Resources.Load<Sprite>(item.NoticeLocation + item.NoticeImage);
                            Sprite icon = Resources.Load<Sprite>(item.NoticeLocation + item.NoticeIcon);
                        

                            // The icon is assigned only when the main image loaded; otherwise both
                            // keep their previous sprites.
                            if (image != null)
                            {
                                imgTrainingNotice.sprite = image;
                                imgTrainingNoticeIcon.sprite = icon;
                            }
                            
                            if (txtTrainingNoticeDesc != null)
                            {
                                txtTrainingNoticeDesc.text = SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString(item.NoticeDecs);
                            }
                            // Waits for the pop-in state to finish, shows the image for 5 s, then
                            // waits for the reverse animation before the panel is disabled.
                            yield return new WaitUntil(()=>isAnimatorFinish(noticeAnimator,"UI_PinP_01"));

                            yield return new WaitForSeconds(5f);

                            noticeAnimator.SetTrigger("End");
                            yield return new WaitUntil(()=>isAnimatorFinish(noticeAnimator,"UI_PinP_01_reverse"));
                        }
                        
                        else
                        {
                            
                            Sprite icon = Resources.Load<Sprite>(item.NoticeLocation + item.NoticeIcon);
                        

                            if (icon != null && imgTrainingNoticeIcon != null)
                            {
                                imgTrainingNoticeIcon.sprite = icon;
                               
                            }
                            
                            if (txtTrainingNoticeDesc != null)
                            {
                                txtTrainingNoticeDesc.text = SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString(item.NoticeDecs);
                            }
                            
                            VideoNotice.gameObject.SetActive(true);
                            imgTrainingNotice.gameObject.SetActive(false);
                            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_HUD_Tutorial_Popup", gameObject);
                            VideoNotice.PlayVideo(item.VideoUrl,2);
                            
                            // The panel closes only after the video stops playing and the reverse
                            // animation has finished. StopPlay then runs before the panel is
                            // deactivated.
                            yield return new WaitUntil(()=>(!VideoNotice.isPlaying));
                            noticeAnimator.SetTrigger("End");
                            yield return new WaitUntil(()=>{return isAnimatorFinish(noticeAnimator,"UI_PinP_01_reverse");});
                            VideoNotice.StopPlay();
                        }
                        
                    }
                }
                tutorialPanel.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the expression panel for 5 s; does nothing if it is already active.
        /// </summary>
        IEnumerator ShowExpressionNotice(GameUIDataUtil.IngameNotice notice)
        {
            if (!expressionPanel.activeInHierarchy)
            {
                expressionPanel.SetActive(true);
                yield return new WaitForSeconds(5f);
                expressionPanel.SetActive(false);
            }
        }

        private void HideNotice()
        {
            if (expressionPanel.activeInHierarchy)
            {
                expressionPanel.SetActive(false);
            }
            if(tutorialPanel.activeInHierarchy)
            {
                tutorialPanel.SetActive(false);
            }
        }


        /// <summary>
        /// With the default -1 the timer gets a very large duration, so the HUD stays hidden until
        /// ExitCinematic. Other negative values become 0 and positive values are used as they are.
        /// For example, 3 passes 3 and -5 passes 0.
        /// </summary>
        public void EnterCinematic(float fTime = -1.0f)
        {
            if (Mathf.Approximately(fTime, -1.0f))
            {
                fTime = 1.7014117e+38f;
            }

            float finalTime = fTime >= 0 ? fTime : 0;

            cinematicTimer.Reset(finalTime);
        }

        /// <summary>
        /// Forces the timer to finish, so the next UpdateMenu sets ShowHUD back to true.
        /// </summary>
        public void ExitCinematic()
        {
            cinematicTimer.ToFinish();
        }



    }
}
