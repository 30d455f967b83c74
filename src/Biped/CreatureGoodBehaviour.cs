/*
 * A creature component that runs a fixed set of steering behaviours (look-at, flee, seek and spin)
 * only while gameAuthority is true. CreatureGoodBehaviourAI builds one instance of each in Init,
 * and its API methods copy parameters into an instance and switch it on through isOn. On every
 * tick it calls each behaviour's Tick, then each LateTick, which clears the change flag that isOn
 * sets. Flee, seek and spin keep a target point on a helper child object created on first use and
 * pass it to CreatureGoodInputAI as a walk, slide or point command. Look-at instead rotates the
 * avatar's core part directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    //AI前置
    public class CreatureFleeBehaviour : CreatureGoodBehaviour
    {
        public Transform fleeTarget;
        /// <summary>
        /// escapeRadius is the horizontal distance at which fleeing starts; safeRadius is how far
        /// from the core the flee point is placed.
        /// </summary>
        public float escapeRadius;
        public float safeRadius;
        public int targetLimbSwitchFrame;

        public float targetSleepDistance;
        public float targetAwakeDistance;

        /// <summary>
        /// Helper transform parented under the AI's object, created on the first active tick and
        /// then reused; its position is the walk goal.
        /// </summary>
        Transform fleeTo;

        public CreatureFleeBehaviour(CreatureGoodBehaviourAI gAi) : base(gAi) { }

        public override void Dispose()
        {
            base.Dispose();
            fleeTarget = null;
        }

        public override void Tick(int tickID)
        {
            if (isOn)
            {

                // With no target the behaviour stays on but does nothing.
                if (fleeTarget == null)
                    return;
                if (fleeTo == null)
                {
                    fleeTo = new GameObject("fleeTo").transform;
                    fleeTo.transform.parent = ai.transform;
                }
                //获取和目标方向
                Vector3 disVec = fleeTarget.transform.position - ai.creature.core.corePart.transform.position;
                // Flattening to the horizontal plane keeps height differences out of both the
                // escape distance and the flee direction.
                disVec.y = 0;

                //获取墙体的法向量
                Vector3 wallNormal = Vector3.zero;
                RaycastHit hit;
                // Casts one unit from the core away from the target, the way it will flee, against
                // the StaticScene layer only. A hit supplies the wall normal used to bend the
                // direction.
                if (Physics.Raycast(ai.creature.core.corePart.transform.position, -disVec.normalized, out hit, 1, 1 << LayerMask.NameToLayer("StaticScene")))
                {
                    wallNormal = hit.normal;
                }
                float dis = disVec.magnitude;
                if (dis <= escapeRadius)
                {
                    // Inside escapeRadius the vector is flipped to point away from the target.
                    disVec = disVec * -1;
                    if (wallNormal.magnitude > 0)
                    {
                        Vector3 v = Vector3.Reflect(disVec, wallNormal);
                        v.y = 0;
                        // Adding the reflection to the original cancels the part that points into
                        // the wall and keeps the part along it. Example: away (1,0,-1) against
                        // normal (0,0,1) reflects to (1,0,1), and the sum (2,0,0) runs along the
                        // wall.
                        disVec = v + disVec;

                    }
                    Debug.DrawRay(ai.creature.core.corePart.transform.position, disVec * 100, Color.red);
                    // Lerp with t = 1 returns its second point outright, so fleeTo jumps to
                    // safeRadius along the flee direction from the core. Outside escapeRadius,
                    // fleeTo keeps its last position.
                    fleeTo.position = Vector3.Lerp(fleeTo.position, disVec.normalized * safeRadius + ai.creature.core.corePart.transform.position, 1);
                }


                if (ai.inputAI)
                {
                    // A walk command is issued only while the target is inside escapeRadius;
                    // outside it, no new command is sent.
                    if (dis <= escapeRadius)
                    {
                        ai.inputAI.WalkToCommand(fleeTo.position, targetLimbSwitchFrame, targetSleepDistance, targetAwakeDistance);
                    }
                }

            }
        }
    }

    public class CreatureGoodBehaviour
    {
        public CreatureGoodBehaviourAI ai;

        protected bool _isOn = false;
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                // _hasChange is true only when this assignment flips the state; assigning the same
                // value clears it. LateTick resets it after each tick.
                _hasChange = _isOn != value;
                if (_hasChange)
                    _isOn = value;
            }
        }

        protected bool _hasChange = false;

        public CreatureGoodBehaviour(CreatureGoodBehaviourAI gAi) { ai = gAi; }

        /// <summary>
        /// The AI calls this on every tick whether or not the behaviour is on, so each subclass
        /// checks isOn itself.
        /// </summary>
        public virtual void Tick(int tickID) { }

        public virtual void LateTick(int tickID) { _hasChange = false; }

        public virtual void Dispose() { ai = null; }
    }

    public class CreatureGoodBehaviourAI : CreatureComponent
    {
        [HideInInspector]
        public CreatureAvatar avatar;//control target
        [HideInInspector]
        public CreatureGoodInputAI inputAI;

        /// <summary>
        /// Holds one behaviour per type. Init fills it with Add, so a second Init would throw on
        /// the duplicate keys.
        /// </summary>
        Dictionary<CreatureBehaviourType, CreatureGoodBehaviour> behaviour = new Dictionary<CreatureBehaviourType, CreatureGoodBehaviour>();

        public override CreatureComponentType ComponentType => CreatureComponentType.CCT_GoodBehaviourAI;

        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            avatar = creature.GetComponent<CreatureAvatar>();
            // Either field is null when the creature lacks that component; flee, seek and spin
            // then skip their commands.
            inputAI = creature.GetComponent<CreatureGoodInputAI>();

            //添加行为
            behaviour.Add(CreatureBehaviourType.LookAt, new CreatureLookAtBehaviour(this));
            behaviour.Add(CreatureBehaviourType.Flee, new CreatureFleeBehaviour(this));
            behaviour.Add(CreatureBehaviourType.Seek, new CreatureSeekBehaviour(this));
            behaviour.Add(CreatureBehaviourType.Spin, new CreatureSpinBehaviour(this));
        }

        //不保证执行
        public void OnDestroy()
        {
            Dictionary<CreatureBehaviourType, CreatureGoodBehaviour>.Enumerator enumerator = behaviour.GetEnumerator();
            while (enumerator.MoveNext())
            {
                // Dispose drops each behaviour's reference to this AI and to its target.
                enumerator.Current.Value.Dispose();
            }
        }

        public override void Tick(int tickID)
        {
            //运行行为
            if (gameAuthority)
            {
                Dictionary<CreatureBehaviourType, CreatureGoodBehaviour>.Enumerator enumerator = behaviour.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    enumerator.Current.Value.Tick(tickID);
                }

                // A second pass runs LateTick only after every Tick has finished, so change flags
                // set through isOn stay set for the whole tick.
                enumerator = behaviour.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    enumerator.Current.Value.LateTick(tickID);
                }
            }


        }

        #region API

        public void Seek_On(Transform target, bool slide, int targetLimbSwitchFrame, float targetSleepDistance, float targetAwakeDistance)
        {

            // The cast relies on Init having registered a CreatureSeekBehaviour under the Seek
            // key. Calling this while seek is already on only updates the parameters.
            CreatureSeekBehaviour b = behaviour[CreatureBehaviourType.Seek] as CreatureSeekBehaviour;
            b.seekTarget = target;
            b.slide = slide;
            b.targetLimbSwitchFrame = targetLimbSwitchFrame;
            b.targetSleepDistance = targetSleepDistance;
            b.targetAwakeDistance = targetAwakeDistance;
            ToggleBehaviourOn(CreatureBehaviourType.Seek);
        }

        public void Seek_Off()
        {
            ToggleBehaviourOff(CreatureBehaviourType.Seek);
        }

        public void Flee_On(Transform target, float escapeRadius, float safeRadius, int targetLimbSwitchFrame, float targetSleepDistance, float targetAwakeDistance)
        {
            // Parameters are written before the behaviour is switched on, so the first active tick
            // already sees them.
            CreatureFleeBehaviour b = behaviour[CreatureBehaviourType.Flee] as CreatureFleeBehaviour;
            b.fleeTarget = target;
            b.escapeRadius = escapeRadius;
            b.safeRadius = safeRadius;
            b.targetLimbSwitchFrame = targetLimbSwitchFrame;
            b.targetSleepDistance = targetSleepDistance;
            b.targetAwakeDistance = targetAwakeDistance;
            ToggleBehaviourOn(CreatureBehaviourType.Flee);
        }

        public void Flee_Off()
        {
            ToggleBehaviourOff(CreatureBehaviourType.Flee);
        }

        public void Spin_On(float spinSpeed, int targetLimbIndex, float targetLimbAngle, int targetWalkLimbSwitchFrame, float targetWalkSleepDistance, float targetWalkAwakeDistance, float targetStepSleepDistance, float targetStepAwakeDistance)
        {
            CreatureSpinBehaviour b = behaviour[CreatureBehaviourType.Spin] as CreatureSpinBehaviour;
            b.spinSpeed = spinSpeed;
            b.targetLimbIndex = targetLimbIndex;
            b.targetLimbAngle = targetLimbAngle;
            b.targetWalkLimbSwitchFrame = targetWalkLimbSwitchFrame;
            b.targetWalkSleepDistance = targetWalkSleepDistance;
            b.targetWalkAwakeDistance = targetWalkAwakeDistance;
            b.targetStepSleepDistance = targetStepSleepDistance;
            b.targetStepAwakeDistance = targetStepAwakeDistance;
            ToggleBehaviourOn(CreatureBehaviourType.Spin);
        }

        public void Spin_Off()
        {
            ToggleBehaviourOff(CreatureBehaviourType.Spin);
        }

        public void LookAt_On(Transform target, float minDistance, float maxDistance, float xAngleRange, float lostFrame, float yMaxAngleRange, float yMinAngleRange, float toTargetDamp, float toSourceDamp)
        {
            CreatureLookAtBehaviour b = behaviour[CreatureBehaviourType.LookAt] as CreatureLookAtBehaviour;
            b.maxDistance = maxDistance;
            b.minDistance = minDistance;
            b.xAngleRange = xAngleRange;
            b.lostFrame = lostFrame;
            b.yMaxAngleRange = yMaxAngleRange;
            b.yMinAngleRange = yMinAngleRange;
            b.toTargetDamp = toTargetDamp;
            b.toSourceDamp = toSourceDamp;
            b.lookAt = target;

            // Rotation syncing on the avatar stays off while look-at is active; LookAt_Off turns
            // it back on.
            avatar.syncRotationTag = false;

            ToggleBehaviourOn(CreatureBehaviourType.LookAt);
        }

        public void LookAt_Off()
        {
            avatar.syncRotationTag = true;
            ToggleBehaviourOff(CreatureBehaviourType.LookAt);
        }

        public void ToggleBehaviourOn(CreatureBehaviourType type)
        {
            // Indexing throws for a type that Init did not register.
            behaviour[type].isOn = true;
        }

        public void ToggleBehaviourOff(CreatureBehaviourType type)
        {
            behaviour[type].isOn = false;
        }

        #endregion
    }

    //视线行为
    public class CreatureLookAtBehaviour : CreatureGoodBehaviour
    {
        public Transform lookAt;
        public float maxDistance;
        public float minDistance;
        public float xAngleRange;

        /// <summary>
        /// The number of ticks the target may stay out of view before the facing starts turning
        /// back; it is compared with the integer lostTargetAcc.
        /// </summary>
        public float lostFrame;

        public float yMaxAngleRange;
        public float yMinAngleRange;
        public float toTargetDamp;
        public float toSourceDamp;

        /// <summary>
        /// Result of the field-of-view test, recomputed at the start of every tick and read by
        /// StateFixedUpdate.
        /// </summary>
        CreatureLookAtState state;
        /// <summary>
        /// Counts consecutive ticks out of view; it resets to zero whenever the target is inside
        /// the field of view.
        /// </summary>
        int lostTargetAcc;

        public CreatureLookAtBehaviour(CreatureGoodBehaviourAI gAi) : base(gAi) { }

        public override void Dispose()
        {
            base.Dispose();
            lookAt = null;
        }

        void CheckFovFixedUpdate()
        {
            if (isOn)
            {
                // Starts from OUT_OF_FOV and reaches INSIDE_FOV only when every test passes, so
                // any early return leaves the target out of view.
                state = CreatureLookAtState.OUT_OF_FOV;
                if (lookAt == null || ai.avatar == null)
                    return;

                Transform localRef = ai.creature.core.corePart.transform;
                Vector3 forward = localRef.forward;
                Vector3 directionToTarget = lookAt.position - localRef.position;
                float distance = directionToTarget.magnitude;

                if (distance >= maxDistance)
                    return;

                // The target must lie strictly between minDistance and maxDistance. With 1 and 10,
                // for example, distances of exactly 1 or 10 count as out of view.
                if (distance <= minDistance)
                    return;

                directionToTarget.Normalize();
                // In the core part's local space, Vector3.forward is the part's own facing, which
                // lets the angle tests use plain dot products.
                Vector3 refLocalSpaceDir = localRef.InverseTransformDirection(directionToTarget);


                //X轴检查
                Vector3 xPlaneLocalSpace = new Vector3(refLocalSpaceDir.x, 0, refLocalSpaceDir.z);
                xPlaneLocalSpace.Normalize();
                float xDot = Vector3.Dot(Vector3.forward, xPlaneLocalSpace);
                // Example: with xAngleRange 60 the limit is cos 60° = 0.5, so a target more than
                // 60° to either side fails.
                if (xDot < Mathf.Cos(xAngleRange * Mathf.Deg2Rad))
                    return;

                //Y轴检查
                Vector3 yPlaneLocalSpace = new Vector3(0, refLocalSpaceDir.y, refLocalSpaceDir.z);
                yPlaneLocalSpace.Normalize();
                float yDot = Vector3.Dot(Vector3.forward, yPlaneLocalSpace);
                // Up and down use separate limits: yMaxAngleRange when the target is above the
                // facing, yMinAngleRange when it is level or below.
                if (yPlaneLocalSpace.y > 0)
                {
                    if (yDot < Mathf.Cos(yMaxAngleRange * Mathf.Deg2Rad))
                        return;
                }
                else
                {
                    if (yDot < Mathf.Cos(yMinAngleRange * Mathf.Deg2Rad))
                        return;
                }


                state = CreatureLookAtState.INSIDE_FOV;
            }
            else
            {
                state = CreatureLookAtState.OUT_OF_FOV;
            }
        }

        void StateFixedUpdate()
        {
            Transform refObj = ai.creature.ragdoll.corePart.transform;//core的抖动视角
            Transform trans = ai.avatar != null ? ai.avatar.GetPart(Creature.ID_CORE) : refObj;//抽象的视角
            Vector3 forward = trans.forward;

            // In view, forward moves toDampTarget/60 of the way to the target each tick, so
            // toTargetDamp 6 covers a tenth of the way. Because Slerp clamps t, values of 60 or
            // more snap straight to the target.
            if (state == CreatureLookAtState.INSIDE_FOV)
            {
                lostTargetAcc = 0;
                Vector3 toTarget = lookAt.position - refObj.position;
                toTarget.Normalize();
                //朝向目标
                forward = Vector3.Slerp(trans.forward, toTarget, toTargetDamp * TimeUtil.ONE_DIVIDED_BY_SIXTY);

            }
            else
            {
                lostTargetAcc++;
                // Out of view, the facing is held for lostFrame ticks. After that it eases back
                // toward the ragdoll core's forward at toSourceDamp/60 per tick.
                if (lostTargetAcc > lostFrame)
                {
                    forward = Vector3.Slerp(trans.forward, refObj.forward, toSourceDamp * TimeUtil.ONE_DIVIDED_BY_SIXTY);
                }
            }
            // The up vector always comes from the ragdoll core, so the rotation follows the core's
            // roll even while the facing is held.
            Vector3 up = refObj.up;
            Quaternion quat = Quaternion.LookRotation(forward, up);
            trans.rotation = quat;
        }

        /// <summary>
        /// Both steps run on every tick, even when the behaviour is off. The check then reports
        /// OUT_OF_FOV, so after lostFrame ticks the view eases back to the core's facing.
        /// </summary>
        public override void Tick(int tickID)
        {
            CheckFovFixedUpdate();
            StateFixedUpdate();
        }
    }

    public class CreatureSeekBehaviour : CreatureGoodBehaviour
    {
        public Transform seekTarget;
        public int targetLimbSwitchFrame;
        public float targetSleepDistance;
        public float targetAwakeDistance;
        public bool slide;


        Transform seekTo;

        public CreatureSeekBehaviour(CreatureGoodBehaviourAI gAi) : base(gAi) { }

        public override void Dispose()
        {
            base.Dispose();
            seekTarget = null;
        }

        public override void Tick(int tickID)
        {
            if (isOn)
            {
                if (seekTarget == null)
                    return;
                if (seekTo == null)
                {
                    seekTo = new GameObject("seekTo").transform;
                    seekTo.transform.parent = ai.transform;
                }
                // seekTo follows the target's position on each active tick.
                seekTo.position = seekTarget.position;
                if (ai.inputAI)
                {
                    // slide switches to a slide command, which gets a fixed 30 where the walk
                    // command gets targetLimbSwitchFrame.
                    if (!slide)
                        ai.inputAI.WalkToCommand(seekTo.position, targetLimbSwitchFrame, targetSleepDistance, targetAwakeDistance);
                    else
                        ai.inputAI.SlideToCommand(seekTo.position, 30, targetSleepDistance, targetAwakeDistance);
                }

            }
        }
    }

    public class CreatureSpinBehaviour : CreatureGoodBehaviour
    {
        Transform spinTo;
        public float spinSpeed;
        public int targetLimbIndex;
        public float targetLimbAngle;
        public int targetWalkLimbSwitchFrame;
        public float targetWalkSleepDistance;
        public float targetWalkAwakeDistance;
        public float targetStepSleepDistance;
        public float targetStepAwakeDistance;

        public CreatureSpinBehaviour(CreatureGoodBehaviourAI gAi) : base(gAi) { }

        public override void Dispose()
        {
            base.Dispose();
            spinTo = null;
        }

        public override void Tick(int tickID)
        {
            if (isOn)
            {
                if (spinTo == null)
                {
                    spinTo = new GameObject("spinTo").transform;
                    spinTo.transform.parent = ai.transform;
                    // The helper is created facing the core's current forward, so the spin starts
                    // from wherever the creature faces.
                    spinTo.transform.forward = ai.creature.core.corePart.transform.forward;
                }
                spinTo.position = ai.creature.core.corePart.transform.position;
                // Each tick the helper moves to the core and turns spinSpeed degrees about its own
                // up axis. For example, spinSpeed 3 completes a full turn every 120 ticks.
                spinTo.rotation *= Quaternion.AngleAxis(spinSpeed, Vector3.up);

                if (ai.inputAI)
                {
                    // The helper's turning forward and its position go to the point command,
                    // together with the limb and distance settings.
                    ai.inputAI.PointToCommand(targetLimbIndex, targetLimbAngle, spinTo.forward, spinTo.position, targetWalkLimbSwitchFrame, targetWalkSleepDistance, targetWalkAwakeDistance, targetStepSleepDistance, targetStepAwakeDistance);
                }

            }
        }
    }
}
