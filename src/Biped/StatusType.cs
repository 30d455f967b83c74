/*
 * Enumerates status kinds, numbered from zero in declaration order with the first two set
 * explicitly.
 */
namespace Biped
{
	public enum StatusType
	{
		/// <summary>
		/// 最基础的整数类型
		/// </summary>
		SimpleInt = 0,
		// 基础整数类型, 两个int
		SimpleInt2 = 1,

		/// <summary>
		/// 布偶的状态
		/// </summary>
		NetBody,

		/// <summary>
		/// Values continue implicitly from here, so NetCreature is 3, and inserting a member
		/// anywhere shifts every later value.
		/// </summary>
		NetCreature,
		EntityStatus,
		SealedRoller,
		Timer,
		SimpleMove,

		SimpleMoveObject,
		GoodTape,
		GroundChecker,
		Creature,
		CreatureCountChecker,
		CreatureAttachMaterial,
		AttachJoint,
		ForceController,
		Balloon,

		Seesaw,
		BrokenRoller,
		Screw,
		DoubleLeashLever,
		SimpleDoubleLeash,
		NiceBoat,
		NiceBoatDock,
		SparepartGenerator,
		RollingRock,
		GoodLever,
		SplineSlider,
		TimeLimitCollectGroup,
		EventSequence,

		CreatureAttachMaterialSwitch,
		CreatureHitReceiverSwitch,
		Challenge,
		BGMController,
		/// <summary>
		/// Max follows the last kind, so it equals 34, which is the count of kinds before it.
		/// </summary>
		Max
	}
}
