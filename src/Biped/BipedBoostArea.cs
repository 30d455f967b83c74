/*
 * Holds tuning data for boost areas: acceleration force, horizontal speed caps for the
 * acceleration and deceleration cases, impulse scaling and controller vibration settings.
 * BoostArea is an Area of type BOOST carrying left/right flags, foot requirements and one
 * PanelBoostData.
 */
using System;
using UnityEngine;

namespace Biped
{
    [Serializable]
    public class PanelBoostData
    {
        public float accForce = 60f;
        public float accMaxVelHOverrideValue = 36f;
        public float decMaxVelHOverrideValue = 18f;
        public float accDecMaxVelHOverrideValue = 24f;

        public float impulseBase                    = 0f;
        public float impulseSpeedRatio              = 0.5f;
        public float vibrationDecIntensity          = 0.5f;
        /// <summary>
        /// Frame fields are integer frame counts, each paired with the intensity field before it.
        /// </summary>
        public int   vibrationDecFrame              = 3;
        public float vibrationAccIntensity          = 0.5f;
        public int   vibrationAccFrame              = 3;
        public float vibrationDecAccIntensity       = 0.5f;
        public int   vibrationDecAccFrame           = 3;
        public float vibrationSpeedMin              = 0f;
        public float vibrationSpeedMax              = 40f;
        public float vibrationImpulseIntensityMin   = 0f;
        public float vibrationImpulseIntensityMax   = 1f;
        public int   vibrationImpulseFrame          = 12;

        /// <summary>
        /// The result is a fresh instance holding the default field values above, such as accForce
        /// 60.
        /// </summary>
        public static PanelBoostData Avg(PanelBoostData d1, PanelBoostData d2)
        {
            return new PanelBoostData();
        }
    }

    public class BoostArea : Area
    {
        public override AreaType areaType { get { return AreaType.BOOST; } }
        public bool left = false;
        public bool right = false;
        public bool needFootOnGround = true;
        public bool needFootMove = true;
        public PanelBoostData BoostData;
    }
}
