/*
 * Moves an object in a straight line between two world-space end points fixed at Init, driven by a
 * TimeLooper offset mapped through an animation curve. Each Tick reads the looper's offset for
 * that tick and does nothing if it equals the previous offset. Otherwise it evaluates the curve at
 * offset divided by phase tick count and places the object through the rigidbody or the transform.
 * Every command method goes through ChangeLoopType, which only changes the looper when
 * gameAuthority is set. For networking, CaptureState puts the looper into a snapshot timer status,
 * and ApplyState takes a received looper and rebases its start tick onto the local clock.
 */
using UnityEngine;
using Biped;
using UnityEngine.Networking;

namespace Biped
{
    /// <summary>
    /// Game Platform
    /// </summary>
    [ExecuteInEditMode]
    [SwitchSynchronizeClass]
    [StatusComponent(EntityComponentType.ECT_MoveablePlatform, StatusType.Timer)]
    public class MoveablePlatform : GamePlatform, INetComponent
    {
        /// <summary>
        /// Offsets are read in offsetSpace and turned into startPos and endPos in Init, so editing
        /// them later has no effect until Init runs again.
        /// </summary>
        [Header("Offset")]
        [PositionHandle("offsetSpace", true)]
        public Vector3 startOffset = Vector3.zero;
        [PositionHandle("offsetSpace", true)]
        public Vector3 endOffset = Vector3.zero;
        /// <summary>
        /// World-space end points that Tick interpolates between; Init overwrites any value set
        /// here.
        /// </summary>
        public Vector3 startPos = Vector3.zero;
        public Vector3 endPos = Vector3.zero;
        public Space offsetSpace;

        // edit control
        public AnimationCurve moveCurve;

        /// <summary>
        /// Local movement schedule, read by Tick and isMoving; ApplyState replaces it with the
        /// received one.
        /// </summary>
        public TimeLooper timeLooper;

        // remote update data
        TimeLooper remoteLooper_;

        // if rigidbody is used, we just use rigidbody.movePosition, since we do not want any extra rigidbody involved
        public bool rigKinematicMoveTag = true;

        public float beginRatio;
        Rigidbody rig;

        public override EntityComponentType ComponentType { get { return EntityComponentType.ECT_MoveablePlatform; } }

        /// <summary>
        /// End points are taken relative to the transform position at Init time, so a platform
        /// moved before Init carries its offsets with it.
        /// </summary>
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            switch (offsetSpace)
            {
                case Space.World:
                    startPos = transform.position + startOffset;
                    endPos = transform.position + endOffset;
                    break;
                case Space.Self:
                    // TransformDirection rotates the offset by the object's rotation without
                    // applying scale; with a 90 degree turn about Y, an offset of (1,0,0) becomes
                    // (0,0,-1).
                    startPos = transform.position + transform.TransformDirection(startOffset);
                    endPos = transform.position + transform.TransformDirection(endOffset);
                    break;
            }

            // rig may be null, and Tick then falls back to setting the transform.
            rig = GetComponent<Rigidbody>();
        }

