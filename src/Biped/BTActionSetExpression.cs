/*
 * Behavior tree action that looks up the creature's expression component once at awake and applies
 * the chosen expression type on every start. It succeeds on its first update.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Biped
{
    [TaskCategory("Biped Action/NPC")]
    public class BTActionSetExpression : BTBipedNPCAction
    {
        /// <summary>
        /// Defaults to -1 and is passed unchanged to SetExpression together with the random and
        /// force flags.
        /// </summary>
        public float time = -1;
        protected CreatureExpression expression;
        public CreatureExpression.ExpressionType expressionType;
        public bool random = false;
        public bool forceChange = false;

        public override void OnAwake()
        {
            base.OnAwake();
            // The lookup is done once per task in OnAwake; if the component is absent, only an
            // error is logged.
            expression = creature.GetCreatureComponent(CreatureComponentType.CCT_Expression) as CreatureExpression;
            if (!expression)
            {
                Debug.LogError("Can't find component CreatureExpression on BT tree");
            }
        }
        public override void OnStart()
        {
            base.OnStart();
            expression.SetExpression(expressionType, time, random, forceChange);

        }
        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }

    }
}
