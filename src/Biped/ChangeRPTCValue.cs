/*
 * Ramps a named sound RTPC between its minimum and maximum over a fixed number of frames;
 * ChangeToMax or ChangeToMin starts a ramp, and Update advances it once per frame while a
 * direction is set.
 */
using UnityEngine;

namespace Biped
{
    public class ChangeRPTCValue : MonoBehaviour
    {
        public string rtpcName = "";
        public float maxRtpcValue = 100; //最大値
        public float minRptcValue = 0; //最小値
        /// <summary>
        /// Number of frames a full ramp takes.
        /// </summary>
        public int lerpFrame = 30;

        float value = 0f; //初期値
        int lerpDirection = 0; //Lerp方向
        float targetValue = 0; //Lerp目標値
        int frame = 0; //Lerp開始してからのフレーム

        //最大
        public void ChangeToMax()
        {
            //Lerp目標値
            targetValue = maxRtpcValue;
            //Lerp方向
            lerpDirection = 1;
            //フレームを初期化
            frame = 0;
        }

        //最小
        public void ChangeToMin()
        {
            //Lerp目標値
            targetValue = minRptcValue;
            //Lerp方向
            lerpDirection = -1;
            //フレームを初期化
            frame = 0;
        }

        void Update()
        {
            //Lerp方向が0か
            if(lerpDirection != 0)
            {
                //Lerp開始フレーム
                frame++;
                //Lerpによる値の指定
                float valueRatio = Mathf.Clamp01((float)frame / lerpFrame);
                // Each ramp covers the full range from the opposite end, not from the last value
                // sent; e.g. lerpFrame 30 at frame 15 sends 50 while rising from 0 to 100.
                float lerpValue = lerpDirection > 0
                    ? minRptcValue + valueRatio * 1 * (maxRtpcValue - minRptcValue)
                    : maxRtpcValue - valueRatio * (maxRtpcValue - minRptcValue);
                //RTPCにLerp値を送る
                MonoSingleton<SoundManager>.GetInstance().SetSoundRTPC(rtpcName, lerpValue);
                
                //フレーム数を超えたか
                if(frame == lerpFrame)
                {
                    //Lerp方向を初期化
                    lerpDirection = 0;
                }
            }
        }
    }
}
