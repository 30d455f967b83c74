/*
 * Snapshot state carrying the BGM event name and the switch name. Encode and Decode must read and
 * write the fields in the same order. Delta returns null for an unchanged state and a full copy
 * otherwise, while ReDelta copies from the given delta.
 */
namespace Biped
{
	[Status(StatusType.BGMController)]
	public class LevelBackgroundMusicControllerNetState : PoolState<LevelBackgroundMusicControllerNetState>, INetState
	{
		public string bgmName = "";

		public string bgmSwitchName = "";

		/// <summary>
		/// Field order here must match Decode.
		/// </summary>
		public override void Encode(WriteStream stream)
		{
			stream.WriteString(this.bgmName);
			stream.WriteString(this.bgmSwitchName);
		}

		public override void Decode(ReadStream stream)
		{
			stream.ReadString(ref this.bgmName);
			stream.ReadString(ref this.bgmSwitchName);
		}

		public override bool Equal(LevelBackgroundMusicControllerNetState targetNetState)
		{
			return targetNetState.bgmName == this.bgmName && targetNetState.bgmSwitchName == this.bgmSwitchName;
		}

		public override void Assign(LevelBackgroundMusicControllerNetState targetNetState)
		{
			this.bgmName = targetNetState.bgmName;
			this.bgmSwitchName = targetNetState.bgmSwitchName;
		}

		/// <summary>
		/// Copies both names into a new state allocated from the given snapshot.
		/// </summary>
		public INetState DumpCreate(SnapShot dumpTo)
		{
			LevelBackgroundMusicControllerNetState levelBackgroundMusicControllerNetState = dumpTo.AllocStatus(StatusType.BGMController) as LevelBackgroundMusicControllerNetState;
			levelBackgroundMusicControllerNetState.bgmName = this.bgmName;
			levelBackgroundMusicControllerNetState.bgmSwitchName = this.bgmSwitchName;
			return levelBackgroundMusicControllerNetState;
		}

		/// <summary>
		/// There is no per-field delta: any difference sends both strings, and null means
		/// unchanged.
		/// </summary>
		public override LevelBackgroundMusicControllerNetState Delta(LevelBackgroundMusicControllerNetState targetNetState, SnapShot deltaTo)
		{
			if (targetNetState.Equal(this))
			{
				return null;
			}
			LevelBackgroundMusicControllerNetState levelBackgroundMusicControllerNetState = deltaTo.AllocStatus(StatusType.BGMController) as LevelBackgroundMusicControllerNetState;
			levelBackgroundMusicControllerNetState.bgmName = this.bgmName;
			levelBackgroundMusicControllerNetState.bgmSwitchName = this.bgmSwitchName;
			return levelBackgroundMusicControllerNetState;
		}

		/// <summary>
		/// Copies from the delta argument, not from this state.
		/// </summary>
		public override LevelBackgroundMusicControllerNetState ReDelta(LevelBackgroundMusicControllerNetState targetDeltaState, SnapShot reDeltaTo)
		{
			LevelBackgroundMusicControllerNetState levelBackgroundMusicControllerNetState = reDeltaTo.AllocStatus(StatusType.BGMController) as LevelBackgroundMusicControllerNetState;
			levelBackgroundMusicControllerNetState.bgmName = targetDeltaState.bgmName;
			levelBackgroundMusicControllerNetState.bgmSwitchName = targetDeltaState.bgmSwitchName;
			return levelBackgroundMusicControllerNetState;
		}
	}
}
