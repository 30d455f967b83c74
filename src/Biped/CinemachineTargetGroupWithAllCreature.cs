/*
 * Cinemachine target group that rebuilds its members from the level's living players on every
 * UpdateTransform. Each living player contributes the transform and radius of its motion bound
 * sphere. Members seen before get their weight and radius refreshed, new ones are added, and
 * members no longer present are removed. The group's position and rotation are then computed from
 * the chosen modes. When aoiActive is false, membership and transform are left unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;

namespace Biped
{
    public class CinemachineTargetGroupWithAllCreature : CinemachineTargetGroup
    {
        public float creatureWeight;
        public float creatureRadius;

        public float softZone;

        /// <summary>
        /// Transforms taken in the previous rebuild, used as the baseline for the next diff.
        /// </summary>
        private List<Transform> creatureTargets;
        /// <summary>
        /// Scratch lists that are cleared and refilled on each rebuild.
        /// </summary>
        private List<CinemachineTargetGroup.Target> creatureAdded = new List<CinemachineTargetGroup.Target>();
        private List<Transform> creatureRemoved = new List<Transform>();

        public void Awake()
        {
            creatureTargets = new List<Transform>();
            // Any positive weight is forced to 1, while zero or negative weights are kept as set.
            if (creatureWeight > 0)
            {
                creatureWeight = 1;
            }
        }

        public virtual void AddCreaturesInLevel()
        {
            ECS ecs = ECS.Current;
            if (ecs == null)
            {
                return;
            }
            CreatureRegister levelRegister;
            levelRegister = ecs.GetGlobalComponent(GlobalComponentType.GCT_CreatureRegister) as CreatureRegister;
            if (levelRegister)
            {
                // 所有运动体
                creatureRemoved.Clear();
                creatureAdded.Clear();
                // Everything from the last rebuild starts as a removal candidate; players found
                // again are taken back out below.
                creatureRemoved.AddRange(creatureTargets);
                creatureTargets.Clear();

                for (int ii = 0; ii < levelRegister.players.Count; ii++)
                {
                    Creature _creature = levelRegister.players[ii];
                    if (_creature.creatureStatus.isAlive)
                    {
                        Transform targetTransform = null;
                        float targetCreatureRadius = 0;
                        Creature.GetMotionBoundSphere(_creature, ref targetTransform, ref targetCreatureRadius);
                        creatureTargets.Add(targetTransform);

                        // Remove returns true when the transform was already a member, so only its
                        // weight and radius are refreshed. For example, if last frame had {A, B}
                        // and now {B, C} are alive, then B is refreshed, C is added and A is
                        // removed. Dead players are never re-added, so they fall into the removal
                        // set.
                        if (creatureRemoved.Remove(targetTransform))
                        {
                            RefleshTarget(targetTransform, creatureWeight, targetCreatureRadius);
                        }
                        else
                        {
                            Target newBound;
                            newBound = new Target();
                            newBound.radius = targetCreatureRadius;
                            newBound.weight = creatureWeight;
                            newBound.target = targetTransform;
                            creatureAdded.Add(newBound);
                        }
                    }
                }
                // 集合的合并与排除
                foreach (var ee in creatureRemoved)
                {
                    RemoveTarget(ee);
                }
                foreach (var ee in creatureAdded)
                {
                    AddTarget(ee);
                }
            }
        }

        public override void UpdateTransform()
        {
            if (!aoiActive)
                return;
            AddCreaturesInLevel();
            // With no members left, the group keeps its last position and rotation.
            if (IsEmpty)
            {
                return;
            }

            // Position
            switch (m_PositionMode)
            {

                case PositionMode.GroupCenter:
                    // Uses the bounding-box centre only when this class has found creatures;
                    // otherwise the position stays put.
                    transform.position = (creatureTargets.Count > 0) ? BoundingBox.center : transform.position;
                    break;
                case PositionMode.GroupAverage:
                    float radius;
                    transform.position = CalculateAveragePosition(out radius, softZone);
                    break;
            }

            // Orientation
            switch (m_RotationMode)
            {
                case RotationMode.GroupAverage:
                    transform.rotation = CalculateAverageOrientation();
                    break;
            }
        }
    }
}
