/*
 * Moves a set of transforms along a SimpleMoveRoute made of segments. Each update rebuilds the
 * pose from a saved base state (start tick, segment, frame and direction) plus the ticks elapsed
 * since that start tick. InfoFixedUpdate walks the route from the base state to fill the current
 * fields, and ObjectFixedUpdate turns the current segment and frame into position, rotation and
 * scale on rigidbodies or transforms. The authority's control methods rebase the motion through
 * RecordInfo, and CaptureState sends only the base state. RecvState and ApplyState convert the
 * received tick into local time, so clients replay the same motion. Updates run from Tick or
 * Render, depending on moveFixedUpdateTag, and stop once the pending flag clears.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using Photon.Realtime;

namespace Biped
{
	//简易运动物体
	[StatusComponentAttribute(EntityComponentType.ECT_SimpleMoveObject, StatusType.SimpleMoveObject)]
	public class SimpleMoveObject : EntityLogicComponent, AOIComponent, INetComponent	
	{
		public override EntityComponentType ComponentType
		{
			get
			{
				return EntityComponentType.ECT_SimpleMoveObject;
			}
		}
		
		[Header("Basic")]
		public List<Transform> transList = new List<Transform>();
		/// <summary>
		/// When true and a Rigidbody exists at that index, position and rotation go through
		/// Rigidbody.MovePosition and MoveRotation; otherwise the transform is set directly. Scale
		/// always goes to the transform.
		/// </summary>
		public bool moveKinematicTag = true;
		/// <summary>
		/// Selects the update path: true runs from Tick and initialises in Init, false runs from
		/// Render and initialises in Awake.
		/// </summary>
		public bool moveFixedUpdateTag = true;
		public SimpleMoveRoute moveRoute;
		/// <summary>
		/// The start fields are copied into both the base and current state by Initialize, and into
		/// the current state by ResetMove. startMoveFrameRatio is a fraction of the start segment's
		/// frame count, floored, e.g. 0.5 of a 30-frame segment gives frame 15.
		/// </summary>
		[Header("Start")]
		public bool startMoveTag = true;
		[NonSerialized]
		public int startMoveSpeed = 1;
		public int startMoveDirection = 1;
		public int startMoveSegmentIndex;
		public float startMoveFrameRatio;
		//AOI
		[Header("AOI")]
		public bool enableCulling;
		/// <summary>
		/// Set by Pause and cleared by Resume; Tick skips all movement while this and enableCulling
		/// are both true.
		/// </summary>
		bool AOICulling;		
		/// <summary>
		/// A value of zero or less falls back to the level's AOIPause in AOIDistance.
		/// </summary>
		public float aoiRange;	
		//其他	
		[Header("Sync")]
		[NonSerialized]		
		public int moveBaseUpdateTickGapTolerance = 4;
		/// <summary>
		/// Built in Initialize with one entry per transList slot, null where the slot is empty or
		/// has no Rigidbody, so its indices line up with transList.
		/// </summary>
		[NonSerialized]
		public List<Rigidbody> rigList;
		public bool s;

		//移动数据		
		[NonSerialized]
		bool _moveTag = true;
		/// <summary>
		/// When false, InfoFixedUpdate holds the current state at the base state and clears the
		/// pending flag.
		/// </summary>
		public bool moveTag { get { return _moveTag; } set { _moveTag = value; } }

		[NonSerialized]
		bool _movePendingUpdateTag;
		/// <summary>
		/// Gates both update steps. ObjectFixedUpdate clears it once a walk ends; Initialize,
		/// RecordInfo, RecvState and ApplyState set it again.
		/// </summary>
		public bool movePendingUpdateTag { get { return _movePendingUpdateTag; } set { _movePendingUpdateTag = value; } }

		[NonSerialized]
		int _moveSpeed = 1;
		/// <summary>
		/// Negative values are raised to 0.
		/// </summary>
		public int moveSpeed { get { return _moveSpeed; } set { _moveSpeed = Mathf.Max(0, value); } }

		[NonSerialized]
		int _moveBaseUpdateTick;
		/// <summary>
		/// The tick at which the base state was recorded; the walk advances one frame per tick
		/// elapsed since then.
		/// </summary>
		public int moveBaseUpdateTick { get { return _moveBaseUpdateTick; } set { _moveBaseUpdateTick = value; } }
		
		[NonSerialized]
		int _moveBaseSegmentIndex;
		public int moveBaseSegmentIndex
		{
			get { return _moveBaseSegmentIndex; }
			set
			{
				if (!moveRoute) { return; }
				// Clamped to a valid segment index. The setter does nothing while moveRoute is
				// unset, so the old value stays.
				_moveBaseSegmentIndex = Mathf.Clamp(value, 0, moveRoute.segmentList.Count - 1);
			}
		}

		[NonSerialized]
		int _moveBaseFrame;
		public int moveBaseFrame
		{
			get { return _moveBaseFrame; }
			set
			{	
				if (!moveRoute) { return; }
				// Clamped against the frame count of the segment already stored in
				// moveBaseSegmentIndex, so the segment index must be assigned first. A frame equal
				// to the segment's frame count means the segment's end.
				_moveBaseFrame = Mathf.Clamp(value, 0, moveRoute.segmentList[moveBaseSegmentIndex].frame);
			}
		}

		[NonSerialized]
		int _moveBaseDirection = 1;
		public int moveBaseDirection
		{
			get { return _moveBaseDirection; }
			set
			{
				if (!moveRoute) { return; }
				// Any non-negative value becomes 1 and any negative value becomes -1, e.g. 0 gives
				// 1 and -5 gives -1.
				int valid = value >= 0 ? 1 : -1;
				_moveBaseDirection = valid;
			}
		}

		/// <summary>
		/// The current state below is the result of the last walk from the base state; the control
		/// methods read it before rebasing.
		/// </summary>
		[NonSerialized]
		bool _moveCurrentPendingUpdateTag;
		public bool moveCurrentPendingUpdateTag { get { return _moveCurrentPendingUpdateTag; } set { _moveCurrentPendingUpdateTag = value; } }

		[NonSerialized]
		int _moveCurrentSegmentIndex;
		public int moveCurrentSegmentIndex
		{
			get { return _moveCurrentSegmentIndex; }
			set
			{
				if (!moveRoute) { return; }
				_moveCurrentSegmentIndex = Mathf.Clamp(value, 0, moveRoute.segmentList.Count - 1);
			}
		}
		
		[NonSerialized]
		int _moveCurrentFrame;
		public int moveCurrentFrame
		{
			get { return _moveCurrentFrame; }
			set
			{
				if (!moveRoute) { return; }
				_moveCurrentFrame = Mathf.Clamp(value, 0, moveRoute.segmentList[moveCurrentSegmentIndex].frame);
			}
		}

		public float moveCurrentFrameRatio
		{
			get
			{
				if (!moveRoute) { return 0.0f; }
				// The fraction of the current segment covered, e.g. frame 15 of a 30-frame segment
				// gives 0.5.
				return (float)moveCurrentFrame / (float)moveRoute.segmentList[moveCurrentSegmentIndex].frame;
			}
		}	

		[NonSerialized]
		int _moveCurrentDirection = 1;
		public int moveCurrentDirection
		{
			get { return _moveCurrentDirection; }
			set
			{
				if (!moveRoute) { return; }
				int valid = value >= 0 ? 1 : -1;
				_moveCurrentDirection = valid;
			}
		}

		[NonSerialized]
		int _moveRemoteBaseUpdateTick;
		/// <summary>
		/// The base tick as sent by the remote side, in its own tick numbering, kept to detect when
		/// a new base state arrives.
		/// </summary>
		public int moveRemoteBaseUpdateTick { get { return _moveRemoteBaseUpdateTick; } set { _moveRemoteBaseUpdateTick = value; } }

		
		//初始化
		public override void Init(EntityID id, int tickID)
		{
			base.Init(id, tickID);
			// Fixed-update objects initialise here, when the entity is set up; the others
			// initialise in Awake instead.
			if (!moveFixedUpdateTag) { return; }
			Initialize();
		}
		private void Awake()
		{
			if (moveFixedUpdateTag) { return; }
			Initialize();

			// Only the Awake path fills a zero aoiRange from the level; AOIDistance applies the
			// same fallback on either path.
			if (aoiRange == 0.0f)
			{
				aoiRange = Level.CurLevel.AOIPause;
			}			
		}

		//帧更新
		public override void Tick(int tickID)
		{
			// Tick drives only fixed-update objects and skips them while they are culled.
			if (!moveFixedUpdateTag) { return; }
			//AOI
			if (AOICulling && enableCulling)
			{
				return;
			}
			//固定帧
			if (gameAuthority)
			{
				// Server and client run the same two steps; a client's base state comes from
				// RecvState or ApplyState instead of the control methods.
				ServerTick();
			}
			else
			{
				ClientTick();
			}
		}
		private void ServerTick()
		{
			//收集信息
			InfoFixedUpdate();
			//执行移动
			ObjectFixedUpdate();
		}
		private void ClientTick()
		{

			//收集信息
			InfoFixedUpdate();
			//执行移动
			ObjectFixedUpdate();
		}
		//渲染更新
		public override void Render(float deltaTime, float mix)
		{
			//可变帧		
			if (moveFixedUpdateTag) { return; }
			//收集信息
			InfoFixedUpdate();
			//执行移动
			ObjectFixedUpdate();				

		}

		void Initialize()
		{
			if (!moveRoute) { return; }

			// rigList is only built when moveRoute is set; every later user of it also returns
			// early when the route is missing.
			rigList = new List<Rigidbody>();
			for (int i = 0; i < transList.Count; i++) { rigList.Add(transList[i] ? transList[i].GetComponent<Rigidbody>() : null); }

			// Base and current state both start from the start fields, with the base tick set to
			// now, so the first walk covers zero elapsed ticks.
			movePendingUpdateTag = true;
			moveTag = startMoveTag;
			moveSpeed = startMoveSpeed;
			moveBaseUpdateTick = TimeCounter.TickID;
			// The segment index is assigned before the frame because the frame setter clamps
			// against the stored segment.
			moveBaseSegmentIndex = startMoveSegmentIndex;
			moveBaseDirection = startMoveDirection;
			moveBaseFrame = Mathf.FloorToInt(startMoveFrameRatio * moveRoute.segmentList[moveBaseSegmentIndex].frame);

			moveCurrentPendingUpdateTag = true;
			moveCurrentDirection = startMoveDirection;
			moveCurrentSegmentIndex = startMoveSegmentIndex;
			moveCurrentFrame = Mathf.FloorToInt(startMoveFrameRatio * moveRoute.segmentList[moveCurrentSegmentIndex].frame);
			

		}		
		void InfoFixedUpdate()
		{
			if (!moveRoute) { return; }
			if (!movePendingUpdateTag) { return; }

			//路径长度
			SimpleMoveRoute move = moveRoute;
			int cycleFrame = 0;
			// The frames for one pass over all segments, e.g. segments of 30 and 20 frames give
			// 50.
			for (int i = 0; i < moveRoute.segmentList.Count; i++) { cycleFrame += moveRoute.segmentList[i].frame; }

			//中间变量
			bool pendingUpdateTag = true;
			// Each walk starts again from the base state, so the result depends only on elapsed
			// ticks, not on how many updates ran.
			int segmentIndex = moveBaseSegmentIndex;
			int direction = moveBaseDirection;
			int frame = moveBaseFrame;

			if (moveTag)
			{
				//当前累计帧
				int deltaFrame = TimeCounter.TickID - moveBaseUpdateTick;

				//裁剪超出循环部分
				{
					// Once at least one period has passed, this keeps the remainder plus one whole
					// period, e.g. period 50 and 120 elapsed gives 20 + 50 = 70. The extra period
					// still lets a ONEWAY walk that starts mid-route reach its end. PINGPONG uses
					// twice the pass length because a full period goes out and back.
					if (move.structureType == SimpleMoveRouteStructureType.LOOP) { deltaFrame = (deltaFrame % cycleFrame) + (deltaFrame >= cycleFrame ? cycleFrame : 0); }
					else if (move.structureType == SimpleMoveRouteStructureType.PINGPONG) { deltaFrame = (deltaFrame % (2 * cycleFrame)) + (deltaFrame >= 2 * cycleFrame ? 2 * cycleFrame : 0); }
					else if (move.structureType == SimpleMoveRouteStructureType.ONEWAY) { deltaFrame = (deltaFrame % (cycleFrame)) + (deltaFrame >= cycleFrame ? cycleFrame : 0); }
				}

				//逐段裁剪
				int sectionCount = (move.structureType == SimpleMoveRouteStructureType.PINGPONG) ? (4 * move.segmentList.Count + 1) : (2 * move.segmentList.Count + 1);
				// The trimmed delta stays under two periods, so this bound allows about two passes
				// of segment crossings (four for PINGPONG) plus the partial start segment.
				for (int i = 0; i < sectionCount; i++)
				{
					//是否在周期内
					int maxFrame = (direction > 0) ? (move.segmentList[segmentIndex].frame - frame) : (frame);
					// A delta equal to maxFrame counts as a crossing, so landing exactly on a
					// boundary moves on to the next segment instead of stopping at this one's
					// edge.
					if (deltaFrame < maxFrame)
					{
						frame = (direction > 0) ? frame + deltaFrame : frame - deltaFrame;
						break;
					}

					//切换区间
					{
						// True at the route's last segment going forward, or at its first going
						// backward.
						bool segmentEndTag = (direction >0) ? (segmentIndex == move.segmentList.Count - 1) : (segmentIndex == 0);

						//跳到新周期且首位衔接
						if (move.structureType == SimpleMoveRouteStructureType.LOOP)
						{
							// Adding the count before the modulo keeps the index non-negative when
							// stepping back from 0, e.g. with 3 segments (0 - 1 + 3) % 3 = 2.
							segmentIndex = (segmentIndex + direction + move.segmentList.Count) % move.segmentList.Count;
						}

						//跳到新周期且方向切换衔接
						else if (move.structureType == SimpleMoveRouteStructureType.PINGPONG)
						{
							// Reversing keeps the same segment, so the next iteration walks back
							// through it from its end.
							if (segmentEndTag) { direction = -direction; }
							else { segmentIndex = (segmentIndex + direction + move.segmentList.Count) % move.segmentList.Count; }
						}

						//跳到下一个片段，结束，周期完成
						else if (move.structureType == SimpleMoveRouteStructureType.ONEWAY)
						{
							// ONEWAY ends the walk at the route's end, and the index stays on the
							// last segment.
							if (segmentEndTag) { pendingUpdateTag = false; }
							else { segmentIndex = (segmentIndex + direction + move.segmentList.Count) % move.segmentList.Count; }
						}

						//正常切换片段
						if (move.motionType != SimpleMoveRouteMotionType.NONSTOP)
						{
							//当前段达到周期
							if (move.motionType == SimpleMoveRouteMotionType.PERCYCLE)
							{
								// PERCYCLE stops at the route's end and PERSEGMENT stops after
								// every segment boundary. NONSTOP keeps whatever the structure
								// decided.
								if (segmentEndTag) { pendingUpdateTag = false; }
							}
							else if (move.motionType == SimpleMoveRouteMotionType.PERSEGMENT)
							{
								pendingUpdateTag = false;
							}
						}


						//切换下一段
						deltaFrame -= maxFrame;

						//停在段首或段尾
						if (!pendingUpdateTag && segmentEndTag && move.structureType == SimpleMoveRouteStructureType.ONEWAY)
						{
							// A finished ONEWAY walk rests at the far edge of the segment it just
							// completed.
							frame = (direction > 0) ? moveRoute.segmentList[segmentIndex].frame : 0;
							break;
						}

						//不结束继续切段
						else
						{
							// Otherwise the walk enters the new segment at its near edge, which is
							// the start going forward or the end going backward, and a PERCYCLE or
							// PERSEGMENT stop rests there. Example, LOOP NONSTOP with segments of
							// 30 and 20 frames, base segment 0 frame 10 forward, 45 ticks elapsed:
							// cross to segment 1 with 25 left, cross to segment 0 with 5 left, and
							// land at segment 0 frame 5, matching (10 + 45) mod 50.
							frame = (direction > 0) ? 0 : moveRoute.segmentList[segmentIndex].frame;
							if (!pendingUpdateTag) { break; }
						}
					}

				}

			}
			else
			{				
				//停在原地
				pendingUpdateTag = false;
			}

			//赋值
			moveCurrentPendingUpdateTag = pendingUpdateTag;
			// The segment index is stored before the frame because the frame setter clamps against
			// the current segment's length.
			moveCurrentSegmentIndex = segmentIndex;
			moveCurrentFrame = frame;
			moveCurrentDirection = direction;
		}
		void ObjectFixedUpdate()
		{
			if (!moveRoute) { return; }
			if (!movePendingUpdateTag) { return; }
			// The flag is read before it is overwritten, so the tick on which a walk ends still
			// applies its final pose; after that both steps stop.
			movePendingUpdateTag = moveCurrentPendingUpdateTag;	//移动状态
			SimpleMoveRouteSegment segment = moveRoute.segmentList[moveCurrentSegmentIndex];
			SimpleMoveTransform sTrans = segment.startTransform;
			SimpleMoveTransform eTrans = segment.endTransform;
			SimpleMoveTransition transition = segment.transition;
			float ratio = (float)moveCurrentFrame / (float)segment.frame;
			if (segment.translateTag)
			{
				// Position and rotation use unclamped interpolation, so curve values outside 0 to
				// 1 overshoot the endpoints; scale uses clamped Lerp and cannot overshoot.
				Vector3 p = Vector3.LerpUnclamped(sTrans.worldPosition, eTrans.worldPosition, transition.translateCurve.Evaluate(ratio));
				MovePosition(p);
			}
			if (segment.rotateTag)
			{
				Quaternion q = Quaternion.SlerpUnclamped(sTrans.worldRotation, eTrans.worldRotation, transition.rotateCurve.Evaluate(ratio));
				MoveRotation(q);
			}
			if (segment.scaleTag)
			{
				Vector3 s = Vector3.Lerp(sTrans.scale, eTrans.scale, transition.scaleCurve.Evaluate(ratio));
				MoveScale(s);
			}
		}
		void MovePosition(Vector3 p)
		{
			for (int i = 0; i < transList.Count; i++)
			{
				// Every listed object gets the same world position, and an empty transList slot is
				// skipped.
				if (rigList[i] && moveKinematicTag) { rigList[i].MovePosition(p); }
				else if (transList[i]) { transList[i].position = p; }
			}
		}
		void MoveRotation(Quaternion q)
		{
			for (int i = 0; i < transList.Count; i++)
			{
				if (rigList[i] && moveKinematicTag) { rigList[i].MoveRotation(q); }
				else if (transList[i]) { transList[i].rotation = q; }
			}
		}
		void MoveScale(Vector3 s)
		{
			for (int i = 0; i < transList.Count; i++)
			{
				// Scale is always written to the local scale of the transform, even when a
				// Rigidbody is present.
				if (transList[i]) { transList[i].localScale = s; }
			}
		}
		
		//接口
		public void StartMove()
		{
			// The control methods act only on the authority, whose new base state is what
			// CaptureState publishes.
			if (gameAuthority)
			{
				moveTag = true;
				// Rebasing at the current tick means ticks spent stopped are not counted, so
				// movement resumes from where it stopped instead of jumping ahead.
				RecordInfo();
			}
		}
		public void StopMove()
		{
			if (gameAuthority)
			{
				moveTag = false;
				RecordInfo();
			}
		}
		public void ReverseMoveDirection()
		{
			if (gameAuthority)
			{
				// Flips the direction of the last computed current state; RecordInfo then makes
				// that state the new base.
				moveCurrentDirection = -moveCurrentDirection;
				RecordInfo();
			}
		}
		public void SetMoveDirection(int direction)
		{
			if (gameAuthority)
			{
				moveCurrentDirection = direction;
				RecordInfo();
			}
		}		
		public void ResetMove()
		{
			if (gameAuthority)
			{
				moveTag = startMoveTag;
				moveSpeed = startMoveSpeed;
				// Writes the start values into the current state, segment before frame, and
				// RecordInfo then copies them into the base.
				moveCurrentPendingUpdateTag = true;
				moveCurrentDirection = startMoveDirection;
				moveCurrentSegmentIndex = startMoveSegmentIndex;
				moveCurrentFrame = Mathf.FloorToInt(startMoveFrameRatio * moveRoute.segmentList[moveCurrentSegmentIndex].frame);
				RecordInfo();
			}
		}
		public bool SelfControl { get { return true; } }
		public void Resume()
		{
			AOICulling = false;
		}
		public void Pause()
		{
			AOICulling = true;
		}
		
		//辅助方法
		void RecordInfo()
		{
			// Copies the current state into the base state, stamped with the current tick, and
			// re-enables updates. Because the base tick changes, Equal on the captured state
			// reports a change.
			movePendingUpdateTag = true;
			moveBaseUpdateTick = TimeCounter.TickID;
			moveBaseSegmentIndex = moveCurrentSegmentIndex;
			moveBaseFrame = moveCurrentFrame;
			moveBaseDirection = moveCurrentDirection;
		}		
		
		//AOI
		public float AOIDistance()
		{
			// Returns aoiRange when it is set, else the level's default AOIPause.
			if (aoiRange > 0.0f)
			{
				return aoiRange;
			}
			else
			{
				return Level.CurLevel.AOIPause;
			}
		}	
		public Vector3 GetPos()
		{
			return transform.position;
		}
		
		//状态同步
		public INetState CaptureState(SnapShot frameSnap)
		{
			// Only the base state is captured; receivers rebuild the current pose from it and the
			// elapsed ticks.
			SimpleMoveObjectNetState s = frameSnap.AllocStatus(StatusType.SimpleMoveObject) as SimpleMoveObjectNetState;
			s.moveUpdateTick = moveBaseUpdateTick;
			s.moveTag = moveTag;
			s.moveDirection = moveBaseDirection;
			s.moveSegmentIndex = moveBaseSegmentIndex;
			s.moveFrame = moveBaseFrame;
			return s;
		}
		public override void RecvState(INetState targetNetState, int targetRemoteTick)
		{
			//转换接收端基准帧
			SimpleMoveObjectNetState sNetState = targetNetState as SimpleMoveObjectNetState;
			// Shifts the base tick into local time by its age on the sender, e.g. sender snapshot
			// tick 500 with base tick 480 and local LastTick 1000 gives 980.
			int realMoveUpdateTick = TimeCounter.LastTick - (targetRemoteTick - sNetState.moveUpdateTick);

			// The update applies only for a new remote base tick or a local drift beyond
			// moveBaseUpdateTickGapTolerance (4 by default). E.g. a stored 983 against a computed
			// 980 is ignored, so small timing differences leave the running walk untouched.
			if (moveRemoteBaseUpdateTick != sNetState.moveUpdateTick || Mathf.Abs(realMoveUpdateTick - moveBaseUpdateTick) > moveBaseUpdateTickGapTolerance)
			{
				moveRemoteBaseUpdateTick = sNetState.moveUpdateTick;

				moveBaseUpdateTick = realMoveUpdateTick;
				moveTag = sNetState.moveTag;
				moveBaseDirection = sNetState.moveDirection;
				// The segment index is assigned before the frame so the frame clamps against the
				// received segment.
				moveBaseSegmentIndex = sNetState.moveSegmentIndex;
				moveBaseFrame = sNetState.moveFrame;

				// Restarts the walk from the received base state.
				movePendingUpdateTag = true;
			}
		}
		public void ApplyState(INetState targetNetState, int targetRemoteTick)
		{
			//转换接收端基准帧
			SimpleMoveObjectNetState sNetState = targetNetState as SimpleMoveObjectNetState;
			// Uses the same tick conversion and acceptance test as RecvState.
			int realMoveUpdateTick = TimeCounter.LastTick - (targetRemoteTick - sNetState.moveUpdateTick);

			if(moveRemoteBaseUpdateTick != sNetState.moveUpdateTick || Mathf.Abs(realMoveUpdateTick - moveBaseUpdateTick) > moveBaseUpdateTickGapTolerance)
			{	
				moveRemoteBaseUpdateTick = sNetState.moveUpdateTick;

				moveBaseUpdateTick = realMoveUpdateTick;
				moveTag = sNetState.moveTag;
				moveBaseDirection = sNetState.moveDirection;
				moveBaseSegmentIndex = sNetState.moveSegmentIndex;
				moveBaseFrame = sNetState.moveFrame;

				movePendingUpdateTag = true;
			}			
				
		}


	}

	[StatusAttribute(StatusType.SimpleMoveObject)]
	public class SimpleMoveObjectNetState : PoolState<SimpleMoveObjectNetState>, INetState
	{
		/// <summary>
		/// These fields mirror the component's base state, plus its base tick.
		/// </summary>
		public bool moveTag = true;
		public int moveDirection = 1;
		public int moveSegmentIndex;
		public int moveFrame;

		public int moveUpdateTick;

		//复制数据内容到网络数据包
		public override void Encode(WriteStream stream)
		{
			// Decode reads the fields in this same order, so a change on one side must be matched
			// on the other.
			stream.WriteInt(moveUpdateTick);
			stream.WriteBool(moveTag);
			stream.WriteInt(moveSegmentIndex);
			stream.WriteInt(moveFrame);
			stream.WriteInt(moveDirection);
		}
		//从网络数据包恢复数据内容
		public override void Decode(ReadStream stream)
		{
			stream.ReadInt(ref moveUpdateTick);
			stream.ReadBool(ref moveTag);
			stream.ReadInt(ref moveSegmentIndex);
			stream.ReadInt(ref moveFrame);
			stream.ReadInt(ref moveDirection);
		}
		//对比同一状态两个不同时序的值，当相等时则判定状态不需要同步，当不相等时则触发同步
		public override bool Equal(SimpleMoveObjectNetState targetNetState)
		{
			// Only the base tick is compared, so the state counts as changed only when its base
			// tick differs.
			return targetNetState.moveUpdateTick == moveUpdateTick;
		}
		//复制状态内容到当前时序值，通常是同步触发后，拷贝要同步的状态值
		public override void Assign(SimpleMoveObjectNetState targetNetState)
		{
			moveUpdateTick = targetNetState.moveUpdateTick;
			moveTag = targetNetState.moveTag;
			moveSegmentIndex = targetNetState.moveSegmentIndex;
			moveFrame = targetNetState.moveFrame;
			moveDirection = targetNetState.moveDirection;
		}
		//凭空创建出自身状态的改变情况，通常用于一个新状态的初始化，因为没有旧状态比较，所以必须从自身创建一个新状态的改变All
		public INetState DumpCreate(SnapShot dumpTo)
		{
			// Copies every field unchanged into a state allocated from the given snapshot.
			SimpleMoveObjectNetState s = (dumpTo.AllocStatus(StatusType.SimpleMoveObject) as SimpleMoveObjectNetState);
			s.moveUpdateTick = moveUpdateTick;
			s.moveTag = moveTag;
			s.moveSegmentIndex = moveSegmentIndex;
			s.moveFrame = moveFrame;
			s.moveDirection = moveDirection;
			return s;
		}
		//用字段相减来记录自身对于目标状态的改变，可以是差值或者异值，视字段具体情况也可不实现相减，相减不转换的情况在处理较多状态反复实例化和销毁时可以提高性能
		public override SimpleMoveObjectNetState Delta(SimpleMoveObjectNetState targetNetState, SnapShot deltaTo)
		{
			// Returns null when the base ticks match. Otherwise the integer fields are stored as
			// differences and moveTag as the current value, e.g. ticks 480 against 460 store 20.
			if (targetNetState.Equal(this)) { return null; }
			SimpleMoveObjectNetState s = (deltaTo.AllocStatus(StatusType.SimpleMoveObject) as SimpleMoveObjectNetState);

			s.moveUpdateTick = moveUpdateTick - targetNetState.moveUpdateTick;
			s.moveTag = moveTag;
			s.moveSegmentIndex = moveSegmentIndex - targetNetState.moveSegmentIndex;
			s.moveFrame = moveFrame - targetNetState.moveFrame;
			s.moveDirection = moveDirection - targetNetState.moveDirection;
			return s;
		}
		//用字段相加来加载目标状态的改变，可以是差值或者异值，视字段具体情况也可不实现相加，相加不转换的情况在处理较多状态反复实例化和销毁时可以提高性能
		public override SimpleMoveObjectNetState ReDelta(SimpleMoveObjectNetState targetDeltaState, SnapShot reDeltaTo)
		{
			SimpleMoveObjectNetState s = (reDeltaTo.AllocStatus(StatusType.SimpleMoveObject) as SimpleMoveObjectNetState);

			// Adds the differences back onto this base, e.g. 460 + 20 gives 480; moveTag is taken
			// from the delta as it is.
			s.moveUpdateTick = moveUpdateTick + targetDeltaState.moveUpdateTick;
			s.moveTag = targetDeltaState.moveTag;
			s.moveSegmentIndex = moveSegmentIndex + targetDeltaState.moveSegmentIndex;
			s.moveFrame = moveFrame + targetDeltaState.moveFrame;
			s.moveDirection = moveDirection + targetDeltaState.moveDirection;
			return s;
		}
	}
}
