/*
 * Turns local controller state from Rewired joysticks, mouse and keyboard into an EntityFrameInput
 * for one creature. Each Tick, once Rewired is ready, runs a fixed sequence: reassign devices when
 * connected-device counts change, fetch the joystick and mouse/keyboard action sets, refresh
 * active flags and the last active controller type, store the counts for the next change check,
 * and update the single-stick mapping. GetFrameInput then reads that shared state, turns the
 * cursor position relative to the creature's feet into a virtual stick, and routes sticks to the
 * left and right limbs through the mapping fields. Vibration calls go to the joystick chosen by
 * joystickID.
 */
using UnityEngine;



using System;

using Newtonsoft.Json;

using DG.Tweening;

using Rewired;

namespace Biped
{
    public class EntityInputDevice : EntityLogicComponent
    {
        public override EntityComponentType ComponentType { get { return EntityComponentType.ECT_InputDevice; } }

        [NonSerialized]
        public CameraConfig cameraConfig;

        [NonSerialized]
        public CreatureInput input;
        public Creature creature;

        /// <summary>
        /// 0 for PG_Boy creatures and 1 otherwise; drives split-screen device assignment and the
        /// initial controller type.
        /// </summary>
        public int creaturePlayerIndex;

        public BipedInputAction creatureJoystickActions = BipedInputAction.def;
        public BipedInputAction creatureMouseAndKeyboardActions = BipedInputAction.def;

        public bool useTouchTag;
        
        public bool useMouseTag;
        public bool mouseActiveTag;
        public Vector2 mousePosition = Vector2.zero;
        public bool mouseLeftButtonTag;
        public bool mouseRightButtonTag;
        
        public bool useKeyboardTag;
        public bool keyboardActiveTag;

        /// <summary>
        /// Player slot passed to GetPlayerInputAction and to the vibration calls; -1 disables
        /// vibration until the first device assignment runs.
        /// </summary>
        public int joystickID = -1;
        public bool useJoystickTag;
        public bool joystickActiveTag;
        public Vector2 joystickLeftStick = Vector2.zero;
        public Vector2 joyStickRightStick = Vector2.zero;

        /// <summary>
        /// Device state seen on the previous tick; joystickCountRecord starts at -1 so the first
        /// ready tick never matches and always runs the assignment.
        /// </summary>
        public bool hasMouseTagRecord;
        public bool hasKeyboardTagRecord;
        public int joystickCountRecord = -1;

        public bool lastActiveControllerInitalizedTag = false;

        public ControllerType lastActiveControllerType;

        /// <summary>
        /// mouseStickRawMagMin is the screen-fraction distance under which the cursor direction is
        /// not taken; mouseStickRawMagStep is how far the magnitude moves toward 1 per
        /// GetFrameInput call.
        /// </summary>
        [NonSerialized]
        public float mouseStickRawMagMin = 0.02f;
        [NonSerialized]
        public float mouseStickRawMagMax = 0.1f;
        [NonSerialized]
        public float mouseStickRawMagAppend = 0.005f;
        [NonSerialized]
        public float mouseStickRawMagStep = 0.08f;

        /// <summary>
        /// Virtual-stick length, reset to 0 by Init; with a step of 0.08 it reaches 1 on the 13th
        /// mouse call (0.96 after 12, then capped at 1).
        /// </summary>
        public float mouseStickRawMag;

