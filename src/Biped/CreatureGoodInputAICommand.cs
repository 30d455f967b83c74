/*
 * Abstract base for commands run by a CreatureGoodInputAI. Each command holds its owner and
 * forwards goodMotion and goodAttach from it. Subclasses report the command's type and completion
 * flag, and may override the empty Load and Tick hooks.
 */
using UnityEngine;


namespace Biped
{
    public abstract class CreatureGoodInputAICommand
    {
        public CreatureGoodInputAI ai;

        abstract public CreatureGoodInputAICommandType type
        {
            get;
        }
        abstract public bool completeTag
        {
            get;
        }

        public CreatureGoodMotion goodMotion {
            get
            {
                return ai.goodMotion;
            }
        }

        public CreatureGoodAttach goodAttach
        {
            get
            {
                return ai.goodAttach;
            }
        }

        public CreatureGoodInputAICommand(CreatureGoodInputAI cGIAI)
        {
            ai = cGIAI;
        }

        virtual public void Load() { }
        virtual public void Tick() { }
    }
}
