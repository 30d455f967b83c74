/*
 * Binds Rewired joysticks to player slots, reads per-player gameplay input and turns the most
 * recently used player's stick and buttons into one-frame UI navigation pulses. Each frame after
 * Rewired is ready, Update runs these steps in a fixed order: rebind joysticks, compute UI pulses,
 * pick the recent player, snapshot gameplay input, react to controller-type changes, drop inactive
 * mouse targets, then record counts. UIAxisUpdate runs before CalcRecentInputPlayer, so UI pulses
 * read the player chosen in the previous frame or in Awake. The static button GameObjects reroute
 * mouse clicks into the static UI properties. ReadPlayerInputAction fills one reused
 * BipedInputAction per player slot, and GetPlayerInputAction hands that slot out.
 */
using Rewired;
using Steamworks;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// biped input control
    /// </summary>
    public class BipedInputControl : MonoSingleton<BipedInputControl>
    {
        /// <summary>
        /// RecordUpdate copies the first two entries of activeJoystickIndices into this array at
        /// the end of every frame.
        /// </summary>
        public int[] activeJoystickIndexRecords = new int[Constants.MaxTypePlayers];
        public int[] activeJoystickIndices = new int[Constants.MaxTypePlayers];
        public double[] activeJoystickTimes;
        public bool hasKeyboardTagRecord;
        public bool hasMouseTagRecord;
        /// <summary>
        /// Stays at -1 from Init until the first RecordUpdate. ShowCursor compares against it, so
        /// during that first frame no joysticks count as recorded.
        /// </summary>
        public int joystickCountRecord;
        public Controller lastActiveController;
        /// <summary>
        /// Registered mouse targets. While one is set, a left click stands for that UI action in
        /// the static properties below, and MouseButtonUpdate drops it once it is no longer active
        /// in the hierarchy.
        /// </summary>
        public static GameObject interactButton;

        public static GameObject leftButton;

        public static GameObject rightButton;

        public static GameObject contineButton;

        public static GameObject cancelButton;

        public static GameObject squareButton;

        /// <summary>
        /// One BipedInputAction per player slot, overwritten in place each unpaused frame. Callers
        /// of GetPlayerInputAction hold the live object, not a copy.
        /// </summary>
        private static BipedInputAction[] action = new BipedInputAction[Constants.MaxTypePlayers];

        /// <summary>
        /// Realtime timestamp of the last UIAxisUpdate. CalcUIAXis also uses it as "now" when it
        /// checks the repeat cooldown.
        /// </summary>
        public static float curTime = 0;

        /// <summary>
        /// A stick axis must go past plus or minus this value before the direction counts as held.
        /// </summary>
        public static float deadZone = 0.5f;

        /// <summary>
        /// Seconds a direction must stay past the dead zone before it emits a pulse.
        /// </summary>
        public static float Threshold = 0.1f;

        /// <summary>
        /// One entry per player slot: the index into ReInput.controllers.Joysticks and that
        /// device's instance Guid. Item1 of -1 marks an empty slot. The Guid shows when an index
        /// now points at a different device.
        /// </summary>
        private (int, System.Guid)[] actualizeJoysticks = new (int, System.Guid)[Constants.MaxTypePlayers];

        /// <summary>
        /// Scratch list, rebuilt each AssignUpdate, of joystick indices that no slot claims with a
        /// matching Guid.
        /// </summary>
        private List<int> numNewSticks = new List<int>();

        /// <summary>
        /// Hardware-type Guid strings that IsPlaystationJoystick(Joystick) compares against.
        /// </summary>
        private List<string> dualshock_guids = new List<string>();

        public GameObject virtualGamepad;

        private HashSet<string> joyCon_guids = new HashSet<string>();

        /// <summary>
        /// The player that owns the last active controller. It stays null until one is found, and
        /// the static helpers then return 0 or false.
        /// </summary>
        public Rewired.Player lastActivePlayer;

        private int lastActiveID;

        /// <summary>
        /// Starts as Joystick in Init. ControllerUpdate raises a change event only when this type
        /// differs.
        /// </summary>
        public ControllerType lastActiveControllerType { get; set; }

        // Use this for initialization
        public override void Init()
        {
            base.Init();
            lastActiveController = null;
            lastActiveControllerType = ControllerType.Joystick;

            // The slots must be non-null before ActionUpdate passes them by ref to
            // ReadPlayerInputAction.
            for (var i = 0; i < action.Length; ++i)
            {
                action[i] = new BipedInputAction();
            }

            // Marks every slot empty. Item2 keeps its default Guid until a joystick is assigned.
            for (var i = 0; i < actualizeJoysticks.Length; ++i)
            {
                actualizeJoysticks[i].Item1 = -1;
            }

            // Binds joysticks right away, so players have controllers before the first Update.
            AssignUpdate();

            hasMouseTagRecord = false;
            hasKeyboardTagRecord = false;
            // -1 makes ShowCursor treat the joystick count as below its limit until RecordUpdate
            // runs.
            joystickCountRecord = -1;
        }

        /// <summary>
        /// One-shot handler: it stores the connected controller and unsubscribes itself, so it
        /// fires at most once per subscription.
        /// </summary>
        private void OnControllerConnected(ControllerStatusChangedEventArgs args)
        {
            lastActiveController = args.controller;
            ReInput.ControllerConnectedEvent -= OnControllerConnected;
        }

        public void Awake()
        {
            // Seeding curTime keeps the first UIAxisUpdate delta small, instead of equal to the
            // time since startup.
            curTime = Time.realtimeSinceStartup;
            CalcRecentInputPlayer();
        }

        // Update is called once per frame
        public void Update()
        {
            // Until Rewired is ready, nothing below runs, and all pulses and snapshots keep their
            // last values.
            if (!ReInput.isReady) return;

            AssignUpdate();
            UIAxisUpdate();
            CalcRecentInputPlayer();
            ActionUpdate();
            ControllerUpdate();
            MouseButtonUpdate();

            // Runs last, so ShowCursor in the next frame compares against this frame's counts.
            RecordUpdate();
        }

        void MouseButtonUpdate()
        {
            if (interactButton && !interactButton.activeInHierarchy)
            {
                interactButton = null;
            }

            if (leftButton && !leftButton.activeInHierarchy)
            {
                leftButton = null;
            }

            if (rightButton && !rightButton.activeInHierarchy)
            {
                rightButton = null;
            }

            if (contineButton && !contineButton.activeInHierarchy)
            {
                contineButton = null;
            }
        }

        void AssignUpdate()
        {
            var joysticks = ReInput.controllers.Joysticks;
            var players = ReInput.players.Players;
            // A network game binds only slot 0. A local game binds one slot per creature, with at
            // least one.
            var playerCount = Game.isNetGame ? 1 : Mathf.Max(1, GameRoomInfo.Instance.creatureInfos.Count);

            // When joysticks disconnect, the list shrinks, so a stored index at or beyond the
            // count is freed.
            for (var i = 0; i < playerCount; ++i)
            {
                if (actualizeJoysticks[i].Item1 >= joysticks.Count)
                {
                    actualizeJoysticks[i].Item1 = -1;
                }
            }

            numNewSticks.Clear();
            // A joystick stays with its slot only if the slot holds the same index and the same
            // Guid. If the Guid differs, the index now belongs to another device, so the slot is
            // freed and that joystick is treated as new.
            for (var i = 0; i < joysticks.Count; ++i)
            {
                var replaced = false;
                for (var j = 0; j < playerCount; ++j)
                {
                    if (i == actualizeJoysticks[j].Item1)
                    {
                        if (actualizeJoysticks[j].Item2 != joysticks[i].deviceInstanceGuid) actualizeJoysticks[j].Item1 = -1;
                        else
                        {
                            replaced = true;
                            break;
                        }
                    }
                }

                if (!replaced) numNewSticks.Add(i);
            }

            var changed = false;
            for (var i = 0; i < numNewSticks.Count; ++i)
            {
                // The pair holds (joystick index, slot). A slot of -1 means no slot accepted this
                // joystick yet.
                var pair = (0, -1);
                for (var j = 0; j < playerCount; ++j)
                {
                    // A slot is a candidate if it is empty, or if its joystick was last active
                    // earlier than the new one.
                    if (actualizeJoysticks[j].Item1 == -1 || joysticks[numNewSticks[i]].GetLastTimeActive() > joysticks[actualizeJoysticks[j].Item1].GetLastTimeActive())
                    {
                        // Among candidates, the code takes the first empty slot, or else the slot
                        // whose joystick has been idle longest. Example: slots hold joysticks last
                        // active at 10s and 5s, and a new stick was active at 12s. Slot 0
                        // qualifies first, then slot 1 replaces it because 10 >= 5, so the 5s
                        // joystick loses its slot. A displaced joystick shows up unmatched next
                        // frame and competes again.
                        if (actualizeJoysticks[j].Item1 == -1 || pair.Item2 == -1 || actualizeJoysticks[pair.Item2].Item1 == -1 || 
                            joysticks[actualizeJoysticks[pair.Item2].Item1].GetLastTimeActive() >= joysticks[actualizeJoysticks[j].Item1].GetLastTimeActive())
                        {
                            pair.Item1 = numNewSticks[i];
                            pair.Item2 = j;
                            if (actualizeJoysticks[j].Item1 == -1) break;
                        }
                    }
                }

                // A new joystick that was active earlier than every bound one gets no slot.
                if (pair.Item2 != -1)
                {
                    actualizeJoysticks[pair.Item2].Item1 = pair.Item1;
                    actualizeJoysticks[pair.Item2].Item2 = joysticks[pair.Item1].deviceInstanceGuid;
                    changed = true;
                }
            }

            // Rebinding happens only on change. Player i gets exactly the joystick in slot i,
            // after its old joysticks are cleared.
            if (changed)
            {
                for (var i = 0; i < Mathf.Min(players.Count, playerCount); ++i)
                {
                    ReInput.players.Players[i].controllers.ClearControllersOfType(ControllerType.Joystick);
                    if (actualizeJoysticks[i].Item1 != -1)
                        ReInput.players.Players[i].controllers.AddController(ReInput.controllers.Joysticks[actualizeJoysticks[i].Item1], true);
                }
            }
        }

        void UIAxisUpdate()
        {
            // realtimeSinceStartup ignores time scale, so the menu repeat timing still works while
            // the game is paused or slowed.
            var deltaTime = Time.realtimeSinceStartup - curTime;

            curTime = Time.realtimeSinceStartup;

            var horiz = GetAxis("Horizontal");
            var vertic = GetAxis("Vertical");

            CalcUIAXis(horiz, vertic, deltaTime);
        }

        public bool IsPlaystationJoystick()
        {
            if (lastActiveController != null && lastActiveController.type == ControllerType.Joystick)
            {
                var joystick = (Joystick) lastActiveController;
                var joystickID = ReInput.controllers.Joysticks.IndexOf(joystick);
                return IsPlaystationJoystick(joystickID);
            }

            return false;
        }

        public bool IsPlaystationJoystick(int joystickID)
        {
            // An index of -1 from IndexOf, or any stale index, returns false here.
            if (joystickID < ReInput.controllers.Joysticks.Count && joystickID >= 0)
            {
                // Steam Input is queried with the same index as Rewired's joystick list. A handle
                // of 0 means Steam reports no controller there.
                var handle = SteamInput.GetControllerForGamepadIndex(joystickID);
                // If Steam reports a PS4 type, the answer is true. In every other case the
                // hardware Guid list decides.
                if (handle.m_InputHandle != 0)
                {
                    if (SteamInput.GetInputTypeForHandle(handle) == ESteamInputType.k_ESteamInputType_PS4Controller)
                    {
                        return true;
                    }
                    return IsPlaystationJoystick(ReInput.controllers.Joysticks[joystickID]);
                }
                else
                {
                    return IsPlaystationJoystick(ReInput.controllers.Joysticks[joystickID]);
                }
            }

            return false;
        }

        public bool IsPlaystationJoystick(Joystick joystick)
        {
            return dualshock_guids.Contains(joystick.hardwareTypeGuid.ToString());
        }

        public bool IsJoyCon(Joystick joystick)
        {
            return joyCon_guids.Contains(joystick.hardwareTypeGuid.ToString());
        }

        void ActionUpdate()
        {
            // While there is no ECS world or the game is paused, the action slots keep the
            // previous frame's values.
            if (ECS.Current != null && !GameUIDataUtil.GetInstance().IsPaused())
            {
                for (var i = 0; i < action.Length; ++i)
                {
                    var player = ReInput.players.GetPlayer(i);
                    if (player != null)
                    {
                        ReadPlayerInputAction(player, ref action[i]);
                    }
                }
            }
        }

        void ControllerUpdate()
        {
            //控制器改变
            var controller = ReInput.controllers.GetLastActiveController();
            // When nothing is active, the previous controller and type stay as they were.
            if (controller == null) return;
            var changed = false;
            // Only a type switch counts as a change, such as joystick to keyboard. Switching
            // between two joysticks raises no event.
            if ((controller != null && lastActiveController == null) ||
                (controller.type != lastActiveControllerType))
            {
                changed = true;
            }

            lastActiveController = controller;
            lastActiveControllerType = controller.type;

            if (changed)
            {
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EControllerTypeChange, lastActiveController.type);

                // Keyboard and mouse show the cursor. Every other type asks to hide it, though
                // ShowCursor may still force it visible.
                switch (lastActiveControllerType)
                {
                    case ControllerType.Keyboard:
                    case ControllerType.Mouse: ShowCursor(true); break;
                    default: ShowCursor(false); break;
                }
            }
        }

        /// <summary>
        /// 对鼠标进行显示操作
        /// </summary>
        /// <param name="state"></param>
        void ShowCursor(bool state)
        {
            // Solo mode expects one joystick. Every other mode expects two.
            var limitJoysick = GameMenuManager.GetInstance().GetPlayerMode() == LevelListPlayMode.Level_Solo_Mode ? 1 : 2;

            // In local shipping builds, with fewer recorded joysticks than the mode expects and no
            // pause menu open, the cursor stays visible. Example: a two-player mode with one
            // joystick gives 1 < 2, so the cursor shows even while that joystick is in use.
            if (Game.isShippingLocal && joystickCountRecord < limitJoysick && !GameMenuManager.GetInstance().IsMenuShow(GameMenuType.Game_Menu_Gaming_Pause))
                state = true;

            Cursor.visible   = state;
            // A hidden cursor is also locked. A visible one is freed.
            Cursor.lockState = state ? CursorLockMode.None : CursorLockMode.Locked;
        }

        void RecordUpdate()
        {
            joystickCountRecord = ReInput.controllers.joystickCount;
            hasMouseTagRecord = ReInput.controllers.Mouse.isConnected;
            hasKeyboardTagRecord = ReInput.controllers.Keyboard.isConnected;
            // Only the first two player slots are recorded.
            for (var j = 0; j < 2; ++j)
            {
                activeJoystickIndexRecords[j] = activeJoystickIndices[j];
            }
        }


        /// <summary>
        /// Each array is indexed by UIAxisButtonType. ButtonsTime holds the curTime of a
        /// direction's last pulse. DeadZoneTimes accumulates how long the stick has been held past
        /// the dead zone. UIAxisButtons holds this frame's pulses.
        /// </summary>
        float[] UIAxisButtonsTime = new float[4];
        float[] UIAxisDeadZoneTimes = new float[4];

        bool[] UIAxisButtons = new bool[4];
        /// <summary>
        /// Minimum number of seconds between axis-driven pulses in the same direction.
        /// </summary>
        float axisPressCD = 0.5f;

        public void CalcUIAXis(float horiz, float vertic, float deltaTime)
        {
            // Pulses are cleared first, so each one lasts exactly one frame.
            UIAxisButtons[(int)UIAxisButtonType.Up]    = false;
            UIAxisButtons[(int)UIAxisButtonType.Down]  = false;
            UIAxisButtons[(int)UIAxisButtonType.Left]  = false;
            UIAxisButtons[(int)UIAxisButtonType.Right] = false;

            // A mapped button emits its pulse on release, with no threshold or cooldown.
            if (isButtonUp("Right"))
            {
                UIAxisButtons[(int)UIAxisButtonType.Right] = true;
            }
            if (isButtonUp("Left"))
            {
                UIAxisButtons[(int)UIAxisButtonType.Left] = true;
            }
            if (isButtonUp("Up"))
            {
                UIAxisButtons[(int)UIAxisButtonType.Up] = true;
            }
            if (isButtonUp("Down"))
            {
                UIAxisButtons[(int)UIAxisButtonType.Down] = true;
            }

            // Pushing one way resets the opposite direction's hold time and its last-pulse time,
            // so a reversal can fire without waiting for a cooldown. Returning to the centre
            // resets both directions, so a fresh push is held back only by Threshold.
            if (horiz > deadZone)
            {
                UIAxisDeadZoneTimes[(int)UIAxisButtonType.Right] += deltaTime;
                UIAxisDeadZoneTimes[(int)UIAxisButtonType.Left] = 0;

                UIAxisButtonsTime[(int)UIAxisButtonType.Left] = 0;
            }
            else if (horiz < -deadZone)
            {
                UIAxisDeadZoneTimes[(int)UIAxisButtonType.Right] = 0;
                UIAxisDeadZoneTimes[(int)UIAxisButtonType.Left] += deltaTime;

                UIAxisButtonsTime[(int)UIAxisButtonType.Right] = 0;
            }
            else
            {
                UIAxisDeadZoneTimes[(int)UIAxisButtonType.Left] = 0;
                UIAxisDeadZoneTimes[(int)UIAxisButtonType.Right] = 0;

                UIAxisButtonsTime[(int)UIAxisButtonType.Right] = 0;
                UIAxisButtonsTime[(int)UIAxisButtonType.Left] = 0;
            }

            if (vertic > deadZone)
            {
                UIAxisDeadZoneTimes[(int)UIAxisButtonType.Up] += deltaTime;
                UIAxisDeadZoneTimes[(int)UIAxisButtonType.Down] = 0;

                UIAxisButtonsTime[(int)UIAxisButtonType.Down] = 0;
            }
            else if (vertic < -deadZone)
            {
                UIAxisDeadZoneTimes[(int)UIAxisButtonType.Up] = 0;
                UIAxisDeadZoneTimes[(int)UIAxisButtonType.Down] += deltaTime;

                UIAxisButtonsTime[(int)UIAxisButtonType.Up] = 0;
            }
            else
            {
                UIAxisDeadZoneTimes[(int)UIAxisButtonType.Down] = 0;
                UIAxisDeadZoneTimes[(int)UIAxisButtonType.Up] = 0;

                UIAxisButtonsTime[(int)UIAxisButtonType.Up] = 0;
                UIAxisButtonsTime[(int)UIAxisButtonType.Down] = 0;
            }

            // Worked example at 60 fps with Threshold 0.1 and a cooldown of 0.5: holding right
            // reaches 0.1s after about six frames and fires. The hold time then restarts, but the
            // cooldown blocks another pulse until curTime passes the last pulse time plus 0.5.
            // Holding the stick therefore repeats roughly twice a second.
            if (UIAxisDeadZoneTimes[(int)UIAxisButtonType.Right] >= Threshold && UIAxisButtonsTime[(int)UIAxisButtonType.Right] + axisPressCD < curTime)
            {
                UIAxisButtons[(int)UIAxisButtonType.Right] = true;
                UIAxisButtonsTime[(int)UIAxisButtonType.Right] = curTime;
                UIAxisDeadZoneTimes[(int)UIAxisButtonType.Right] = 0;
            }

            if (UIAxisDeadZoneTimes[(int)UIAxisButtonType.Left] >= Threshold && UIAxisButtonsTime[(int)UIAxisButtonType.Left] + axisPressCD < curTime)
            {
                UIAxisButtons[(int)UIAxisButtonType.Left] = true;
                UIAxisButtonsTime[(int)UIAxisButtonType.Left] = curTime;
                UIAxisDeadZoneTimes[(int)UIAxisButtonType.Left] = 0;
            }

            if (UIAxisDeadZoneTimes[(int)UIAxisButtonType.Up] >= Threshold && UIAxisButtonsTime[(int)UIAxisButtonType.Up] + axisPressCD < curTime)
            {
                UIAxisButtons[(int)UIAxisButtonType.Up] = true;
                UIAxisButtonsTime[(int)UIAxisButtonType.Up] = curTime;
                UIAxisDeadZoneTimes[(int)UIAxisButtonType.Up] = 0;
            }

            if (UIAxisDeadZoneTimes[(int)UIAxisButtonType.Down] >= Threshold && UIAxisButtonsTime[(int)UIAxisButtonType.Down] + axisPressCD < curTime)
            {
                UIAxisButtons[(int)UIAxisButtonType.Down] = true;
                UIAxisButtonsTime[(int)UIAxisButtonType.Down] = curTime;
                UIAxisDeadZoneTimes[(int)UIAxisButtonType.Down] = 0;
            }
        }

        //=================================================================================================================
        public static bool isRight
        {
            get
            {
                // In mouse mode, Right means a click while a rightButton target is registered. The
                // stick pulse is ignored.
                if (GetInstance().lastActiveControllerType == ControllerType.Mouse)
                    return isClick && rightButton != null;

                return Instance.UIAxisButtons[(int)UIAxisButtonType.Right];
            }
        }

        public static bool isLeft
        {
            get
            {
                if (GetInstance().lastActiveControllerType == ControllerType.Mouse)
                    return isClick && leftButton != null;

                return Instance.UIAxisButtons[(int)UIAxisButtonType.Left];
            }
        }

        public static bool isUp
        {
            get
            {
                // Up and Down always come from the axis or button pulses, whatever the controller
                // type.
                return Instance.UIAxisButtons[(int)UIAxisButtonType.Up];
            }
        }

        public static bool isDown
        {
            get
            {
                return Instance.UIAxisButtons[(int)UIAxisButtonType.Down];
            }
        }

        public static bool isClick
        {
            get
            {
                // This reads the action on lastActivePlayer, so a click is seen only if that
                // player owns the mouse.
                return isButtonDown("Mouse_LeftButton");
            }
        }
        //Click键与Square键都赋给了鼠标左键 因按键逻辑限制 Mouse不支持两个不同动作的同键绑定 
        public static bool isSubmit
        {
            get
            {
                // && binds tighter than ||. A click submits only when interactButton is registered
                // and none of the other four targets are, and the Submit action works in either
                // case. The swap below does not apply in mouse mode.
                if (GetInstance().lastActiveControllerType == ControllerType.Mouse)
                    return isClick && interactButton         != null
                                   && leftButton             == null
                                   && rightButton            == null
                                   && cancelButton           == null
                                   && contineButton          == null || isButtonDown("Submit");

                // The swap applies to every controller type except the mouse, keyboard included.
                if (JoystickPreference.IsWraped()) return isButtonDown("Cancel");//手柄缓冲修改确认和取消按键
                return isButtonDown("Submit");
            }
        }

        public static bool isCancel
        {
            get
            {
                // A click with no cancelButton registered falls through to the normal action
                // check.
                if (GetInstance().lastActiveControllerType == ControllerType.Mouse && isClick && cancelButton != null)
                    return true;

                if (JoystickPreference.IsWraped()) return isButtonDown("Submit");//手柄缓冲修改确认和取消按键
                return isButtonDown("Cancel");
            }
        }
        
        public static bool isOption
        {
            get
            {
                return isButtonDown("Option");
            }
        }

        public static bool isContinue
        {
            get
            {
                // In mouse mode, a click on a registered contineButton or the Continue action both
                // count.
                if (GetInstance().lastActiveControllerType == ControllerType.Mouse)
                    return isClick && contineButton != null || isButtonDown("Continue");

                return isButtonDown("Continue");
            }
        }

        public static bool isSquare
        {
            get
            {
                // In mouse mode only the click route counts. The Square action is not read.
                if (GetInstance().lastActiveControllerType == ControllerType.Mouse)
                    return isClick && squareButton != null;

                return isButtonDown("Square");
            }
        }

        //=================================================================================================================
        public static float GetAxis(string action)
        {
            // These three helpers act on the recent player and return 0 or false until one exists.
            if (Instance.lastActivePlayer != null)
                return Instance.lastActivePlayer.GetAxis(action);
            return 0;
        }
        public static bool isButtonUp(string str)
        {
            return Instance.lastActivePlayer != null && Instance.lastActivePlayer.GetButtonUp(str);
        }
        public static bool isButtonDown(string str)
        {
            return Instance.lastActivePlayer != null && Instance.lastActivePlayer.GetButtonDown(str);
        }

        /// <summary>
        /// These overloads query a given Rewired player id, whoever was used last.
        /// </summary>
        public static float GetAxis(int playerId, string action)
        {
            var player = ReInput.players.GetPlayer(playerId);
            if (player != null)
                return player.GetAxis(action);
            return 0;
        }
        public static bool isButtonUp(int playerId, string action)
        {
            var player = ReInput.players.GetPlayer(playerId);
            return player != null && player.GetButtonUp(action);
        }
        public static bool isButtonDown(int playerId, string action)
        {
            var player = ReInput.players.GetPlayer(playerId);
            return player != null && player.GetButtonDown(action);
        }

        /// <summary>
        /// This returns the live slot, which changes each frame. If the player is missing, the
        /// shared static def instance is returned, so writes to it reach every caller that gets it.
        /// </summary>
        public BipedInputAction GetPlayerInputAction(int id)
        {
            if (ReInput.players.GetPlayer(id) != null)
                return action[id];

            return BipedInputAction.def;
        }

        public void Vibration(int id, float motorlevelL, float motorlevelR, float time)
        {
            var player = ReInput.players.GetPlayer(id);

            // With a single local player, the requested id is ignored and the player who actually
            // used a device last rumbles. Motor 0 takes the left level and motor 1 the right.
            if (isSingleInputPlayer && lastActivePlayer != null)
            {
                lastActivePlayer.SetVibration(0, motorlevelL, time);
                lastActivePlayer.SetVibration(1, motorlevelR, time);
                return;
            }

            if (player != null)
            {
                player.SetVibration(0, motorlevelL, time);
                player.SetVibration(1, motorlevelR, time);
            }
        }

        public void StopVibration(int id)
        {
            // With a single local player, vibration stops on every Rewired player, not just on id.
            if (isSingleInputPlayer)
            {
                for (int i = 0; i < ReInput.players.Players.Count; i++)
                {
                    ReInput.players.Players[i].StopVibration();
                }
                return;
            }

            var player = ReInput.players.GetPlayer(id);
            if (player != null)
            {
                player.StopVibration();
            }
        }

        public bool isSingleInputPlayer
        {
            get
            {
                // True with exactly one local creature in the current level, or when the unit-test
                // single-input flag is set.
                return Level.CurLevel.localCreatures.Count == 1 || UnitTestRoot.isSingleInput;
            }
        }

        public int GetInputPlayerCount()
        {
            return ReInput.players.playerCount;
        }

        //计算最近输入的玩家
        private void CalcRecentInputPlayer()
        {
            var controller = ReInput.controllers.GetLastActiveController();

            // The first player whose controllers include the last active one wins, which matters
            // when keyboard or mouse is shared. If no player matches, the previous choice is kept.
            for (var i = 0; i < ReInput.players.Players.Count; ++i)
            {
                if (ReInput.players.Players[i].controllers.Controllers.Contains(controller))
                {
                    lastActivePlayer = ReInput.players.Players[i];
                    lastActiveID = i;
                    break;
                }
            }
        }

        public void ReadPlayerInputAction(Rewired.Player player, ref BipedInputAction action_)
        {
            // The mask is zeroed first because SetJoystickQuickMessage can only set bits.
            action_.joystickQuickMessage = 0;
            if (player.controllers.joystickCount > 0)
            {
                var joystick = player.controllers.Joysticks[0];
                // Only the player's first joystick is checked. With no joystick, isSingleStick
                // keeps its previous value.
                action_.isSingleStick = IsJoyCon(joystick);
                action_.LeftStick.x = player.GetAxis("LeftStick_X");
                action_.LeftStick.y = player.GetAxis("LeftStick_Y");
                action_.RightStick.x = player.GetAxis("RightStick_X");
                action_.RightStick.y = player.GetAxis("RightStick_Y");

                // Bits 4 to 7 record message presses, which last one frame on the press.
                action_.SetJoystickQuickMessage(4, player.GetButtonDown("MessageUp"));
                action_.SetJoystickQuickMessage(5, player.GetButtonDown("MessageDown"));
                action_.SetJoystickQuickMessage(6, player.GetButtonDown("MessageLeft"));
                action_.SetJoystickQuickMessage(7, player.GetButtonDown("MessageRight"));
            }
            else
            {
                action_.LeftStick = Vector2.zero;
                action_.RightStick = Vector2.zero;
            }

            // The keyboard mask is always reset, even for a player without a keyboard.
            action_.keyboardQuickMessage = 0;
            if (player.controllers.hasKeyboard)
            {
                action_.SetKeyboardQuickMessage(4, player.GetButtonDown("Keyboard_MessageUp"));
                action_.SetKeyboardQuickMessage(5, player.GetButtonDown("Keyboard_MessageDown"));
                action_.SetKeyboardQuickMessage(6, player.GetButtonDown("Keyboard_MessageLeft"));
                action_.SetKeyboardQuickMessage(7, player.GetButtonDown("Keyboard_MessageRight"));

                // Bits 8 to 11 record held state, not presses, so they stay set for as long as the
                // keys are held.
                action_.SetKeyboardQuickMessage(8, player.GetButton("Keyboard_W"));
                action_.SetKeyboardQuickMessage(9, player.GetButton("Keyboard_A"));
                action_.SetKeyboardQuickMessage(10, player.GetButton("Keyboard_S"));
                action_.SetKeyboardQuickMessage(11, player.GetButton("Keyboard_D"));
            }

            if (player.controllers.hasMouse)
            {
                action_.isMouseLeftButton = player.GetButton("Mouse_LeftButton");
                action_.isMouseRightButton = player.GetButton("Mouse_RightButton");
                // With no mouse, the position falls back to zero and both buttons read as
                // released.
                action_.mousePosition = player.controllers.Mouse.screenPosition;
            }
            else
            {
                action_.isMouseLeftButton = false;
                action_.isMouseRightButton = false;
                action_.mousePosition = Vector2.zero;
            }

            action_.isRHold = false;
            action_.isLHold = false;

            action_.isLHold = player.GetButton("NS_LHold");
            action_.isRHold = player.GetButton("NS_RHold");
            // Skating needs both hold actions down in the same frame.
            action_.isNSSkate = action_.isLHold && action_.isRHold;
        }

        private static bool isSwitchTestOn = false;
    }

    /// <summary>
    /// A per-player input snapshot. Quick-message state is packed as bit flags, one integer for the
    /// joystick and one for the keyboard.
    /// </summary>
    public class BipedInputAction
    {
        public Vector2 LeftStick;
        public Vector2 RightStick;
        public bool isMouseLeftButton;
        public bool isMouseRightButton;
        public Vector2 mousePosition;
        public bool isNSSkate;
        public bool isLHold;
        public bool isRHold;

        public int joystickQuickMessage;
        public int keyboardQuickMessage;
        public bool isSingleStick;
        public static BipedInputAction def = new BipedInputAction();

        public void SetJoystickQuickMessage(int ID, bool flag)
        {
            // Example: ID 5 sets 1 << 5 = 32. Bits are only ever added, so the caller clears the
            // mask at the start of each frame.
            if (flag) joystickQuickMessage |= (1 << (ID));
        }

        public void SetKeyboardQuickMessage(int ID, bool flag)
        {
            if (flag) keyboardQuickMessage |= (1 << (ID));
        }

        public bool GetQuickMessage(int ID)
        {
            // Only the joystick mask is read here. Keyboard bits have to be read from
            // keyboardQuickMessage directly.
            return (joystickQuickMessage & (1 << (ID))) > 0;
        }
    }
}
