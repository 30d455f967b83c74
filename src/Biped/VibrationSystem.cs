/*
 * Each tick, for every valid input device, merges its creature's queued vibration requests into
 * one motor state and drives that device's rumble from it. VibrationInfoFixedUpdate must run
 * before VibrationDeviceFixedUpdate, which only reads the fields the first writes. A level pause
 * in offline games clears all queues and stops rumble at once.
 */
using System.Collections;

using System.Collections.Generic;


using UnityEngine;
namespace Biped
{
    public class VibrationSystem : EntityLogicSystem
    {
        public override EntitySystemType GetEntitySystemType()
        {
            return EntitySystemType.EST_VibrationSystem;
        }

        public override void Tick(int tickID)
        {
            ECS.EntityComponentIterator entityInputDeviceIterator = ecs.GetComponentIterator(EntityComponentType.ECT_InputDevice);
            while (entityInputDeviceIterator.MoveNext())
            {
                EntityInputDevice entityInputDevice = entityInputDeviceIterator.Current as EntityInputDevice;
                // Unity's bool check skips missing or destroyed components.
                if (!entityInputDevice || !entityInputDevice.IsValid)
                {
                    continue;
                }
                InputVibration inputVibration = entityInputDevice.creature.vibration;
                VibrationInfoFixedUpdate(inputVibration);
                VibrationDeviceFixedUpdate(entityInputDevice, inputVibration);

            }
        }

        /// <summary>
        /// Collects indices of finished requests during the loop so removal happens after
        /// iteration.
        /// </summary>
        private Stack<int> clearStack = new Stack<int>();

        private void VibrationInfoFixedUpdate(InputVibration vibration)
        {
            // Output restarts at LOW priority and zero each tick, so a creature with no requests
            // ends with zero frames and its device is stopped.
            vibration.vibrationPriority = VibrationPriority.LOW;
            vibration.vibrationLeftMotorFrame = 0;
            vibration.vibrationLeftMotorIntensity = 0;
            vibration.vibrationRightMotorFrame = 0;
            vibration.vibrationRightMotorIntensity = 0;
            if (!Level.CurLevel.IsLevelComplete)
            {
                for (int i = 0; i < vibration.vibrationInfoList.Count; ++i)
                {
                    VibrationInfo vibrationInfo = vibration.vibrationInfoList[i];
                    // Counts drop before merging: a 5-frame request contributes 4, 3, 2, 1, then 0
                    // and is removed on the fifth tick, while a 1-frame request reaches 0 at once
                    // and never makes the device rumble alone.
                    vibrationInfo.leftMotorFrame = Mathf.Max(vibrationInfo.leftMotorFrame - 1, 0);
                    vibrationInfo.rightMotorFrame = Mathf.Max(vibrationInfo.rightMotorFrame - 1, 0);


                    // A higher priority replaces the whole output, an equal one takes the
                    // per-field maximum, a lower one is ignored; e.g. MEDIUM (10 frames, 0.5) then
                    // MEDIUM (3 frames, 0.9) gives 10 frames at 0.9.
                    if (vibrationInfo.priority > vibration.vibrationPriority)
                    {
                        vibration.vibrationPriority = vibrationInfo.priority;
                        vibration.vibrationLeftMotorFrame = vibrationInfo.leftMotorFrame;
                        vibration.vibrationLeftMotorIntensity = vibrationInfo.leftMotorIntensity;
                        vibration.vibrationRightMotorFrame = vibrationInfo.rightMotorFrame;
                        vibration.vibrationRightMotorIntensity = vibrationInfo.rightMotorIntensity;
                    }
                    else if (vibrationInfo.priority == vibration.vibrationPriority)
                    {
                        vibration.vibrationLeftMotorFrame = Mathf.Max(vibration.vibrationLeftMotorFrame, vibrationInfo.leftMotorFrame);
                        vibration.vibrationLeftMotorIntensity = Mathf.Max(vibration.vibrationLeftMotorIntensity, vibrationInfo.leftMotorIntensity);
                        vibration.vibrationRightMotorFrame = Mathf.Max(vibration.vibrationRightMotorFrame, vibrationInfo.rightMotorFrame);
                        vibration.vibrationRightMotorIntensity = Mathf.Max(vibration.vibrationRightMotorIntensity, vibrationInfo.rightMotorIntensity);
                    }

                    if (vibrationInfo.leftMotorFrame == 0 && vibrationInfo.rightMotorFrame == 0)
                    {
                        // Indices are pushed in ascending order and popped in descending order, so
                        // each RemoveAt leaves the lower pending indices valid.
                        clearStack.Push(i);
                    }
                }
                while(clearStack.Count>0)
                {
                    vibration.vibrationInfoList.RemoveAt(clearStack.Pop());
                }

            }
            else
            {
                // Once the level is complete, all requests are dropped and output stays zero.
                vibration.vibrationInfoList.Clear();
            }
        }

        private void VibrationDeviceFixedUpdate(EntityInputDevice device, InputVibration vibration)
        {
            // With vibration off in settings, neither Vibrate nor StopVibration is called and
            // vibrationActiveTag keeps its last value.
            if (!ArchiveManager.data.IsVibrationOn())
            {
                return;
            }
            // Any remaining frames on either motor send both intensities through the
            // fixed-duration Vibrate every tick; once both are zero, StopVibration is sent each
            // tick.
            if (Mathf.Max(vibration.vibrationLeftMotorFrame, vibration.vibrationRightMotorFrame) > 0)
            {
                vibration.vibrationActiveTag = true;
                device.Vibrate(vibration.vibrationLeftMotorIntensity, vibration.vibrationRightMotorIntensity);
            }
            else
            {
                vibration.vibrationActiveTag = false;
                device.StopVibration();
            }
        }

        public override void LevelPause(Level level)
        {
            // Networked games skip all of this, including the base handler.
            if (Game.isNetGame)
            {
                return;
            }
            base.LevelPause(level);

            ECS.EntityComponentIterator entityInputDeviceIterator = ecs.GetComponentIterator(EntityComponentType.ECT_InputDevice);
            while (entityInputDeviceIterator.MoveNext())
            {
                EntityInputDevice entityInputDevice = entityInputDeviceIterator.Current as EntityInputDevice;
                if (!entityInputDevice || !entityInputDevice.IsValid)
                {
                    continue;
                }
                // Queue and output are cleared directly instead of counting down, so rumble stops
                // as soon as the level pauses.
                InputVibration inputVibration = entityInputDevice.creature.vibration;
                inputVibration.vibrationInfoList.Clear();
                inputVibration.vibrationLeftMotorFrame = 0;
                inputVibration.vibrationLeftMotorIntensity = 0.0f;
                inputVibration.vibrationRightMotorFrame = 0;
                inputVibration.vibrationRightMotorIntensity = 0.0f;
                inputVibration.vibrationActiveTag = false;
                entityInputDevice.StopVibration();
            }
        }

        public override void LevelDestory(Level level)
        {
            base.LevelDestory(level);
        }
    }
}
