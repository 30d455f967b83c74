/*
 * Holds one creature's queued vibration requests and the merged motor output computed from them.
 * Vibrate fills an entry from an 8-slot SequenceBuffer and appends it to vibrationInfoList, which
 * the vibration system counts down, merges into the output fields and prunes each tick.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
namespace Biped
{
    public class InputVibration : EntityComponent
    {
        public override EntityComponentType ComponentType { get { return EntityComponentType.ECT_InputVibration; } }

        public Creature creature;

        /// <summary>
        /// Merged output written by the vibration system each tick, not by this component.
        /// </summary>
        [NonSerialized]
        public bool vibrationActiveTag;
        [NonSerialized]
        public VibrationPriority vibrationPriority;
        [NonSerialized]
        public int vibrationLeftMotorFrame;
        [NonSerialized]
        public float vibrationLeftMotorIntensity;
        [NonSerialized]
        public int vibrationRightMotorFrame;
        [NonSerialized]
        public float vibrationRightMotorIntensity;
        [NonSerialized]
        public bool vibrationEnabledTag = true;


        [NonSerialized]
        public List<VibrationInfo> vibrationInfoList = new List<VibrationInfo>();

        /// <summary>
        /// Awake fills every slot with an instance, which Vibrate then reuses through Next.
        /// </summary>
        public SequenceBuffer<VibrationInfo> poolv = new SequenceBuffer<VibrationInfo>(8);

        public void Awake()
        {
            for(int i = 0; i < poolv.m_entries.Length; i++)
            {
                poolv.m_entries[i] = new VibrationInfo();
            }
            creature = GetComponent<Creature>();
        }

        public void Vibrate(int motorFrame, float motorIntensity, VibrationPriority priority = VibrationPriority.MEDIUM)
        {
            // Requests are ignored while no save data is loaded.
            if (ArchiveManager.data == null)
            {
                return;
            }
            // At most 8 requests are queued, matching the pool size; further requests are dropped
            // until finished ones are removed.
            if (vibrationInfoList.Count < 8)
            {
                // This overload gives both motors the same duration and intensity.
                VibrationInfo nextv = poolv.Next();
                nextv.leftMotorFrame = motorFrame;
                nextv.leftMotorIntensity = motorIntensity;
                nextv.rightMotorFrame = motorFrame;
                nextv.rightMotorIntensity = motorIntensity;
                nextv.priority = priority;
                nextv.poolTag = false;
                vibrationInfoList.Add(nextv);
            }
        }

        public void Vibrate(int leftMotorFrame, float leftMotorIntensity, int rightMotorFrame, float rightMotorIntensity, VibrationPriority priority = VibrationPriority.MEDIUM)
        {
            if (ArchiveManager.data == null)
            {
                return;
            }
            if (vibrationInfoList.Count < 8)
            {
                VibrationInfo nextv = poolv.Next();
                nextv.leftMotorFrame = leftMotorFrame;
                nextv.leftMotorIntensity = leftMotorIntensity;
                nextv.rightMotorFrame = rightMotorFrame;
                nextv.rightMotorIntensity = rightMotorIntensity;
                nextv.priority = priority;
                nextv.poolTag = false;
                vibrationInfoList.Add(nextv);
            }

        }
    }
}
