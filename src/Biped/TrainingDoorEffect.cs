/*
 * Plays a door-opening sound once each time a child RotatablePlatform starts moving.
 */
using Biped;
using System;
using UnityEngine;

namespace Biped
{
    public class TrainingDoorEffect : AOIBehaviour
    {
        [NonSerialized]
        [Header("Open Sound")]
        public string openSoundSampleName = "Play_obj_door_map1_open";

        private bool prevStatus = false;

        void Awake()
        {

        }

        void Update()
        {
            this.SoundUpdate();
        }

        private void SoundUpdate()
        {
            RotatablePlatform platform = GetComponentInChildren<RotatablePlatform>();
            if (platform)
            {
                // Only the rising edge counts, because prevStatus holds the previous frame's
                // isMoving, so continued movement or stopping plays nothing. The platform is
                // looked up on every frame.
                if (this.prevStatus != platform.isMoving && platform.isMoving == true)
                {
                    SoundManager.Instance.PlaySoundEffect(this.openSoundSampleName, gameObject);
                }
                this.prevStatus = platform.isMoving;
            }
        }
    }
}
