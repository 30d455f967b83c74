/*
 * Plays the bridge fall sound on the child rigidbody in any frame where the child
 * RotatablePlatform's moveDirection differs from the value seen in the previous frame, then stores
 * the new value. SoundUpdate must run before RecordUpdate, or the change would be recorded before
 * it is compared. Awake seeds the record, so no sound plays for the starting direction.
 */
using System;
using UnityEngine;

namespace Biped
{
    public class BridgeEffect : MonoBehaviour
    {
        [NonSerialized]
        public RotatablePlatform move;
        [NonSerialized]
        public Rigidbody rig;

        [Header("Sound")]
        [NonSerialized]
        public string fallSampleName = "Play_obj_bridgeboard_x3_bumpdown";
        [NonSerialized]
        public int moveDirectionRecord = -1;

        void Awake()
        {
            rig = GetComponentInChildren<Rigidbody>();
            move = GetComponentInChildren<RotatablePlatform>();

            moveDirectionRecord = move.moveDirection;
        }

        void Update()
        {
            SoundUpdate();
            RecordUpdate();
        }

        void SoundUpdate()
        {
            if(moveDirectionRecord != move.moveDirection)
            {
                MonoSingleton<SoundManager>.Instance.PlaySoundEffect(fallSampleName, rig.gameObject);
            }
                
        }

        void RecordUpdate()
        {
            if (moveDirectionRecord != move.moveDirection)
                moveDirectionRecord = move.moveDirection;
        }
    }
}
