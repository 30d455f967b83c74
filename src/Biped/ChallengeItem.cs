/*
 * Tracks the mistakes for one scored element of a challenge group. CalcChallengeScore turns score
 * minus mistake into points for the matching groupID. DeductScore and EarnScore change it only
 * while isOn is set.
 */
using UnityEngine;

namespace Biped
{
    public class ChallengeItem : EntityLogicComponent
    {
        public int groupID;
        public int score = 30;
        public int scoreUnit = 1;
        public bool gainOnDefault = true;


        [HideInInspector]
        public int mistake;
        [HideInInspector]
        public bool isOn;
        public override EntityComponentType ComponentType
        {
            get
            {
                return EntityComponentType.ECT_ChallengeItem;
            }
        }
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            ResetScore();
        }
        /// <summary>
        /// Starts at full points when gainOnDefault is set, and otherwise with every point lost,
        /// e.g. mistake 30 for score 30.
        /// </summary>
        public void ResetScore()
        {
            mistake = gainOnDefault ? 0 : score;
        }

        public void DeductScore()
        {
            if (isOn)
                mistake += scoreUnit;
        }

        public void EarnScore()
        {
            if (isOn)
                mistake -= scoreUnit;
        }

        
       
        
    }
}
