/*
 * Behavior-tree action that points a CoinSprinkle at the creature above the player transform, but
 * only if that creature is in the global register's player list. OnStart caches the sprinkle, so
 * coinSprinkleTrans must hold its transform before the task starts.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

namespace Biped
{
    [TaskCategory("Biped Action/NPC")]
    public class BTActionSetCoinBelong : BTBipedNPCAction
    {
        public SharedTransform player;
        public SharedTransform coinSprinkleTrans;
        private CoinSprinkle coinSprinkle;
        public override void OnStart()
        {
            base.OnStart();
            coinSprinkle = coinSprinkleTrans.Value.GetComponent<CoinSprinkle>();
        }

        public override TaskStatus OnUpdate()
        {
            CreatureRegister register = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CreatureRegister) as CreatureRegister;
            if (register && register.players != null)
            {
                for (int i = 0; i < register.players.Count; i++)
                {
                    // Each registered player is compared by reference with the creature found on
                    // the player transform or one of its parents.
                    if(player.Value.GetComponentInParent<Creature>() == register.players[i])
                    {
                        coinSprinkle.spinkToIdx = player.Value.GetComponentInParent<Creature>().creatureIdx;
                    }    
                }
                // Success is returned whenever the register and its list exist, even when no
                // player matched and spinkToIdx was left as it was.
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
        public override void OnEnd()
        {
            base.OnEnd();
        }
    }
}
