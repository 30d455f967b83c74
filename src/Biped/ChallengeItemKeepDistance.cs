/*
 * Deducts points while the first two registered players are not about equally far from a center
 * point, checked every checkFrameRate ticks while isOn.
 */
using UnityEngine;

namespace Biped
{
    public class ChallengeItemKeepDistance : ChallengeItem
    {
        public int checkFrameRate = 30;
        public Transform center;
        public float threshold = 1f;

        public override void Tick(int tickID)
        {
            base.Tick(tickID);
            // With the default 30, this runs on ticks 0, 30, 60 and so on.
            if(isOn && tickID % checkFrameRate == 0)
            {
                CheckDistance();
            }
        }

        void CheckDistance()
        {
            CreatureRegister register = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CreatureRegister) as CreatureRegister;
            if(register && register.players != null && register.players.Count > 1)
            {
                float p1Dist = Vector3.Distance(register.players[0].core.corePart.transform.position, center.position);
                float p2Dist = Vector3.Distance(register.players[1].core.corePart.transform.position, center.position);
                // E.g. distances of 3.5 and 2.0 units differ by 1.5, which is above the threshold
                // of 1, so scoreUnit is deducted.
                if(Mathf.Abs(p1Dist - p2Dist) > threshold)
                {
                    DeductScore();
                }
            }
            
        }
    }
}
