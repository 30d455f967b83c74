/*
 * Base for AI input units: holds the owning CreatureGoodInputAI, exposes its motion and attach
 * parts, and leaves Tick empty for subclasses to override.
 */
using UnityEngine;

namespace Biped {
    public abstract class CreatureGoodInputAIUnit {

        public abstract CreatureGoodInputAIUnitType type { get; }

        public CreatureGoodInputAI ai;

        public CreatureGoodMotion goodMotion => ai.goodMotion;

        public CreatureGoodAttach goodAttach => ai.goodAttach;

        public CreatureGoodInputAIUnit(CreatureGoodInputAI cGIAI) {
            ai = cGIAI;
        }

        public virtual void Tick() { }
    }
}
