/*
 * Drives a CreatureAI through a CreatureBehaviorPath. On the first Tick after start or respawn, it
 * places a cart at the path start, moves the creature just above it and starts atom move 0. Each
 * later Tick first counts down the current move's duration. After that, a path with two or more
 * waypoints is followed by applying the move's next-move settings and walking the creature toward
 * the cart. The cart advances by speed only while the creature is within detectRange of it, and
 * passing a new waypoint starts that waypoint's atom move. With fewer than two waypoints, the atom
 * moves simply cycle in order.
 */
using Cinemachine;
using UnityEngine;
namespace Biped
{
    public class CreaturePathAI : CreatureComponent
    {
        public CreatureAI creatureAI;
        public CreatureBehaviorPath path;
        /// <summary>
        /// Distance the cart advances per tick, in path distance units.
        /// </summary>
        public float speed;
        /// <summary>
        /// How close the creature must get to the cart before the cart moves on.
        /// </summary>
        public float detectRange;
        [ReadOnly]
        public float pathPosition;
        private bool init = false;
        /// <summary>
        /// Index of the waypoint whose atom move is running; it also picks the world point
        /// CurrentTarget returns.
        /// </summary>
        private int lastWayPoint = 0;
        [PositionHandleAttribute(Space.World, false)]
        public Vector3 targetPos;
        /// <summary>
        /// GetAtomMove returns the struct by value, so counting down this copy's durationTime
        /// leaves the path's array unchanged.
        /// </summary>
        public CreatureAtomMove currentAtomMove;

        /// <summary>
        /// True with at least one waypoint; HavePath needs two, enough to walk between.
        /// </summary>
        public bool HaveWayPoint {
            get
            {
                return path.m_Waypoints.Length != 0;
            }
        }

        public bool HavePath
        {
            get
            {
                return path.m_Waypoints.Length >= 2;
            }
        }
        public override CreatureComponentType ComponentType
        {
            get { return CreatureComponentType.CCT_PathAI; }
        }
        public void Awake()
        {
            creatureAI = GetComponent<CreatureAI>();
        }

        public override void Tick(int tickID)
        {
            if (!init)
            {
                if (HaveWayPoint)
                {
                    // The cart starts at distance 0, and the creature is moved one unit above that
                    // point with identity rotation.
                    SetCartPosition(0f);
                    creature.MoveToPosition(targetPos + Vector3.up, Quaternion.identity);
                }
                lastWayPoint = 0;
                currentAtomMove = path.GetAtomMove(lastWayPoint);
                DoAtomMove(currentAtomMove);
                init = true;
            }

            // The duration counts down by a fixed 1/60 per tick. A duration of 2 holds the move
            // for about 120 ticks before any path logic runs.
            if (currentAtomMove.durationTime > 0f)
            {
                currentAtomMove.durationTime -= TimeUtil.ONE_DIVIDED_BY_SIXTY;
                return;
            }
            if (!HavePath)
            {
                // Without a walkable path, the atom moves cycle in order and wrap to 0 after the
                // last.
                lastWayPoint = (lastWayPoint + 1) % path.atomMoves.Length;
                currentAtomMove = path.GetAtomMove(lastWayPoint);
                DoAtomMove(currentAtomMove);
                return;
            }
            // On a path that is not looped, following stops once the cart reaches the path's full
            // length, and the creature keeps its last mode.
            if (path.Looped || pathPosition < path.MaxUnit(CinemachinePathBase.PositionUnits.Distance))
            {
                // Next-move settings are reapplied every tick while following. MoveToTarget then
                // replaces the atom move's mode with AMT_MOVE.
                creatureAI.InputIntensity = currentAtomMove.nextMoveIntensity;
                creatureAI.PaceTime = currentAtomMove.nextMovePaceTime;
                creatureAI.paceSegmentCount = currentAtomMove.nextMovePaceSegmentCount;
                creatureAI.paceWidth = currentAtomMove.nextMovePaceWidth;
                // MoveToTarget returns false only when the creature is already within detectRange
                // of the cart, so the cart advances only once the creature has caught up.
                if (!creatureAI.MoveToTarget(targetPos, detectRange, creatureAI.InputIntensity))
                {
                    SetCartPosition(pathPosition += speed);
                    int wayPointIndex = path.GetWayPointIndexFromDistance(pathPosition);
                    // A new atom move starts only when the cart reaches a different waypoint
                    // index.
                    if (wayPointIndex != lastWayPoint)
                    {
                        currentAtomMove = path.GetAtomMove(wayPointIndex);
                        lastWayPoint = wayPointIndex;
                        DoAtomMove(currentAtomMove);
                    }
                }
            }
        }

        /// <summary>
        /// Clearing init makes the next Tick put the creature back at the path start and restart
        /// from atom move 0.
        /// </summary>
        public override void OnRespawn()
        {
            init = false;
        }

        public Vector3 CurrentTarget()
        {
            if (HaveWayPoint)
            {
                return path.GetWayPointWorldPosition(lastWayPoint);
            }
            return transform.position;
        }

        /// <summary>
        /// Applies the move's starting intensity and pace settings, aims Target at the current
        /// waypoint, then calls the setup method for its mode. AMT_IDLE and AMT_MOVE reach the
        /// default branch, so they leave the running mode in place.
        /// </summary>
        private void DoAtomMove(CreatureAtomMove atomMove)
        {
            creatureAI.InputIntensity = atomMove.inputIntensity;
            creatureAI.PaceTime = atomMove.currentPaceTime;
            creatureAI.PaceSegmentCount = atomMove.currentPaceSegmentCount;
            creatureAI.Target = CurrentTarget();
            switch (atomMove.moveType)
            {
                case AIMoveType.AMT_SPIN:
                    creatureAI.Spin(atomMove.rotateSpeed);
                    break;
                case AIMoveType.AMT_FACE_TO:
                    creatureAI.FaceTo(atomMove.forwardAngle);
                    break;
                case AIMoveType.AMT_STEP:
                    creatureAI.Step();
                    break;
                case AIMoveType.AMT_STEP_FACE_TO:
                    creatureAI.StepFaceTo(atomMove.forwardAngle);
                    break;
                case AIMoveType.AMT_STEP_SPIN:
                    creatureAI.StepSpin(atomMove.rotateSpeed);
                    break;
                case AIMoveType.AMT_LEFT_POINT_TO:
                    creatureAI.LeftPointTo(atomMove.forwardAngle);
                    break;
                case AIMoveType.AMT_RIGHT_POINT_TO:
                    creatureAI.RightPointTo(atomMove.forwardAngle);
                    break;
                case AIMoveType.AMT_LEFT_SPIN:
                    creatureAI.LeftSpin(atomMove.rotateSpeed);
                    break;
                case AIMoveType.AMT_RIGHT_SPIN:
                    creatureAI.RightSpin(atomMove.rotateSpeed);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Brings a distance into the path's valid range with NormalizeUnit, stores it as
        /// pathPosition and moves targetPos to that point. Nothing happens when no path is
        /// assigned.
        /// </summary>
        private void SetCartPosition(float distanceAlongPath)
        {
            if (path != null)
            {
                pathPosition = path.NormalizeUnit(distanceAlongPath, CinemachinePathBase.PositionUnits.Distance);
                targetPos = path.EvaluatePositionAtUnit(pathPosition, CinemachinePathBase.PositionUnits.Distance);
            }
        }
    }

}
