/*
 * Networked state for a spline slider with exactly two tracks, each holding a state int, a current
 * segment index and a slide speed. The lists are created holding COUNT_TRACK zeros, so every
 * method can index them directly. Encode and Decode share one per-track field order. Delta returns
 * null when the states are equal, so callers must handle a null result; ReDelta adds a delta back
 * onto a base.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
	[Status(StatusType.SplineSlider)]
	public class SplineSliderNetState : PoolState<SplineSliderNetState>, INetState
	{
		public const int COUNT_TRACK = 2;

		public List<int> stateIntList = new List<int>(new int[COUNT_TRACK]);
		public List<int> moveSegmentIndexList = new List<int>(new int[COUNT_TRACK]);
		public List<float> slideSpeedList = new List<float>(new float[COUNT_TRACK]);

		public override void Encode(WriteStream stream)
		{
			for(int i=0;i < COUNT_TRACK; ++i)
			{
				// Interleaved per track: state, segment index and speed for track 0, then the same
				// for track 1; Decode must read in the same order.
				stream.WriteInt(stateIntList[i]);
				stream.WriteInt(moveSegmentIndexList[i]);
				stream.WriteFloat(slideSpeedList[i]);
			}
		}

		public override void Decode(ReadStream stream)
		{
			for (int i = 0; i < COUNT_TRACK; ++i)
			{
				int trackState = 0;
				stream.ReadInt(ref trackState);
				stateIntList[i] = trackState;

				int syncMoveSegmentIndex = 0;
				stream.ReadInt(ref syncMoveSegmentIndex);
				moveSegmentIndexList[i] = syncMoveSegmentIndex;

				float trackSlideSpeed = 0f;
				stream.ReadFloat(ref trackSlideSpeed);
				slideSpeedList[i] = trackSlideSpeed;
			}
		}

		public override bool Equal(SplineSliderNetState targetNetState)
		{
			bool eqaul = true;

			for (int i=0;i < COUNT_TRACK; ++i)
			{
				if(targetNetState.stateIntList[i] != stateIntList[i])
				{
					eqaul = false;
					break;
				}

				if (targetNetState.moveSegmentIndexList[i] != moveSegmentIndexList[i])
				{
					eqaul = false;
					break;
				}

				// Speeds within 0.001 count as equal: 0.5 against 0.4995 matches, but 0.5 against
				// 0.498 does not.
				if (Mathf.Abs(targetNetState.slideSpeedList[i] - slideSpeedList[i]) > 0.001f)
				{
					eqaul = false;
					break;
				}
			}

			return eqaul;
		}

		public override void Assign(SplineSliderNetState targetNetState)
		{
			for (int i=0;i<COUNT_TRACK; ++i)
			{
				// Copies values into this object's own lists; the list objects themselves are not
				// shared.
				stateIntList[i] = targetNetState.stateIntList[i];
				moveSegmentIndexList [i] = targetNetState.moveSegmentIndexList [i];
				slideSpeedList[i] = targetNetState.slideSpeedList[i];
			}
		}

		public INetState DumpCreate(SnapShot dumpTo)
		{
			SplineSliderNetState newState = dumpTo.AllocStatus(StatusType.SplineSlider) as SplineSliderNetState;

			for(int i = 0; i < COUNT_TRACK; ++i)
			{
				newState.stateIntList[i] = stateIntList[i];
				newState.moveSegmentIndexList[i] = moveSegmentIndexList[i];
				newState.slideSpeedList[i] = slideSpeedList[i];
			}

			return newState;
		}

		public override SplineSliderNetState Delta(SplineSliderNetState targetNetState, SnapShot deltaTo)
		{
			// Equal states produce no delta and allocate nothing.
			if (targetNetState.Equal(this))
			{
				return null;
			}

			SplineSliderNetState deltaState = deltaTo.AllocStatus(StatusType.SplineSlider) as SplineSliderNetState;

			for (int i = 0; i < COUNT_TRACK; ++i)
			{
				// Delta is this minus the base: a speed of 0.8 against 0.5 stores 0.3, and ReDelta
				// called on that base with it gives 0.8 again.
				deltaState.stateIntList[i] = stateIntList[i] - targetNetState.stateIntList[i];
				deltaState.moveSegmentIndexList[i] = moveSegmentIndexList[i] - targetNetState.moveSegmentIndexList[i];
				deltaState.slideSpeedList[i] = slideSpeedList[i] - targetNetState.slideSpeedList[i];
			}

			return deltaState;
		}

		public override SplineSliderNetState ReDelta(SplineSliderNetState targetDeltaState, SnapShot reDeltaTo)
		{
			SplineSliderNetState resultState = reDeltaTo.AllocStatus(StatusType.SplineSlider) as SplineSliderNetState;

			for (int i = 0; i < COUNT_TRACK; ++i)
			{
				resultState.stateIntList[i] = stateIntList[i] + targetDeltaState.stateIntList[i];
				resultState.moveSegmentIndexList[i] = moveSegmentIndexList[i] + targetDeltaState.moveSegmentIndexList[i];
				resultState.slideSpeedList[i] = slideSpeedList[i] + targetDeltaState.slideSpeedList[i];
			}

			return resultState;
		}
	}
}
