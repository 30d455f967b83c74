/*
 * Plays a swing sound once each time the child SimpleMoveObject, while in segment
 * swingSoundSegmentIndex, reaches frame swingSoundSegmentFrame in its current direction of travel.
 * swingSoundResetTag arms the sound, and playing it disarms it. It is re-armed only when the mover
 * is again short of that frame in its direction, so it plays at most once per crossing.
 */
using System;
using UnityEngine;

namespace Biped
{
    public class ColorPlatformSwingEffect : MonoBehaviour
    {
        //-- sound
        [Header("Swing Sound")]
        public string swingSound = "Play_obj_swing_board";
        [NonSerialized]public int swingSoundSegmentIndex = 1;
        [NonSerialized]public int swingSoundSegmentFrame = 90;
        [NonSerialized]public bool swingSoundResetTag = true;

        //-- temp variable
        [NonSerialized]public SimpleMoveObject move = null;

        //-- init logic component
        private void Awake()
        {
            move = GetComponentInChildren<SimpleMoveObject>();
        }

        //-- frame update
        private void Update()
        {
            SoundUpdate();
        }

        //-- logic update
        private void SoundUpdate()
        {
            if(!move)
            {
                return;
            }
            if(!swingSoundResetTag)
            {
                if(move.moveCurrentSegmentIndex == swingSoundSegmentIndex)
                {
                    // The product is negative while the frame is not yet reached. With direction 1
                    // at frame 80, 1*(80-90) = -10, and with direction -1 at frame 100,
                    // -1*(100-90) = -10. Zero or above means reached or passed.
                    if(move.moveCurrentDirection*(move.moveCurrentFrame-swingSoundSegmentFrame) < 0)
                    {
                        swingSoundResetTag = true;
                    }
                }
            }
            else
            {
                if(move.moveCurrentSegmentIndex == swingSoundSegmentIndex)
                {
                    if(move.moveCurrentDirection*(move.moveCurrentFrame-swingSoundSegmentFrame) >= 0)
                    {
                        MonoSingleton<SoundManager>.Instance.PlaySoundEffect(swingSound,gameObject);
                        swingSoundResetTag = false;
                    }                    
                }
            }
        }

    }
}
