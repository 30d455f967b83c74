using System;
using UnityEngine;

public class SceneParams : MonoSingleton<SceneParams>
{
	[Serializable]
	public class IgnoreGoodMotionParams
	{
		[Header("是否对玩家生效")]
		public bool PlayerTakeEffect;

		[Header("肢体")]
		public bool LimbFixedUpdate = true;

		[Header("状态-滑行")]
		public bool StateFixedUpdate = true;

		[Header("接触-附加")]
		public bool ContactFixedUpdate = true;

		[Header("重力")]
		public bool GravityFixedUpdate = true;

		[Header("摩擦力")]
		public bool FrictionFixedUpdate = true;

		[Header("举起")]
		public bool LiftFixedUpdate = true;

		[Header("对齐")]
		public bool AlignFixedUpdate = true;

		[Header("加速")]
		public bool AccelerationFixedUpdate = true;

		[Header("惯性")]
		public bool SumFixedUpdate = true;
	}

	public enum IgnoreGoodMotion
	{
		LimbFixedUpdate = 1,
		StateFixedUpdate = 2,
		ContactFixedUpdate = 3,
		GravityFixedUpdate = 4,
		FrictionFixedUpdate = 5,
		LiftFixedUpdate = 6,
		AlignFixedUpdate = 7,
		AccelerationFixedUpdate = 8,
		SumFixedUpdate = 9,
		All = 10,
		Default = 1024
	}

	[Header("TriggerCollector.cs Tick每帧检测")]
	public bool runTriggerCode = true;

	[Header("CollisionCollector.cs Tick每帧检测")]
	public bool runCollisionCode = true;

	[Header("Creature Tick是否执行每帧检测")]
	public IgnoreGoodMotionParams goodMotionParams = new IgnoreGoodMotionParams();

	private void Start()
	{
		base.gameObject.name = "__SCENE_PARAMS__";
	}

	/// <summary>
	/// Checks bits 0 to 9 of motion, as the flags field sets them: bit i is the enum value i + 1,
	/// so bit 9 is All, which sets every flag when set and is skipped when clear. Default (1024)
	/// is bit 10, which is never read, so every flag is set to false.
	/// </summary>
	public void SetGoodParams(IgnoreGoodMotion motion)
	{
		for (int i = 0; i < 10; i++)
		{
			int bit = 1 << i;
			if (((int)motion & bit) == bit)
			{
				UpdateGoodMotionParams(c: true, i);
			}
			else if (i < 9)
			{
				UpdateGoodMotionParams(c: false, i);
			}
		}
	}

	private void UpdateGoodMotionParams(bool c, int i)
	{
		switch ((IgnoreGoodMotion)(i + 1))
		{
		case IgnoreGoodMotion.LimbFixedUpdate:
			goodMotionParams.LimbFixedUpdate = c;
			break;
		case IgnoreGoodMotion.StateFixedUpdate:
			goodMotionParams.StateFixedUpdate = c;
			break;
		case IgnoreGoodMotion.ContactFixedUpdate:
			goodMotionParams.ContactFixedUpdate = c;
			break;
		case IgnoreGoodMotion.GravityFixedUpdate:
			goodMotionParams.GravityFixedUpdate = c;
			break;
		case IgnoreGoodMotion.FrictionFixedUpdate:
			goodMotionParams.FrictionFixedUpdate = c;
			break;
		case IgnoreGoodMotion.LiftFixedUpdate:
			goodMotionParams.LiftFixedUpdate = c;
			break;
		case IgnoreGoodMotion.AlignFixedUpdate:
			goodMotionParams.AlignFixedUpdate = c;
			break;
		case IgnoreGoodMotion.AccelerationFixedUpdate:
			goodMotionParams.AccelerationFixedUpdate = c;
			break;
		case IgnoreGoodMotion.SumFixedUpdate:
			goodMotionParams.SumFixedUpdate = c;
			break;
		case IgnoreGoodMotion.All:
			goodMotionParams.LimbFixedUpdate = c;
			goodMotionParams.StateFixedUpdate = c;
			goodMotionParams.ContactFixedUpdate = c;
			goodMotionParams.GravityFixedUpdate = c;
			goodMotionParams.FrictionFixedUpdate = c;
			goodMotionParams.LiftFixedUpdate = c;
			goodMotionParams.AlignFixedUpdate = c;
			goodMotionParams.AccelerationFixedUpdate = c;
			goodMotionParams.SumFixedUpdate = c;
			break;
		}
	}
}
