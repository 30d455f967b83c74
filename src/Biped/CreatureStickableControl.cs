/*
 * On every tick, turns each limb's stickee off while that limb's stick input is active and back on
 * when it is released. As a result, a limb cannot be stuck to while its stick input is held.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureStickableControl : CreatureComponent
    {
        public override CreatureComponentType ComponentType
        {
            get { return CreatureComponentType.CCT_StickableControl; }
        }

        public override void Tick(int tickID)
        {
            bool b_m_LeftStickable = creature.leftLimb.input.info.StickIsActive;
            bool b_m_RightStickable = creature.rightLimb.input.info.StickIsActive;
            for (int _i = 0; _i < creature.limbs.Length; ++_i)
            {
                //<----- Logic start
                
                if(creature.limbs[_i].input.info.StickIsActive)
                {
                    creature.limbs[_i].stickable.EnableStickee(false);
                }
                else
                {
                    creature.limbs[_i].stickable.EnableStickee(true);
                }
                //<----- Logic end
            }
        }
        
    }
}