        /// <summary>
        /// Last quick message taken by GetFrameInput; cleared to 0 at the start of each call, so it
        /// holds a value only for the call that took it.
        /// </summary>
        public int quickMessage;
        public int quickMessageTick;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            // Fetched once; GetFrameInput uses its first camera to project foot positions to
            // screen space.
            cameraConfig = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CameraConfig) as CameraConfig;
            input = creature.input;
            creaturePlayerIndex = creature.playerGender == PlayerGender.PG_Boy ? 0 : 1;
            mouseStickRawMag = 0;
            // Straight up the screen is the aim until the cursor is far enough from the feet to
            // give a direction.
            mouseStickRawDir = Vector2.up;
        }

        public override void Tick(int tickID)
        {
            // Nothing updates until Rewired is initialized, so device state and mapping keep their
            // previous values.
            if (!ReInput.isReady)
            {
                return;
            }
            // Order matters: assignment sets joystickID before ReadFixedUpdate fetches that slot's
            // actions, and the record step runs after the change check so the check compares
            // against the previous tick.
            PlayerIDFixedUpdate();
            ReadFixedUpdate();
            ControllerInfoFixedUpdate();
            RecordFixedUpdate();
            LegacyFixedUpdate(tickID);
        }

        private void PlayerIDFixedUpdate()
        {
            int currentJoystickCount = ReInput.controllers.joystickCount;

            bool currentMouseTag = ReInput.controllers.Mouse.isConnected;

            bool currentKeyboardTag = ReInput.controllers.Keyboard.isConnected;
            // Reassignment happens only when a count or connection flag changed since the previous
            // tick; otherwise earlier assignments stay.
            if (currentJoystickCount == joystickCountRecord && currentMouseTag == hasMouseTagRecord && currentKeyboardTag == hasKeyboardTagRecord)
            {
                return;
            }

            // In a networked game every connected device kind feeds this entity, with joysticks
            // read from slot 0.
            if (Game.isNetGame)
            {
                joystickID = 0;
                useJoystickTag = currentJoystickCount > 0;
                useKeyboardTag = currentKeyboardTag;
                useMouseTag = currentMouseTag;
                return;
            }

            int playerCount = GameRoomInfo.Instance.creatureInfos.Count;
            // With two local players, player 0 reads slot 1 and player 1 reads slot 0, and
            // keyboard and mouse go only to player 0. Example: with one joystick connected, player
            // 1 uses it (count above 0) while player 0 needs count above 1, so player 0 is left
            // with mouse and keyboard.
            if (playerCount == 2)
            {
                joystickID = 1 - creaturePlayerIndex;
                useJoystickTag = (currentJoystickCount > 1 && creaturePlayerIndex == 0) || (currentJoystickCount > 0 && creaturePlayerIndex == 1);
                useKeyboardTag = currentKeyboardTag && creaturePlayerIndex == 0;
                useMouseTag = currentMouseTag && creaturePlayerIndex == 0;
            }
            else if (playerCount == 1)
            {
                joystickID = 0;
                useJoystickTag = currentJoystickCount > 0;
                useKeyboardTag = currentKeyboardTag;
                useMouseTag = currentMouseTag;
            }
            else
            {
                joystickID = 0;
                useJoystickTag = currentJoystickCount > 0;
                useKeyboardTag = currentKeyboardTag;
                useMouseTag = currentMouseTag;
            }
        }

        private void ReadFixedUpdate()
        {
            // Joystick actions come from the assigned slot, while mouse and keyboard always come
            // from slot 0.
            creatureJoystickActions = BipedInputControl.Instance.GetPlayerInputAction(joystickID);
            creatureMouseAndKeyboardActions = BipedInputControl.Instance.GetPlayerInputAction(0);
        }

        public void ControllerInfoFixedUpdate()
        {
            // First call only: player 0 defaults to mouse and player 1 to joystick, then an
            // available device overrides, and joystick wins when both exist because it is checked
            // last.
            if (!lastActiveControllerInitalizedTag)
            {
                lastActiveControllerInitalizedTag = true;
                lastActiveControllerType = creaturePlayerIndex == 0 ? ControllerType.Mouse : ControllerType.Joystick;
                if (useMouseTag)
                {
                    lastActiveControllerType = ControllerType.Mouse;
                }
                if (useJoystickTag)
                {
                    lastActiveControllerType = ControllerType.Joystick;
                }
            }

            if (useMouseTag)
            {
                // The mouse counts as active only while a button is held, not when it merely
                // moves.
                mouseActiveTag = creatureMouseAndKeyboardActions.isMouseLeftButton || creatureMouseAndKeyboardActions.isMouseRightButton;
                mousePosition = creatureMouseAndKeyboardActions.mousePosition;
                mouseLeftButtonTag = creatureMouseAndKeyboardActions.isMouseLeftButton;
                mouseRightButtonTag = creatureMouseAndKeyboardActions.isMouseRightButton;
            }
            else
            {
                mouseActiveTag = false;
                mousePosition = Vector2.zero;
                mouseLeftButtonTag = false;
                mouseRightButtonTag = false;
            }
            if (mouseActiveTag) 
            {
                lastActiveControllerType = ControllerType.Mouse;
            }

            if (useJoystickTag) 
            {
                // A stick counts as moved when its squared length exceeds 0.001, i.e. length above
                // about 0.032; joystick is checked after mouse, so when both are active in one
                // call Joystick is recorded.
                joystickActiveTag = creatureJoystickActions.LeftStick.sqrMagnitude > 0.001f || creatureJoystickActions.RightStick.sqrMagnitude > 0.001f;
                joystickLeftStick = creatureJoystickActions.LeftStick;
                joyStickRightStick = creatureJoystickActions.RightStick;
            }
            else
            {
                joystickActiveTag = false;
                joystickLeftStick = Vector2.zero;
                joyStickRightStick = Vector2.zero;
            }
            if (joystickActiveTag)
            {
                lastActiveControllerType = ControllerType.Joystick;
            }
        }

        private void RecordFixedUpdate()
        {
            // Saves this tick's device state for the next PlayerIDFixedUpdate comparison.
            joystickCountRecord = ReInput.controllers.joystickCount;

            hasMouseTagRecord = ReInput.controllers.Mouse.isConnected;

            hasKeyboardTagRecord = ReInput.controllers.Keyboard.isConnected;
        }

        private void LegacyFixedUpdate(int tickID)
        {
            UpdateNSMapping(tickID);
        }

        /// <summary>
        /// Builds input from the state left by Tick, so Tick should run first in the same frame.
        /// Returns the default struct when invalid, when the pause menu is shown or when the level
        /// is complete, and in those cases pending quick messages are not taken.
        /// </summary>
        public EntityFrameInput GetFrameInput()
        {
            if (!IsValid)
            {
                return EntityFrameInput.def;
            }
            frameInput = EntityFrameInput.def;
            frameInput.entityID = entityID.id;

            quickMessage = 0;
            frameInput.quickMsg = 0;

            if (GameMenuManager.GetInstance().IsMenuShow(GameMenuType.Game_Menu_Gaming_Pause) || Level.CurLevel.IsLevelComplete)
            {
                return EntityFrameInput.def;
            }

            Vector2 joystickLeft = Vector2.zero;
            Vector2 joystickRight = Vector2.zero;
            if (useMouseTag)
            {
                Camera camera = cameraConfig.cameras[0].thisCamera;
                // Drops the depth component so the cursor can be compared with screen-space foot
                // points.
                Vector3 mp = Vector3.ProjectOnPlane(creatureMouseAndKeyboardActions.mousePosition, Vector3.forward);
                Vector3 bodyPos = Vector3.zero;
                // While stepping, the reference point is the screen position of the foot at index
                // 1 minus the motion state value; otherwise it is the midpoint between both feet.
                if (creature.motion.body.syncStateInt == (int)CreatureGoodMotionState.STEPLEFT || creature.motion.body.syncStateInt == (int)CreatureGoodMotionState.STEPRIGHT)
                {
                    bodyPos = Vector3.ProjectOnPlane(camera.WorldToScreenPoint(creature.limbs[1 - creature.motion.body.syncStateInt].footRig.position), Vector3.forward);
                    
                }
                else
                {
                    bodyPos = Vector3.ProjectOnPlane(camera.WorldToScreenPoint(0.5f * (creature.leftLimb.footRig.position + creature.rightLimb.footRig.position)), Vector3.forward);
                }
                // Offset as a fraction of screen size; e.g. a cursor 96 px right of the feet on a
                // 1920 px wide screen gives x = 0.05.
                Vector2 rawMouseStick = new Vector2((mp.x - bodyPos.x) / Screen.width, (mp.y - bodyPos.y) / Screen.height);
                float rawMouseStickMag = rawMouseStick.magnitude;
                Vector2 rawMouseStickDir = rawMouseStick.normalized;
                // normalized returns zero for a zero or tiny vector, so straight up is used
                // instead.
                if (rawMouseStickDir == Vector2.zero)
                {
                    rawMouseStickDir = Vector2.up;
                }
                // Under the minimum distance (0.02 of the screen) the previous direction is kept;
                // in both branches the magnitude keeps moving toward 1.
                if (rawMouseStickMag < mouseStickRawMagMin)
                {
                    mouseStickRawMag = Mathf.MoveTowards(mouseStickRawMag, 1, mouseStickRawMagStep);
                }
                else
                {
                    mouseStickRawMag = Mathf.MoveTowards(mouseStickRawMag, 1, mouseStickRawMagStep);
                    mouseStickRawDir = rawMouseStickDir;
                }
                // The stick length comes only from the ramp, not from how far the cursor is from
                // the feet.
                Vector2 mouseStickOutput = mouseStickRawMag * mouseStickRawDir;

                // Touch mode takes precedence over mouse buttons and reads the joystick action
                // set's sticks, clamped to length 1.
                if (useTouchTag)
                {
                    joystickLeft = Vector2.ClampMagnitude(creatureJoystickActions.LeftStick, 1);
                    joystickRight = Vector2.ClampMagnitude(creatureJoystickActions.RightStick, 1);
                }
                else if (creatureMouseAndKeyboardActions.isMouseLeftButton || creatureMouseAndKeyboardActions.isMouseRightButton)
                {
                    // Left button feeds the left stick and right button the right stick with the
                    // same virtual stick; holding both drives both.
                    if (creatureMouseAndKeyboardActions.isMouseLeftButton)
                    {
                        joystickLeft = mouseStickOutput;
                    }
                    else
                    {
                        joystickLeft = Vector2.zero;
                    }
                    if (creatureMouseAndKeyboardActions.isMouseRightButton)
                    {
                        joystickRight = mouseStickOutput;
                    }
                    else
                    {
                        joystickRight = Vector2.zero;
                    }
                }
                else if (useJoystickTag)
                {
                    joystickLeft = Vector2.ClampMagnitude(creatureJoystickActions.LeftStick, 1);
                    joystickRight = Vector2.ClampMagnitude(creatureJoystickActions.RightStick, 1);
                }
                else
                {
                    joystickLeft = Vector2.zero;
                    joystickRight = Vector2.zero;
                }
            }
            else
            {
                if (useJoystickTag)
                {
                    joystickLeft = Vector2.ClampMagnitude(creatureJoystickActions.LeftStick, 1);
                    joystickRight = Vector2.ClampMagnitude(creatureJoystickActions.RightStick, 1);
                }
                else
                {
                    joystickLeft = Vector2.zero;
                    joystickRight = Vector2.zero;
                }
            }
            // Buttons are always 0 here, so only stick values leave this device.
            CreatureLimbInputInfo LeftInput = new CreatureLimbInputInfo(joystickLeft, 0, 0);
            CreatureLimbInputInfo RightInput = new CreatureLimbInputInfo(joystickRight, 0, 0);
            // Single-stick mode: with isNSSkate the one stick drives both limbs; otherwise it
            // drives the limb named by MapedStick, and while MapedStick is -1 neither branch runs,
            // so both limbs keep the values from EntityFrameInput.def.
            if (creatureJoystickActions.isSingleStick && useJoystickTag)
            {
                if (creatureJoystickActions.isNSSkate)
                {
                    frameInput.Left_ = LeftInput;
                    frameInput.Right_ = LeftInput;
                }
                else
                {
                    if (MapedStick == 0)
                    {
                        frameInput.Left_ = LeftInput;
                        frameInput.Right_ = NoInput;
                    }
                    else if (MapedStick == 1)
                    {
                        frameInput.Right_ = LeftInput;
                        frameInput.Left_ = NoInput;
                    }
                }
            }
            else
            {
                // Dual-stick mapping: a mapped stick drives both limbs except the one named by
                // lockedPart, which gets NoInput; if both flags are set, the right stick is
                // applied second and overrides the left one.
                if (mapedLeftStick)
                {
                    frameInput.Left_ = lockedPart == 0 ? NoInput : LeftInput;
                    frameInput.Right_ = lockedPart == 1 ? NoInput : LeftInput;
                }
                if (mapedRightStick)
                {
                    frameInput.Left_ = lockedPart == 0 ? NoInput : RightInput;
                    frameInput.Right_ = lockedPart == 1 ? NoInput : RightInput;
                }
                if (!mapedLeftStick && !mapedRightStick)
                {
                    frameInput.Left_ = LeftInput;
                    frameInput.Right_ = RightInput;
                }
            }

            // A pending message is copied to the frame and cleared on this component's action set;
            // the joystick message is checked second and overwrites a keyboard message from the
            // same call.
            if (useKeyboardTag && creatureMouseAndKeyboardActions.keyboardQuickMessage != 0)
            {
                frameInput.quickMsg = creatureMouseAndKeyboardActions.keyboardQuickMessage;
                quickMessage = creatureMouseAndKeyboardActions.keyboardQuickMessage;
                creatureMouseAndKeyboardActions.keyboardQuickMessage = 0;
            }
            if (useJoystickTag && creatureJoystickActions.joystickQuickMessage != 0)
            {
                frameInput.quickMsg = creatureJoystickActions.joystickQuickMessage;
                quickMessage = creatureJoystickActions.joystickQuickMessage;
                creatureJoystickActions.joystickQuickMessage = 0;
            }

            return frameInput;
        }

        /// <summary>
        /// Uses 0.05 as the duration argument; does nothing while joystickID is -1.
        /// </summary>
        public virtual void Vibrate(float leftMotor, float rightMotor)
        {
            if (joystickID != -1)
            {
                BipedInputControl.Instance.Vibration(joystickID, leftMotor, rightMotor, 0.05f);
            }

        }

        public virtual void Vibrate(float leftMotor, float rightMotor, float time)
        {
            if (joystickID != -1)
            {
                BipedInputControl.Instance.Vibration(joystickID, leftMotor, rightMotor, time);
            }
        }

        public virtual void StopVibration()
        {
            if (joystickID != -1)
            {
                BipedInputControl.Instance.StopVibration(joystickID);
            }
        }

        /// <summary>
        /// True here; an override returning false makes GetFrameInput return the default and makes
        /// the vibration system skip this device.
        /// </summary>
        public virtual bool IsValid
        {
            get
            {
                return true;
            }
        }

        #region 映射方式

        /// <summary>
        /// Stick-length threshold for the single-stick release and press triggers.
        /// </summary>
        public float magnitudeValue = 0.05f;
        /// <summary>
        /// Limb driven by the single stick: 0 left, 1 right, -1 while released and waiting for the
        /// next push.
        /// </summary>
        public int MapedStick = 0;

        int MapChangeCD = 10;
        int MapedTick = 0;

        /// <summary>
        /// Whether each stick was off center on the previous UpdateMapping call, used to detect a
        /// return to zero.
        /// </summary>
        bool leftAxisPressed, rightAxisPressed;

        public bool mapedLeftStick = false;
        public bool mapedRightStick = false;



        /// <summary>
        /// Limb that a mapped stick does not drive: 0 blocks the left, 1 blocks the right.
        /// </summary>
        public int lockedPart = 0;


        /// <summary>
        /// Keeps the last 3 left-stick lengths for the edge triggers.
        /// </summary>
        RecordHistoryProperty<float> leftMag = new RecordHistoryProperty<float>(3);
        /// <summary>
        /// Limb mapped before the last release; the next push maps the other one.
        /// </summary>
        int LastMapStick = -1;

        public EntityFrameInput frameInput;

        public Vector2 mouseStickRawDir = Vector2.up;

        private int inputSeq = 0;
        #endregion

        #region 映射方式2，更智能的那个

        /// <summary>
        /// Zero stick and zero buttons, given to limbs that must not move.
        /// </summary>
        public CreatureLimbInputInfo NoInput = new CreatureLimbInputInfo(Vector2.zero, 0, 0);


        /// <summary>
        /// True when the current length is under the threshold and no stored sample is lower. With
        /// threshold 0.05, history 0.5, 0.2, 0.01 gives true, while 0.01, 0.0, 0.01 gives false; a
        /// stick resting at exactly 0 gives true every call.
        /// </summary>
        public bool isMapEmptyTrigger()
        {
            if (leftMag.Current < magnitudeValue)
            {
                float e = leftMag.Current;
                for (int i = 1; i < leftMag.Count; ++i)
                {
                    if (leftMag.PrevValue(i) < e)
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when the current length is over the threshold and no stored sample is higher, ties
        /// included; e.g. 0.0, 0.1, 0.6 gives true, while 0.9, 0.6 gives false.
        /// </summary>
        public bool isMapActiveTrigger()
        {
            if (leftMag.Current > magnitudeValue)
            {
                float e = leftMag.Current;
                for (int i = 1; i < leftMag.Count; ++i)
                {
                    if (leftMag.PrevValue(i) > e)
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Toggles lockedPart each time a mapped stick returns exactly to zero after being off
        /// center, then records both sticks' pressed state for the next call.
        /// </summary>
        private void UpdateMapping()
        {
            if (IsValid)
            {

                if (mapedLeftStick || mapedRightStick)
                {
                    if ((creatureJoystickActions.LeftStick.magnitude == 0 && leftAxisPressed && mapedLeftStick) ||
                        (creatureJoystickActions.RightStick.magnitude == 0 && rightAxisPressed && mapedRightStick))
                    {
                        lockedPart = lockedPart == 1 ? 0 : 1;
                    }
                    leftAxisPressed = creatureJoystickActions.LeftStick.magnitude == 0 ? false : true;
                    rightAxisPressed = creatureJoystickActions.RightStick.magnitude == 0 ? false : true;

                }
            }
        }

        private bool isHold()
        {
            return creatureJoystickActions.isLHold || creatureJoystickActions.isRHold;
        }

        /// <summary>
        /// Without a hold button, a release unmaps the stick and remembers the limb, and the next
        /// push maps the opposite one, so pushes alternate: MapedStick 0, release gives -1 with
        /// LastMapStick 0, next push gives 1. A held L or R forces limb 0 or 1, and holding both
        /// leaves the mapping as it is.
        /// </summary>
        private void UpdateNSMapping(int tickID)
        {



            if (creatureJoystickActions.isSingleStick)
            {

                // Sampled every tick, even during a hold, so the history is current when the hold
                // ends.
                leftMag.Value = creatureJoystickActions.LeftStick.magnitude;
                if (!isHold())
                {
                    if (MapedStick >= 0 && isMapEmptyTrigger())
                    {
                        LastMapStick = MapedStick;
                        MapedStick = -1;
                    }
                    else if (MapedStick == -1 && isMapActiveTrigger())
                    {
                        MapedStick = 1 - LastMapStick;
                    }

                }
                else
                {
                    if (creatureJoystickActions.isLHold && creatureJoystickActions.isRHold)
                    {

                    }
                    else if (creatureJoystickActions.isLHold)
                    {
                        MapedStick = 0;
                    }
                    else if (creatureJoystickActions.isRHold)
                    {
                        MapedStick = 1;
                    }
                }
            }
        }
        #endregion


    }


}
