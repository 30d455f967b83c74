/*
 * Behavior-tree conditionals that measure some game state and report Success or Failure.
 * BTBipedCondition caches the Creature and CreatureGoodInputAI on the tree's own object in
 * OnAwake. It also supplies CompareValue, which most subclasses use to test a measured number
 * against an inspector threshold with a BipedCompareTag. BTCreatureCondition redirects those
 * cached components to the object held by creatureTrans. The switch, countdown and tape checks
 * resolve their component from a shared transform in OnAwake, so that transform must be assigned
 * before the tree awakes; the creature-count check resolves its component in OnStart instead.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

namespace Biped
{
    public class BTBipedCondition : Conditional
    {
        protected Creature creature;
        protected CreatureGoodInputAI creatureGoodInputAI;

        public override void OnAwake()
        {
            base.OnAwake();
            // Either field is left null when the tree's own object lacks that component.
            creature = gameObject.GetComponent<Creature>();
            creatureGoodInputAI = gameObject.GetComponent<CreatureGoodInputAI>();
        }

        /// <summary>
        /// valueA is the left operand, so GreatThan with 5 and 3 gives Success and with 3 and 5
        /// gives Failure. A tag that the switch does not handle leaves isSatisfied false and yields
        /// Failure. Equal uses exact float equality.
        /// </summary>
        public TaskStatus CompareValue(float valueA, float valueB, BipedCompareTag tag)
        {
            bool isSatisfied = false;
            switch (tag)
            {
                case BipedCompareTag.GreatThan:
                    isSatisfied = valueA > valueB;
                    break;
                case BipedCompareTag.GreatEqualThan:
                    isSatisfied = valueA >= valueB;
                    break;
                case BipedCompareTag.LessThan:
                    isSatisfied = valueA < valueB;
                    break;
                case BipedCompareTag.LessEqualThan:
                    isSatisfied = valueA <= valueB;
                    break;
                case BipedCompareTag.Equal:
                    isSatisfied = valueA == valueB;
                    break;
            }
            if (isSatisfied)
                return TaskStatus.Success;
            else
                return TaskStatus.Failure;
        }

        /// <summary>
        /// Both ints are widened to float and the float comparison is reused. Ints beyond 2^24 can
        /// round in that conversion, so two distinct large values may compare as equal.
        /// </summary>
        public TaskStatus CompareValue(int valueA, int valueB, BipedCompareTag tag)
        {
            return CompareValue((float)valueA, (float)valueB, tag);
        }
    }

    [TaskCategory("Biped Condition/IsSaveLoad")]
    public class BTConditonIsSaveLoad : BTBipedCondition
    {
        /// <summary>
        /// Succeeds when either SaveLoadSystem index is above zero; Failure results only when both
        /// are zero or negative.
        /// </summary>
        public override TaskStatus OnUpdate()
        {
            if (SaveLoadSystem.loadIndex > 0 || SaveLoadSystem.TargetLoadIndx > 0)
            {
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }

    public class BTCreatureCondition : BTBipedCondition
    {
        public SharedTransform creatureTrans;
        /// <summary>
        /// The base OnAwake first caches components from the tree's own object. If creatureTrans
        /// holds a transform, both fields are replaced with that object's components; otherwise the
        /// own-object ones stay. The swap happens only here, so a creatureTrans value assigned
        /// after awake is not picked up.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            if(creatureTrans.Value != null)
            {
                creature = creatureTrans.Value.gameObject.GetComponent<Creature>();
                creatureGoodInputAI = creatureTrans.Value.gameObject.GetComponent<CreatureGoodInputAI>();
            }    
        }
    }


    [TaskCategory("Biped Condition/NPC")]
    public class CompareCreatureAttachMaterial : BTBipedCondition
    {

        /// <summary>
        /// Direct scene reference rather than a shared variable, so it is set on the task itself.
        /// </summary>
        public CreatureAttachMaterial targetMat;

        public override void OnStart()
        {
            base.OnStart();
            if (!targetMat)
            {
                UnityEngine.Debug.LogError("IsHorizontalDistanceLessThan's targetLocator is null");
            }
        }

        public override TaskStatus OnUpdate()
        {
            // Succeeds once the material's limb list holds at least one entry; an empty list gives
            // Failure.
            if (targetMat.limbList.Count < 1)
            {
                return TaskStatus.Failure;
            }
            return TaskStatus.Success;
        }
    }

    [TaskCategory("Biped Condition/Creature")]
    public class CompareCreatureCount : BTBipedCondition
    {
        public SharedTransform creatureCount;
        public BipedCompareTag compareTag;
        public int compareWith;

        private CreatureCountChecker creatureCountChecker;

        public override void OnStart()
        {
            base.OnStart();
            // The checker is looked up every time the task starts, not once at awake. A missing
            // component is only logged.
            creatureCountChecker = creatureCount.Value.GetComponent<CreatureCountChecker>();
            if (!creatureCountChecker)
            {
                UnityEngine.Debug.LogError("CompareCreatureCount's creatureCount is null");
            }
        }

        public override TaskStatus OnUpdate()
        {
            // Example: with 3 creatures counted, compareWith 2 and GreatThan, CompareValue(3, 2)
            // returns Success.
            int valueA = creatureCountChecker.creatureCount;

            return CompareValue(valueA, compareWith, compareTag);
        }
    }

    [TaskCategory("Biped Condition/Switch")]
    public class CompareCreatureLimbTriggerSwitchStatus : BTBipedCondition
    {
        public SharedTransform switchTrans;
        public bool compareWith = true;
        public StatusCheckType checkType;
        private CreatureLimbTriggerSwitch switcher;

        public override void OnAwake()
        {
            base.OnAwake();
            // The switch is resolved once, here, so switchTrans must hold its transform before the
            // tree awakes.
            switcher = switchTrans.Value.GetComponent<CreatureLimbTriggerSwitch>();

        }
        public override void OnStart()
        {
            base.OnStart();

        }

        public override TaskStatus OnUpdate()
        {
            // checkType picks which flag is matched against compareWith: the switch's on state, or
            // whether it has triggered.
            if (checkType == StatusCheckType.isOn)
            {
                if (switcher.IsOn != compareWith)
                    return TaskStatus.Failure;
                return TaskStatus.Success;
            }
            if (checkType == StatusCheckType.hasTriggered)
            {
                if (switcher.hasTriggered != compareWith)
                    return TaskStatus.Failure;
                return TaskStatus.Success;
            }
            // Reached only for a check type other than isOn and hasTriggered.
            return TaskStatus.Failure;
        }
    }


    [TaskCategory("Biped Condition/Switch")]
    public class CompareEventSwtichStatus : BTBipedCondition
    {
        public SharedTransform switchTrans;
        public bool compareWith = true;
        private EventSwitch switcher;

        public override void OnAwake()
        {
            base.OnAwake();
            switcher = switchTrans.Value.GetComponent<EventSwitch>();

        }
        public override void OnStart()
        {
            base.OnStart();

        }

        public override TaskStatus OnUpdate()
        {
            // Success when the on state equals compareWith, so setting compareWith to false tests
            // that the switch is off.
            if (switcher.IsOn != compareWith)
                return TaskStatus.Failure;
            return TaskStatus.Success;
        }
    }

    [TaskCategory("Biped Condition/NPC")]
    public class CompareHorizontalDistance : BTCreatureCondition
    {
        public SharedTransform targetLocator;
        public float compareWith;
        public BipedCompareTag compareTag;

        public override void OnStart()
        {
            base.OnStart();
            // Only the shared variable object is tested here; its Value is first read in OnUpdate.
            if (targetLocator == null)
            {
                UnityEngine.Debug.LogError("IsHorizontalDistanceLessThan's targetLocator is null");
            }
        }

        public override TaskStatus OnUpdate()
        {
            // Measures from the creature's core part.
            float valueA = creature.GetHorizontalDistance(Creature.ID_CORE, targetLocator.Value.position);

            // Example: a horizontal distance of 4.2 with compareWith 5 and LessThan gives Success.
            // creature here may come from creatureTrans rather than the tree's own object.
            return CompareValue(valueA, compareWith, compareTag);
        }
    }

    [TaskCategory("Biped Condition/Step")]
    public class CompareStepCountDown : BTBipedCondition
    {
        public SharedTransform countdownTrans;
        public int compareWith;
        public BipedCompareTag compareTag;

        private StepCountDown countdown;

        public override void OnAwake()
        {
            base.OnAwake();
            countdown = countdownTrans.Value.GetComponent<StepCountDown>();

        }
        public override void OnStart()
        {
            base.OnStart();

        }

        public override TaskStatus OnUpdate()
        {
            // Compares the countdown's current step; for example, step 0 with compareWith 0 and
            // Equal succeeds.
            return CompareValue(countdown.step, compareWith, compareTag);
        }
    }

    [TaskCategory("Biped Condition/Tape")]
    public class CompareTapeCount : BTBipedCondition
    {
        public SharedTransform tapeCollection;
        public int compareWith;
        public BipedCompareTag compareTag;
        /// <summary>
        /// Selects what is counted. A value of 1 counts tapes whose breakTriggerIdx is positive, 0
        /// counts tapes whose breakTriggerIdx is zero, and any other value counts nothing.
        /// </summary>
        public int countOnBreaked = 1;

        private System.Collections.Generic.List<GoodTape> tapes;

        public override void OnAwake()
        {
            base.OnAwake();
            // Only GoodTape components that are active at awake time, on the collection or below
            // it, are gathered; tapes added later are not counted.
            tapes = new System.Collections.Generic.List<GoodTape>(tapeCollection.Value.GetComponentsInChildren<GoodTape>());
        }
        public override void OnStart()
        {
            base.OnStart();

        }

        public override TaskStatus OnUpdate()
        {
            // Example: for tapes with breakTriggerIdx 2, 0 and 5, value becomes 2 with
            // countOnBreaked 1 and 1 with countOnBreaked 0. A negative index is never counted.
            int value = 0;
            for (int i = 0; i < tapes.Count; i++)
            {
                if (tapes[i].breakTriggerIdx > 0 && countOnBreaked == 1)
                {
                    value++;
                }
                if (tapes[i].breakTriggerIdx == 0 && countOnBreaked == 0)
                {
                    value++;
                }
            }

            return CompareValue(value, compareWith, compareTag);
        }
    }

    [TaskCategory("Biped Condition/Switch")]
    public class CompareToggleSwitchStatus : BTBipedCondition
    {
        public SharedTransform switchTrans;
        public bool compareWith = true;
        private ToggleSwitch switcher;

        public override void OnAwake()
        {
            base.OnAwake();
            // Resolved once at awake, like the other switch checks.
            switcher = switchTrans.Value.GetComponent<ToggleSwitch>();

        }
        public override void OnStart()
        {
            base.OnStart();

        }

        public override TaskStatus OnUpdate()
        {
            // Success only when the toggle's on state matches compareWith.
            if (switcher.IsOn != compareWith)
                return TaskStatus.Failure;
            return TaskStatus.Success;
        }
    }

    [TaskCategory("Biped Condition/Switch")]
    public class CompareTriggerSwitchStatus : BTBipedCondition
    {
        public SharedTransform switchTrans;
        public bool compareWith = true;
        private TriggerSwitch switcher;

        public override void OnAwake()
        {
            base.OnAwake();
            // Resolved once at awake, so switchTrans must be set before the tree starts.
            switcher = switchTrans.Value.GetComponent<TriggerSwitch>();

        }
        public override void OnStart()
        {
            base.OnStart();

        }

        public override TaskStatus OnUpdate()
        {
            if (switcher.IsOn != compareWith)
                return TaskStatus.Failure;
            return TaskStatus.Success;
        }
    }

    [TaskCategory("Biped Condition/NPC")]
    public class CompareVerticalDistance : BTCreatureCondition
    {
        public SharedTransform targetLocator;
        public float compareWith;
        public BipedCompareTag compareTag;

        public override void OnStart()
        {
            base.OnStart();
            if (targetLocator == null)
            {
                UnityEngine.Debug.LogError("CompareVerticalDistance's targetLocator is null");
            }
        }

        public override TaskStatus OnUpdate()
        {
            // As in the horizontal check, the measurement starts at the creature's core part and
            // ends at the target's position.
            float valueA = creature.GetUnsignedVerticalGap(Creature.ID_CORE, targetLocator.Value.position);

            return CompareValue(valueA, compareWith, compareTag);
        }
    }

    [TaskCategory("Biped Condition/NPC")]
    public class CompareWalkUnitLimb : BTCreatureCondition
    {
        /// <summary>
        /// Private and never reassigned, so this check always tests equality.
        /// </summary>
        BipedCompareTag compareTag = BipedCompareTag.Equal;
        public int compareWith;

        public override void OnStart()
        {
            base.OnStart();
        }

        public override TaskStatus OnUpdate()
        {
            // Reads the limb index stored on the input AI's walk unit. The input AI comes from
            // creatureTrans when that is set, and from the tree's own object otherwise.
            return CompareValue(creatureGoodInputAI.walkToUnit.limbIndexRuntime, compareWith, compareTag);
        }
    }
}
