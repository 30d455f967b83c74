/*
 * Drives moveable, rotatable and scale platforms from an ISyncable source's percent. Each tick
 * either syncs them, undoes them during recovery and writes their ratio back to the source, or
 * stops them. The source is resolved once in Init, from syncProvider if one is set or otherwise
 * from this object.
 */
using UnityEngine;

namespace Biped
{
	public class SyncWithPlatform : EntityLogicComponent
	{
		public GameObject syncProvider;

		public int rotateTimes = 1;

		public ISyncable spinCounter;

		public MoveablePlatform moveable;

		public RotatablePlatform rotateble;

		public ScalePlatform scaleble;

		private float percent;

		public float lerp = 1f;

		public override EntityComponentType ComponentType => EntityComponentType.ECT_SyncWithPlatform;

		public override void Init(EntityID id, int tickID)
		{
			base.Init(id, tickID);
			if (rotateble)
			{
				// This runs once in Init, so an end angle of 90 with rotateTimes 3 becomes 270.
				rotateble.endAngle *= rotateTimes;
			}
			spinCounter = ((syncProvider == null) ? GetComponent<ISyncable>() : syncProvider.GetComponent<ISyncable>());
		}

		public void DoSync()
		{
			// With lerp 1 the platforms jump straight to the source percent. With 0.5 they move
			// halfway each call, so 0.2 toward 0.6 gives 0.4.
			float syncedPercent = Mathf.Lerp(percent, spinCounter.GetPercent(), lerp);
			// Platforms within 0.001 of the target ratio are left alone, so tiny changes are
			// skipped.
			if (moveable && Mathf.Abs(syncedPercent - moveable.Ratio) > 0.001f)
			{
				moveable.DoPercent(syncedPercent);
			}
			if (rotateble && Mathf.Abs(syncedPercent - rotateble.Ratio) > 0.001f)
			{
				rotateble.DoPercent(syncedPercent);
			}
			if (scaleble && Mathf.Abs(syncedPercent - scaleble.Ratio) > 0.001f)
			{
				scaleble.DoPercent(syncedPercent);
			}
			percent = syncedPercent;
		}

		public override void Tick(int tickID)
		{
			if (!base.enabled)
			{
				return;
			}
			if (spinCounter != null)
			{
				if (spinCounter.NeedSync())
				{
					DoSync();
					return;
				}
				if (spinCounter.NeedRecover())
				{
					// Without recover authority, the platforms run their own undo and the source
					// follows them. With authority, the source drives them as in normal sync.
					if (!spinCounter.HasRecoverAurthur())
					{
						if (moveable)
						{
							moveable.UnDo();
						}
						if (rotateble)
						{
							rotateble.UnDo();
						}
						if (scaleble)
						{
							scaleble.UnDo();
						}
						// Expects at least one platform to be set; the smaller of the moveable and
						// rotatable looper ratios (or the scale platform's when it is the only one)
						// is written back as the source percent.
						float recoveredPercent = moveable ? moveable.timeLooper.GetRatioTime(tickID) : (rotateble ? rotateble.timeLooper.GetRatioTime(tickID) : scaleble.timeLooper.GetRatioTime(tickID));
						if (rotateble)
						{
							recoveredPercent = Mathf.Min(recoveredPercent, rotateble.timeLooper.GetRatioTime(tickID));
						}
						// The ratio is clamped to 0..1 before it is written to the source.
						spinCounter.SetPercent(Mathf.Clamp01(recoveredPercent));
					}
					else
					{
						DoSync();
					}
					return;
				}
				if (moveable)
				{
					moveable.Stop();
				}
				if (rotateble)
				{
					rotateble.Stop();
				}
				if (scaleble)
				{
					scaleble.Stop();
				}
			}
		}
	}
}
