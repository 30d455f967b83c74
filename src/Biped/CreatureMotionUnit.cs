/*
 * Base MonoBehaviour for motion units, whose Init, Process and OnValidate do nothing until a
 * subclass overrides them.
 */
using UnityEngine;

namespace Biped
{
    public class CreatureMotionUnit : MonoBehaviour{

        public virtual void Process(Creature creature, MotionMode motionMode) {

        }

        public virtual void Init(Creature creature) {

        }

        private void OnValidate() {

        }
    }
}