        public override void Tick(int tickID)
        {
            // Storing the offset records it in the history, so Prev holds the last tick's offset
            // for the change check below.
            tickOffSet.Value = timeLooper.GetTickOffset(tickID);
            if (tickOffSet.Value != tickOffSet.Prev)
            {
                // With PhaseTickCount 60 and offset 30, the curve is sampled at 0.5; a linear
                // 0-to-1 curve gives Ratio 0.5, the midpoint. Ratio is not clamped, and the
                // LerpUnclamped calls below extrapolate past either end point when the curve
                // leaves 0..1.
                Ratio = moveCurve.Evaluate((float)tickOffSet.Value / timeLooper.PhaseTickCount);

                switch (offsetSpace)
                {
                    case Space.World:
                        Vector3 newPos = Vector3.LerpUnclamped(startPos, endPos, Ratio);
                        // The kinematic path uses MovePosition only when a rigidbody exists and
                        // rigKinematicMoveTag is set; otherwise the transform is written directly.
                        if (rig && rigKinematicMoveTag)
                        {
                            rig.MovePosition(newPos);
                        }
                        else
                        {
                            transform.position = newPos;
                        }
                        break;

                    case Space.Self:
                        // Self space moves between the world end points fixed at Init from the
                        // rotated offsets.
                        Vector3 dir = Vector3.LerpUnclamped(startPos, endPos, Ratio);
                        if (rig && rigKinematicMoveTag)
                        {
                            rig.MovePosition(dir);
                        }
                        else
                        {
                            transform.position = dir;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Moving until the looper reports its end at the current TickID.
        /// </summary>
        public override bool isMoving
        {
            get
            {
                return !timeLooper.IsEnd(TimeCounter.TickID);
            }
        }

        /// <summary>
        /// While moving, LT_ONCE and LT_LOOP give 1 and every other loop type gives -1, including
        /// LT_PINGPANG on either leg; a finished looper gives 0.
        /// </summary>
        public override int moveDirection
        {
            get
            {
                if (isMoving)
                {
                    if (timeLooper.loopType == LooperType.LT_ONCE || timeLooper.loopType == LooperType.LT_LOOP)
                    {
                        return 1;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Without gameAuthority this is a no-op. The ratio, 1 by default, is passed on to the
        /// looper together with the current TickID.
        /// </summary>
        [SwitchSynchronizeMethod]
        public void ChangeLoopType(LooperType loopType, float ratio = 1)
        {
            if (gameAuthority)
            {
                timeLooper.ChangeLoopType(TimeCounter.TickID, loopType, ratio);
            }
        }

        /// <summary>
        /// The value argument is ignored; Active, Deactive and Reset only select LT_ONCE,
        /// LT_INVERSE_ONCE and LT_STOP.
        /// </summary>
        [SwitchSynchronizeMethod]
        public void Active(int value)
        {
            this.ChangeLoopType(LooperType.LT_ONCE);
        }

        [SwitchSynchronizeMethod]
        public void Deactive(int value)
        {
            this.ChangeLoopType(LooperType.LT_INVERSE_ONCE);
        }

        [SwitchSynchronizeMethod]
        public void Reset(int value)
        {
            this.ChangeLoopType(LooperType.LT_STOP);
        }

        [SwitchSynchronizeMethod]
        public void Do()
        {
            this.ChangeLoopType(LooperType.LT_ONCE);
        }

        [SwitchSynchronizeMethod]
        public void UnDo()
        {
            this.ChangeLoopType(LooperType.LT_INVERSE_ONCE);
        }

        [SwitchSynchronizeMethod]
        public void DoOnce(float ratio)
        {
            this.ChangeLoopType(LooperType.LT_ONCE, ratio);
        }

        [SwitchSynchronizeMethod]
        public void DoInverseOnce(float ratio)
        {
            this.ChangeLoopType(LooperType.LT_INVERSE_ONCE, ratio);
        }

        [SwitchSynchronizeMethod]
        public void Stop()
        {
            this.ChangeLoopType(LooperType.LT_STOP);
        }

        [SwitchSynchronizeMethod]
        public void DoPingPang(float ratio)
        {
            this.ChangeLoopType(LooperType.LT_PINGPANG, ratio);
        }

        [SwitchSynchronizeMethod]
        public void DoLoop(float ratio)
        {
            this.ChangeLoopType(LooperType.LT_LOOP, ratio);
        }

        [SwitchSynchronizeMethod]
        public void DoPercent(float ratio)
        {
            this.ChangeLoopType(LooperType.LT_ONCE);
            if (gameAuthority)
            {
                // Moves startTick back so the run looks ratio of the way through its phase. With
                // phaseTickCount 100, ratio 0.25 and LastTick 1000, startTick becomes 975; the int
                // cast truncates fractional ticks.
                timeLooper.startTick = TimeCounter.LastTick - (int)(timeLooper.phaseTickCount * ratio);
            }
        }

        /// <summary>
        /// The snapshot allocates the timer status, and the current looper is stored in it as the
        /// state to send.
        /// </summary>
        public INetState CaptureState(SnapShot frameShot)
        {
            TimerState state = frameShot.AllocStatus(StatusType.Timer) as TimerState;
            state.state_ = timeLooper;
            return state;
        }

        public override void RecvState(INetState instate, int remoteTick)
        {
            ApplyState(instate, remoteTick);
        }

        public void ApplyState(INetState instate, int remoteTick)
        {
            var state = instate as TimerState;
            // A received looper equal to the last applied one is skipped, so repeated snapshots do
            // not rebase startTick again.
            if (state.state_ != remoteLooper_)
            {
                timeLooper = state.state_;
                remoteLooper_ = state.state_;
                if (timeLooper.loopType != LooperType.LT_STOP)
                {
                    // Keeps the elapsed time the remote side saw. If remoteTick is 500 and the
                    // remote startTick is 450, 50 ticks have passed; with LastTick 520, the local
                    // startTick becomes 470. A stopped looper keeps its start tick.
                    timeLooper.startTick = TimeCounter.LastTick - (remoteTick - state.state_.startTick);
                }
            }
        }
    }
}
