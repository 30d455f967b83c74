/*
 * Turns a moveable platform's direction and moving flag into tremble, emission colour and sound
 * cues. Each frame the tremble, emission and sound steps compare the platform with the values
 * RecordUpdate stored on the previous frame. RecordUpdate runs last, so every step sees the same
 * before-and-after pair. A missing component makes the matching step skip.
 */
using System;
using UnityEngine;

namespace Biped
{
    public class SymbolBlockEffect : AOIBehaviour
    {
        [Header("Sound")]
        public string activateSampleName = "Play_obj_SymbolMovingBlock_Circle";
        [NonSerialized]
        public string moveOutSampleName = "Play_obj_slotblock_moveout";
        [NonSerialized]
        public string moveInSampleName = "Play_obj_slotblock_movein";
        [NonSerialized]
        public string moveStopSampleName = "Play_obj_slotblock_move_stop";
        [NonSerialized]
        public Rigidbody rig;
        [NonSerialized]
        public MoveablePlatform movePlat;

        [NonSerialized]
        public SimpleDisplayColorTransition colorTransition;

        [NonSerialized]
        public SimpleDisplayEmissionColorTransition emissionColorTransition;

        public Color activeEmissionColor = new Color(1, 1, 1, 1);

        public Color deactiveEmissionColor = new Color(0, 0, 0, 1);

        [NonSerialized]
        public SimpleDisplayScaleTremble scaleTremble;


        /// <summary>
        /// Platform direction seen on the previous frame.
        /// </summary>
        [NonSerialized]
        public int symbolBlockMoveDirRecord;

        /// <summary>
        /// Platform moving flag seen on the previous frame.
        /// </summary>
        [NonSerialized]
        public bool symbolBlockMovePendingTagRecord;


        void Awake()
        {
            rig = GetComponentInChildren<Rigidbody>();
            movePlat = GetComponentInChildren<MoveablePlatform>();
            colorTransition = GetComponent<SimpleDisplayColorTransition>();
            emissionColorTransition = GetComponent<SimpleDisplayEmissionColorTransition>();
            scaleTremble = GetComponent<SimpleDisplayScaleTremble>();
        }

        void Update()
        {
            TrembleUpdate();
            EmissionUpdate();
            SoundUpdate();
            RecordUpdate();
        }

        /// <summary>
        /// Trembles once on each frame the direction changes to a positive value.
        /// </summary>
        void TrembleUpdate()
        {
            if (scaleTremble == null)
            {
                return;
            }
            if (!movePlat)
            {
                return;
            }
            if (this.symbolBlockMoveDirRecord == movePlat.moveDirection)
            {
                return;
            }
            if (movePlat.moveDirection > 0)
            {
                scaleTremble.Tremble();
            }
        }

        /// <summary>
        /// On a direction change, direction 1 sets the active emission colour and any other value
        /// sets the inactive one.
        /// </summary>
        void EmissionUpdate()
        {
            if (emissionColorTransition == null)
            {
                return;
            }
            if (!movePlat)
            {
                return;
            }
            if (this.symbolBlockMoveDirRecord == movePlat.moveDirection)
            {
                return;
            }
            if (movePlat.moveDirection == 1)
            {
                emissionColorTransition.SetEmissionColor(activeEmissionColor);
            }
            else
            {
                emissionColorTransition.SetEmissionColor(deactiveEmissionColor);
            }
        }

        /// <summary>
        /// Plays the activate sample when the direction changes to a positive value. When isMoving
        /// changes, it plays move-out for direction 1, move-in for any other direction, or the stop
        /// sample when movement ends. Both cues can fire in the same frame.
        /// </summary>
        void SoundUpdate()
        {
            if (!movePlat)
            {
                return;
            }
            if (this.symbolBlockMoveDirRecord == movePlat.moveDirection
                && movePlat.isMoving == this.symbolBlockMovePendingTagRecord)
            {
                return;
            }
            if (this.symbolBlockMoveDirRecord != movePlat.moveDirection)
            {
                if (movePlat.moveDirection > 0)
                {
                    SoundManager.Instance.PlaySoundEffect(this.activateSampleName, rig.gameObject);
                }
            }
            if (this.symbolBlockMovePendingTagRecord != movePlat.isMoving)
            {
                if (movePlat.isMoving)
                {
                    if (movePlat.moveDirection == 1)
                    {
                        SoundManager.GetInstance().PlaySoundEffect(moveOutSampleName, rig.gameObject);
                    }
                    else
                    {
                        SoundManager.GetInstance().PlaySoundEffect(moveInSampleName, rig.gameObject);
                    }
                }

                else
                {
                    SoundManager.GetInstance().PlaySoundEffect(moveStopSampleName, rig.gameObject);
                }
            }
        }

        /// <summary>
        /// Stores this frame's direction and moving flag for the next frame's comparisons, so it
        /// must stay after the other updates.
        /// </summary>
        void RecordUpdate()
        {
            if (movePlat != null)
            {
                this.symbolBlockMoveDirRecord = movePlat.moveDirection;
                this.symbolBlockMovePendingTagRecord = movePlat.isMoving;
            }
        }
    }
}
