/*
 * Drives a biped creature's two input sticks from AI commands instead of a player. A caller issues
 * a command through one of the xxxCommand methods, which sets commandType (creating that command
 * object on first use), configures it and calls Load. On every tick where the creature has game
 * authority, the class refreshes the camera rotations, ticks the current command, then ticks the
 * current unit, which writes body.sticks, then copies those sticks into CreatureAIInput. The first
 * four steps run only on throttled ticks, but the active and inactive frame counters advance on
 * every authoritative tick. Commands and units reach shared state such as body, goodMotion and the
 * creature through the back reference passed to their constructors.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
	/// <summary>
	/// Holds one lazily created object per command and unit type, each stored in a fixed list slot.
	/// Lookups such as commandRuntime and the tick methods index those lists by the integer value
	/// of the current type enum, so the slot a setter writes must equal (int) of that enum value or
	/// the lookup finds null.
	/// </summary>
	public class CreatureGoodInputAI : CreatureComponent
	{
		// 临时检查用
		public bool s = false;
		/// <summary>
		/// Throttle period for CameraFixedUpdate, CommandFixedUpdate, UnitFixedUpdate and
		/// InputFixedUpdate: with 4, each runs on one tick out of four. It is the divisor in
		/// GetOptimizationCalculationIgnoreTag, so it must not be zero.
		/// </summary>
		[Header("Optimization")]
		[System.NonSerialized] public int optimizationCalculationIntervalFrame = 4;

		/// <summary>
		/// Receives the final stick values in InputFixedUpdate; fetched with GetComponent in Init,
		/// so it is null until Init runs.
		/// </summary>
		[System.NonSerialized] public CreatureAIInput aiInput;
		[System.NonSerialized] public CreatureRagdoll ragdoll; // 角色的布娃娃组件
		[System.NonSerialized] public CreatureSkeleton skeleton; // 角色的骨骼组件
		[System.NonSerialized] public CreatureGoodAttach goodAttach; // 角色的吸附组件
		[System.NonSerialized] public CreatureGoodMotion goodMotion; // 角色的良好行动组件
		[System.NonSerialized] public ForceController gravityForceController; // 角色的重力力控制组件
		/// <summary>
		/// Scratch state shared by every command and unit: the camera rotations and the two sticks
		/// that units write and InputFixedUpdate copies out.
		/// </summary>
		[System.NonSerialized] public CreatureBodyGoodInputAI body;

		// ai指令合集
		public CreatureGoodInputAIIdleCommand idleCommand;
		public CreatureGoodInputAIPointToCommand pointToCommand;
		public CreatureGoodInputAIPointAtCommand pointAtCommand;
		public CreatureGoodInputAISingleFootSpinCommand singleFootSpinCommand;
		public CreatureGoodInputAIStepOnCommand stepOnCommand;
		public CreatureGoodInputAIWalkToCommand walkToCommand;
		public CreatureGoodInputAIWaveAtCommand waveAtCommand;
		public CreatureGoodInputAIWalkAlongCurveCommand walkAlongCurveCommand;
		public CreatureGoodInputAISquatToCommand squatToCommand;
		public CreatureGoodInputAISquatAtCommand squatAtCommand;
		public CreatureGoodInputAIDoubleFootSpinCommand doubleFootSpinCommand;
		public CreatureGoodInputAISlideToCommand slideToCommand;
		public CreatureGoodInputAISlideAlongCurveCommand slideAlongCurveCommand;

		// ai指令集
		[System.NonSerialized] public List<CreatureGoodInputAICommand> commandList = new List<CreatureGoodInputAICommand>();
		/// <summary>
		/// Per command slot, consecutive ticks that slot has been current (0 while it is not); the
		/// inactive list counts the opposite way. Both are advanced only by TimeFixedUpdate.
		/// </summary>
		[System.NonSerialized] public List<int> commandActiveFrameList = new List<int>();
		[System.NonSerialized] public List<int> commandInactiveFrameList = new List<int>();

		/// <summary>
		/// Backing field; it changes only through the commandType setter, which creates the command
		/// object first.
		/// </summary>
		CreatureGoodInputAICommandType _commandType;

		/// <summary>
		/// Caller-supplied id of the most recently issued command, kept as given; -1 is the default
		/// of the optional parameters.
		/// </summary>
		[System.NonSerialized] public int commandRuntimeId = -1;
		/// <summary>
		/// Switching type creates the matching command object the first time it is needed and
		/// stores it in commandList. Init must have filled the list with 13 entries beforehand, or
		/// the indexed write throws. Later switches to a type whose field is already set reuse that
		/// same instance.
		/// </summary>
		public CreatureGoodInputAICommandType commandType {
			get {
				return _commandType;
			}
			set {
				switch(value) {
					case CreatureGoodInputAICommandType.IDLE:
						if(idleCommand == null) {
							idleCommand = new CreatureGoodInputAIIdleCommand(this);
							commandList[0] = idleCommand;
						}

						break;

					case CreatureGoodInputAICommandType.POINTTO:
						if(pointToCommand == null) {
							pointToCommand = new CreatureGoodInputAIPointToCommand(this);
							commandList[1] = pointToCommand;
						}

						break;

					case CreatureGoodInputAICommandType.POINTAT:
						if(pointAtCommand == null) {
							pointAtCommand = new CreatureGoodInputAIPointAtCommand(this);
							commandList[2] = pointAtCommand;
						}

						break;

					case CreatureGoodInputAICommandType.SINGLEFOOTSPIN:
						if(singleFootSpinCommand == null) {
							singleFootSpinCommand = new CreatureGoodInputAISingleFootSpinCommand(this);
							commandList[3] = singleFootSpinCommand;
						}

						break;

					case CreatureGoodInputAICommandType.STEPON:
						if(stepOnCommand == null) {
							stepOnCommand = new CreatureGoodInputAIStepOnCommand(this);
							commandList[4] = stepOnCommand;
						}

						break;

					case CreatureGoodInputAICommandType.WAVEAT:
						if(waveAtCommand == null) {
							waveAtCommand = new CreatureGoodInputAIWaveAtCommand(this);
							commandList[5] = waveAtCommand;
						}

						break;

					case CreatureGoodInputAICommandType.WALKTO:
						if(walkToCommand == null) {
							walkToCommand = new CreatureGoodInputAIWalkToCommand(this);
							commandList[6] = walkToCommand;
						}

						break;

					case CreatureGoodInputAICommandType.WALKALONGCURVE:
						if(walkAlongCurveCommand == null) {
							walkAlongCurveCommand = new CreatureGoodInputAIWalkAlongCurveCommand(this);
							commandList[7] = walkAlongCurveCommand;
						}

						break;

					case CreatureGoodInputAICommandType.SQUATTO:
						if(squatToCommand == null) {
							squatToCommand = new CreatureGoodInputAISquatToCommand(this);
							commandList[8] = squatToCommand;
						}

						break;

					case CreatureGoodInputAICommandType.SQUATAT:
						if(squatAtCommand == null) {
							squatAtCommand = new CreatureGoodInputAISquatAtCommand(this);
							commandList[9] = squatAtCommand;
						}

						break;

					case CreatureGoodInputAICommandType.DOUBLEFOOTSPIN:
						if(doubleFootSpinCommand == null) {
							doubleFootSpinCommand = new CreatureGoodInputAIDoubleFootSpinCommand(this);
							commandList[10] = doubleFootSpinCommand;
						}

						break;

					case CreatureGoodInputAICommandType.SLIDETO:
						if(slideToCommand == null) {
							slideToCommand = new CreatureGoodInputAISlideToCommand(this);
							commandList[11] = slideToCommand;
						}

						break;

					case CreatureGoodInputAICommandType.SLIDEALONGCURVE:
						if(slideAlongCurveCommand == null) {
							slideAlongCurveCommand = new CreatureGoodInputAISlideAlongCurveCommand(this);
							commandList[12] = slideAlongCurveCommand;
						}

						break;
				}

				// Assigned after the switch so any value outside the listed cases still changes
				// the type, with no object created for it.
				_commandType = value;
			}
		}

		/// <summary>
		/// Resolves through commandList by enum value, so it returns null for a type whose setter
		/// has never run since Init.
		/// </summary>
		public CreatureGoodInputAICommand commandRuntime {
			get {
				return commandList[(int)commandType];
			}
		}

		public int commandRuntimeActiveFrame {
			get {
				return commandActiveFrameList[(int)commandType];
			}
		}

		/// <summary>
		/// Reads completeTag from the current command, which throws if that slot is still null.
		/// </summary>
		public bool commandRuntimeCompleteTag {
			get {
				return commandList[(int)commandType].completeTag;
			}
		}

		// ai行为合集
		public CreatureGoodInputAIIdleUnit idleUnit;
		public CreatureGoodInputAIPointToUnit pointToUnit;
		public CreatureGoodInputAIWalkToUnit walkToUnit;
		public CreatureGoodInputAIStepOnUnit stepOnUnit;
		public CreatureGoodInputAISlideToUnit slideToUnit;
		public CreatureGoodInputAISquatToUnit squatToUnit;

		// ai行为集
		[System.NonSerialized] public List<CreatureGoodInputAIUnit> unitList = new List<CreatureGoodInputAIUnit>();
		/// <summary>
		/// Per-unit active tick counts, maintained like the command counters but private, so
		/// nothing outside the class reads them.
		/// </summary>
		[System.NonSerialized] List<int> unitActiveFrameList = new List<int>();
		[System.NonSerialized] public List<int> unitInactiveFrameList = new List<int>();

		CreatureGoodInputAIUnitType _unitType;

		/// <summary>
		/// Works like commandType over unitList, which Init sizes to 6. SLIDETO writes slot 5 and
		/// SQUATTO slot 4, while UnitFixedUpdate reads slot (int)unitType, so those slots must
		/// match the enum values.
		/// </summary>
		public CreatureGoodInputAIUnitType unitType {
			get {
				return _unitType;
			}
			set {
				switch(value) {
					case CreatureGoodInputAIUnitType.IDLE:
						if(idleUnit == null) {
							idleUnit = new CreatureGoodInputAIIdleUnit(this);
							unitList[0] = idleUnit;
						}

						break;

					case CreatureGoodInputAIUnitType.POINTTO:
						if(pointToUnit == null) {
							pointToUnit = new CreatureGoodInputAIPointToUnit(this);
							unitList[1] = pointToUnit;
						}

						break;

					case CreatureGoodInputAIUnitType.WALKTO:
						if(walkToUnit == null) {
							walkToUnit = new CreatureGoodInputAIWalkToUnit(this);
							unitList[2] = walkToUnit;
						}

						break;

					case CreatureGoodInputAIUnitType.STEPON:
						if(stepOnUnit == null) {
							stepOnUnit = new CreatureGoodInputAIStepOnUnit(this);
							unitList[3] = stepOnUnit;
						}

						break;

					case CreatureGoodInputAIUnitType.SLIDETO:
						if(slideToUnit == null) {
							slideToUnit = new CreatureGoodInputAISlideToUnit(this);
							unitList[5] = slideToUnit;
						}

						break;

					case CreatureGoodInputAIUnitType.SQUATTO:
						if(squatToUnit == null) {
							squatToUnit = new CreatureGoodInputAISquatToUnit(this);
							unitList[4] = squatToUnit;
						}

						break;
				}

				_unitType = value;
			}
		}

		/// <summary>
		/// Identifies this component to the creature's component system as the good-input AI.
		/// </summary>
		public override CreatureComponentType ComponentType {
			get {
				return CreatureComponentType.CCT_GoodInputAI;
			}
		}

		/// <summary>
		/// Nothing is reset on respawn: the current command, unit, lists and counters carry over.
		/// </summary>
		public override void OnRespawn() {
		}

		/// <summary>
		/// Must run before any command method or tick, because the lists are filled here and the
		/// collaborator references are cached here.
		/// </summary>
		public override void Init(EntityID id, int tickID) {
			base.Init(id, tickID);

			aiInput = creature.GetComponent<CreatureAIInput>();
			ragdoll = creature.ragdoll;
			skeleton = creature.skeleton;
			goodAttach = creature.attach;
			goodMotion = creature.motion;
			gravityForceController = creature.gravityForceController;
			// body is created after the cached references so its constructor can already use them.
			body = new CreatureBodyGoodInputAI(this);

			// Pre-fills 13 null command slots and zeroed counters; the type setters only overwrite
			// existing indices and never Add.
			for(int i = 0; i < 13; i++) {
				commandList.Add(null);
				commandActiveFrameList.Add(0);
				commandInactiveFrameList.Add(0);
			}

			for(int i = 0; i < 6; i++) {
				unitList.Add(null);
				unitActiveFrameList.Add(0);
				unitInactiveFrameList.Add(0);
			}

			// Setting both types to IDLE creates the idle command and idle unit, so the first Tick
			// has non-null objects to call.
			commandType = CreatureGoodInputAICommandType.IDLE;
			unitType = CreatureGoodInputAIUnitType.IDLE;
		}

		/// <summary>
		/// The step order matters. Camera rotations are refreshed before the unit converts world
		/// directions with worldToCameraRotation. The command ticks before the unit, and the unit
		/// writes body.sticks before InputFixedUpdate copies them out.
		/// </summary>
		public override void Tick(int tickID) {
			// Without game authority the whole tick is skipped, including the frame counters and
			// the debug log.
			if(!gameAuthority) {
				return;
			}

			if(s) {
				Debug.Log(commandType);
			}

			base.Tick(tickID);

			// The first four updates each test the throttle separately. Since
			// creatureLogic.executionNPCCount and TimeCounter.TickID are read the same way within
			// one tick, they run or skip together.
			CameraFixedUpdate();
			CommandFixedUpdate();
			UnitFixedUpdate();
			InputFixedUpdate();
			TimeFixedUpdate();
		}

		void CameraFixedUpdate() {
			if(GetOptimizationCalculationIgnoreTag()) {
				return;
			}

			// Stores both the stick camera rotation and its inverse; units use the inverse to turn
			// world-space stick directions into camera space.
			body.cameraToWorldRotation = creature.motion.body.inputStickCamRotation;
			body.worldToCameraRotation = Quaternion.Inverse(creature.motion.body.inputStickCamRotation);
		}

		void CommandFixedUpdate() {
			if(GetOptimizationCalculationIgnoreTag()) {
				return;
			}

			// Only the current command is ticked; other command objects keep their state but do
			// not advance.
			commandList[(int)commandType].Tick();
		}

		void UnitFixedUpdate() {
			if(GetOptimizationCalculationIgnoreTag()) {
				return;
			}

			// Runs the current unit, which is what actually writes body.sticks.
			unitList[(int)unitType].Tick();
		}

		void InputFixedUpdate() {
			if(GetOptimizationCalculationIgnoreTag()) {
				return;
			}

			// Copies exactly two sticks. On skipped ticks aiInput keeps the values from the last
			// update that ran.
			for(int j = 0; j < 2; j++) {
				aiInput.sticks[j] = body.sticks[j];
			}
		}

		/// <summary>
		/// Not throttled, so the counters measure authoritative ticks, not throttled updates.
		/// </summary>
		void TimeFixedUpdate() {
			// Example: a command stays current for three ticks, so its active count reaches 3 and
			// its inactive count stays 0. Once another command becomes current, its active count
			// drops to 0 and its inactive count grows by 1 per tick.
			for(int i = 0; i < commandInactiveFrameList.Count; i++) {
				commandInactiveFrameList[i] = ((int)commandType == i) ? 0 : commandInactiveFrameList[i] + 1;
			}

			for(int i = 0; i < commandActiveFrameList.Count; i++) {
				commandActiveFrameList[i] = ((int)commandType == i) ? commandActiveFrameList[i] + 1 : 0;
			}

			for(int i = 0; i < unitInactiveFrameList.Count; i++) {
				unitInactiveFrameList[i] = ((int)unitType == i) ? 0 : unitInactiveFrameList[i] + 1;
			}

			for(int i = 0; i < unitActiveFrameList.Count; i++) {
				unitActiveFrameList[i] = ((int)unitType == i) ? unitActiveFrameList[i] + 1 : 0;
			}
		}

		// AI指令

		public void IdleCommand(
			Vector3 targetDestination,
			int targetWalkLimbSwitchFrame,
			float targetWalkSleepDistance,
			float targetWalkAwakeDistance,
			int targetCommandId
		) {
			// As in every command method below, commandType is set before the command field is
			// touched, because the setter is what creates that field on first use. Load is called
			// only after all parameters are set.
			if(s) {
				Debug.Log("IDLE COMMAND");
			}

			commandRuntimeId = targetCommandId;
			commandType = CreatureGoodInputAICommandType.IDLE;
			idleCommand.SetDestination(targetDestination);
			idleCommand.SetLimbSwitchFrame(targetWalkLimbSwitchFrame);
			idleCommand.SetWalkDistance(targetWalkSleepDistance, targetWalkAwakeDistance);
			idleCommand.Load();
		}

		/// <summary>
		/// Configures the limb to point, its angle, the world direction and the walk/step
		/// thresholds. targetCommandId is optional here and defaults to -1.
		/// </summary>
		public void PointToCommand(
			int targetLimbIndex,
			float targetLimbAngle,
			Vector3 targetLimbDirection,
			Vector3 targetDestination,
			int targetWalkLimbSwitchFrame,
			float targetWalkSleepDistance,
			float targetWalkAwakeDistance,
			float targetStepSleepDistance,
			float targetStepAwakeDistance,
			int targetCommandId = -1
		) {
			commandRuntimeId = targetCommandId;
			commandType = CreatureGoodInputAICommandType.POINTTO;
			pointToCommand.SetLimbIndex(targetLimbIndex);
			pointToCommand.SetLimbAngle(targetLimbAngle);
			pointToCommand.SetLimbDirection(targetLimbDirection);
			pointToCommand.SetDestination(targetDestination);
			pointToCommand.SetWalkLimbSwitchFrame(targetWalkLimbSwitchFrame);
			pointToCommand.SetWalkDistance(targetWalkSleepDistance, targetWalkAwakeDistance);
			pointToCommand.SetStepDistance(targetStepSleepDistance, targetStepAwakeDistance);
			pointToCommand.Load();
		}

		/// <summary>
		/// Like PointToCommand, but the pointing direction comes from an aim Transform and an angle
		/// step instead of a fixed vector.
		/// </summary>
		public void PointAtCommand(
			Transform targetAimTransform,
			float targetAimAngleStep,
			int targetLimbIndex,
			float targetLimbAngle,
			Vector3 targetDestination,
			int targetWalkLimbSwitchFrame,
			float targetWalkSleepDistance,
			float targetWalkAwakeDistance,
			float targetStepSleepDistance,
			float targetStepAwakeDistance,
			int targetCommandId
		) {
			commandRuntimeId = targetCommandId;
			commandType = CreatureGoodInputAICommandType.POINTAT;
			pointAtCommand.SetAimTransform(targetAimTransform);
			pointAtCommand.SetAimAngleStep(targetAimAngleStep);
			pointAtCommand.SetLimbIndex(targetLimbIndex);
			pointAtCommand.SetLimbAngle(targetLimbAngle);
			pointAtCommand.SetDestination(targetDestination);
			pointAtCommand.SetWalkLimbSwitchFrame(targetWalkLimbSwitchFrame);
			pointAtCommand.SetWalkDistance(targetWalkSleepDistance, targetWalkAwakeDistance);
			pointAtCommand.SetStepDistance(targetStepSleepDistance, targetStepAwakeDistance);
			pointAtCommand.Load();
		}

		/// <summary>
		/// Spins about one limb at a given angular speed, after walk and step distances decide how
		/// it reaches the destination.
		/// </summary>
		public void SingleFootSpinCommand(
			int targetLimbIndex,
			float targetLimbAngularSpeed,
			Vector3 targetDestination,
			int targetWalkLimbSwitchFrame,
			float targetWalkSleepDistance,
			float targetWalkAwakeDistance,
			float targetStepSleepDistance,
			float targetStepAwakeDistance,
			int targetCommandId
		) {
			commandRuntimeId = targetCommandId;
			commandType = CreatureGoodInputAICommandType.SINGLEFOOTSPIN;
			singleFootSpinCommand.SetLimbIndex(targetLimbIndex);
			singleFootSpinCommand.SetLimbAngularSpeed(targetLimbAngularSpeed);
			singleFootSpinCommand.SetDestination(targetDestination);
			singleFootSpinCommand.SetWalkLimbSwitchFrame(targetWalkLimbSwitchFrame);
			singleFootSpinCommand.SetWalkDistance(targetWalkSleepDistance, targetWalkAwakeDistance);
			singleFootSpinCommand.SetStepDistance(targetStepSleepDistance, targetStepAwakeDistance);
			singleFootSpinCommand.Load();
		}

		/// <summary>
		/// Only one pair of distances is passed on here, through SetDistance; there are no separate
		/// step thresholds.
		/// </summary>
		public void StepOnCommand(
			Vector3 targetDestination,
			int targetStepLimbIndex,
			int targetWalkLimbSwitchFrame,
			float targetWalkSleepDistance,
			float targetWalkAwakeDistance,
			int targetCommandId
		) {
			commandRuntimeId = targetCommandId;
			commandType = CreatureGoodInputAICommandType.STEPON;
			stepOnCommand.SetDestination(targetDestination);
			stepOnCommand.SetStepLimbIndex(targetStepLimbIndex);
			stepOnCommand.SetWalkLimbSwitchFrame(targetWalkLimbSwitchFrame);
			stepOnCommand.SetDistance(targetWalkSleepDistance, targetWalkAwakeDistance);
			stepOnCommand.Load();
		}

		/// <summary>
		/// Waves one limb toward an aim Transform between a minimum and maximum angle, re-targeting
		/// every targetIntervalFrame, with the given transition type between the two angles.
		/// </summary>
		public void WaveAtCommand(
			Transform targetAimTransform,
			int targetIntervalFrame,
			int targetLimbIndex,
			float targetAngleMin,
			float targetAngleMax,
			CreatureGoodInputAIWaveAngleTransitionType targetAngleTransitionType,
			Vector3 targetDestination,
			int targetWalkLimbSwitchFrame,
			float targetWalkSleepDistance,
			float targetWalkAwakeDistance,
			float targetStepSleepDistance,
			float targetStepAwakeDistance,
			int targetCommandId
		) {
			commandRuntimeId = targetCommandId;
			commandType = CreatureGoodInputAICommandType.WAVEAT;
			waveAtCommand.SetAimTransform(targetAimTransform);
			waveAtCommand.SetIntervalFrame(targetIntervalFrame);
			waveAtCommand.SetLimbIndex(targetLimbIndex);
			waveAtCommand.SetAngle(targetAngleMin, targetAngleMax);
			waveAtCommand.SetAngleTransitionType(targetAngleTransitionType);
			waveAtCommand.SetDestination(targetDestination);
			waveAtCommand.SetWalkLimbSwitchFrame(targetWalkLimbSwitchFrame);
			waveAtCommand.SetWalkDistance(targetWalkSleepDistance, targetWalkAwakeDistance);
			waveAtCommand.SetStepDistance(targetStepSleepDistance, targetStepAwakeDistance);
			waveAtCommand.Load();
		}

		/// <summary>
		/// Plain walk to a destination. limbSwitchFrame and the sleep/awake distances go straight
		/// to the command.
		/// </summary>
		public void WalkToCommand(
			Vector3 targetDestination,
			int targetLimbSwitchFrame,
			float targetSleepDistance,
			float targetAwakeDistance,
			int targetCommandId = -1
		) {
			commandRuntimeId = targetCommandId;
			commandType = CreatureGoodInputAICommandType.WALKTO;
			walkToCommand.SetDestination(targetDestination);
			walkToCommand.SetLimbSwitchFrame(targetLimbSwitchFrame);
			walkToCommand.SetDistance(targetSleepDistance, targetAwakeDistance);
			walkToCommand.Load();
		}

		/// <summary>
		/// Walks along a spline toward a destination, using the same limb switch and distance
		/// parameters as WalkToCommand.
		/// </summary>
		public void WalkAlongCurveCommand(
			Spline targetSpline,
			Vector3 targetDestination,
			int targetLimbSwitchFrame,
			float targetSleepDistance,
			float targetAwakeDistance,
			int targetCommandId
		) {
			commandRuntimeId = targetCommandId;
			commandType = CreatureGoodInputAICommandType.WALKALONGCURVE;
			walkAlongCurveCommand.SetSpline(targetSpline);
			walkAlongCurveCommand.SetDestination(targetDestination);
			walkAlongCurveCommand.SetLimbSwitchFrame(targetLimbSwitchFrame);
			walkAlongCurveCommand.SetDistance(targetSleepDistance, targetAwakeDistance);
			walkAlongCurveCommand.Load();
		}

		/// <summary>
		/// Note that the face direction is set before the squat angle here, while SquatAtCommand
		/// sets the aim transform first.
		/// </summary>
		public void SquatToCommand(
			float targetSquatAngle,
			Vector3 targetFaceDirection,
			Vector3 targetDestination,
			int targetWalkLimbSwitchFrame,
			float targetWalkSleepDistance,
			float targetWalkAwakeDistance,
			int targetCommandId
		) {
			commandRuntimeId = targetCommandId;
			commandType = CreatureGoodInputAICommandType.SQUATTO;
			squatToCommand.SetFaceDirection(targetFaceDirection);
			squatToCommand.SetSquatAngle(targetSquatAngle);
			squatToCommand.SetDestination(targetDestination);
			squatToCommand.SetWalkLimbSwitchFrame(targetWalkLimbSwitchFrame);
			squatToCommand.SetWalkDistance(targetWalkSleepDistance, targetWalkAwakeDistance);
			squatToCommand.Load();
		}

		/// <summary>
		/// Squats while facing an aim Transform instead of a fixed direction.
		/// </summary>
		public void SquatAtCommand(
			Transform targetAimTransform,
			float targetSquatAngle,
			Vector3 targetDestination,
			int targetWalkLimbSwitchFrame,
			float targetWalkSleepDistance,
			float targetWalkAwakeDistance,
			int targetCommandId
		) {
			commandRuntimeId = targetCommandId;
			commandType = CreatureGoodInputAICommandType.SQUATAT;
			squatAtCommand.SetAimTransform(targetAimTransform);
			squatAtCommand.SetSquatAngle(targetSquatAngle);
			squatAtCommand.SetDestination(targetDestination);
			squatAtCommand.SetWalkLimbSwitchFrame(targetWalkLimbSwitchFrame);
			squatAtCommand.SetWalkDistance(targetWalkSleepDistance, targetWalkAwakeDistance);
			squatAtCommand.Load();
		}

		/// <summary>
		/// Holds a squat angle and spins both feet at the given angular speed.
		/// </summary>
		public void DoubleFootSpinCommand(
			float targetSquatAngle,
			float targetLimbAngularSpeed,
			Vector3 targetDestination,
			int targetWalkLimbSwitchFrame,
			float targetWalkSleepDistance,
			float targetWalkAwakeDistance,
			int targetCommandId
		) {
			commandRuntimeId = targetCommandId;
			commandType = CreatureGoodInputAICommandType.DOUBLEFOOTSPIN;
			doubleFootSpinCommand.SetSquatAngle(targetSquatAngle);
			doubleFootSpinCommand.SetLimbAngularSpeed(targetLimbAngularSpeed);
			doubleFootSpinCommand.SetDestination(targetDestination);
			doubleFootSpinCommand.SetWalkLimbSwitchFrame(targetWalkLimbSwitchFrame);
			doubleFootSpinCommand.SetWalkDistance(targetWalkSleepDistance, targetWalkAwakeDistance);
			doubleFootSpinCommand.Load();
		}

		/// <summary>
		/// targetPredictionTime defaults to 0.05 seconds. The command is expected to pass it on to
		/// the slide unit, which extrapolates the core's position by that time.
		/// </summary>
		public void SlideToCommand(
			Vector3 targetDestination,
			float targetSquatAngle,
			float targetSleepDistance,
			float targetAwakeDistance,
			float targetPredictionTime = 0.05f,
			int targetCommandId = -1
		) {
			commandRuntimeId = targetCommandId;
			commandType = CreatureGoodInputAICommandType.SLIDETO;
			slideToCommand.SetDestination(targetDestination);
			slideToCommand.SetSquatAngle(targetSquatAngle);
			slideToCommand.SetDistance(targetSleepDistance, targetAwakeDistance);
			slideToCommand.SetPredictionTime(targetPredictionTime);
			slideToCommand.Load();
		}

		/// <summary>
		/// Curve version of SlideToCommand, but here every parameter is required.
		/// </summary>
		public void SlideAlongCurveCommand(
			Spline targetSpline,
			Vector3 targetDestination,
			float targetSquatAngle,
			float targetSleepDistance,
			float targetAwakeDistance,
			float targetPredictionTime,
			int targetCommandId
		) {
			commandRuntimeId = targetCommandId;
			commandType = CreatureGoodInputAICommandType.SLIDEALONGCURVE;
			slideAlongCurveCommand.SetSpline(targetSpline);
			slideAlongCurveCommand.SetDestination(targetDestination);
			slideAlongCurveCommand.SetSquatAngle(targetSquatAngle);
			slideAlongCurveCommand.SetDistance(targetSleepDistance, targetAwakeDistance);
			slideAlongCurveCommand.SetPredictionTime(targetPredictionTime);
			slideAlongCurveCommand.Load();
		}

		// 功能性函数

		public bool GetOptimizationCalculationIgnoreTag() {
			// Returns true to mean skip this tick. Adding executionNPCCount offsets creatures so
			// they do not all compute on the same tick. Example with interval 4 and count 1: (1 +
			// TickID) % 4 is 0 at TickID 3, 7, 11, so work runs only on those ticks.
			if((creature.creatureLogic.executionNPCCount + TimeCounter.TickID) % optimizationCalculationIntervalFrame != 0) {
				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// Fallback unit: it produces no stick input.
	/// </summary>
	public class CreatureGoodInputAIIdleUnit : CreatureGoodInputAIUnit
	{
		public override CreatureGoodInputAIUnitType type {
			get {
				return CreatureGoodInputAIUnitType.IDLE;
			}
		}

		public CreatureGoodInputAIIdleUnit(CreatureGoodInputAI cGIAI):base(cGIAI) {
		}

		/// <summary>
		/// Zeroing both sticks every time it runs means aiInput receives neutral input after the
		/// next throttled copy.
		/// </summary>
		public override void Tick() {
			for(int i = 0; i < 2; i++) {
				ai.body.sticks[i] = Vector2.zero;
			}
		}
	}

	/// <summary>
	/// Tilts one stick in a horizontal world direction, with a length set by the requested limb
	/// angle, and keeps the other stick at zero.
	/// </summary>
	public class CreatureGoodInputAIPointToUnit : CreatureGoodInputAIUnit
	{
		public int limbIndex = 0;
		public float limbAngle = 0;
		// 从body到limb指向末端
		public Vector3 limbDir = Vector3.forward;

		/// <summary>
		/// Captured once when the unit is constructed, so later changes to Physics.gravity are not
		/// picked up.
		/// </summary>
		Vector3 curGravityDir = Physics.gravity.normalized;

		public override CreatureGoodInputAIUnitType type {
			get {
				return CreatureGoodInputAIUnitType.POINTTO;
			}
		}

		public CreatureGoodInputAIPointToUnit(CreatureGoodInputAI cGIAI):base(cGIAI) {
		}

		/// <summary>
		/// Only 0 and 1 are accepted; any other index is ignored and the previous limb stays
		/// selected.
		/// </summary>
		public void SetLimbIndex(int targetLimbIndex) {
			if(targetLimbIndex < 0 || targetLimbIndex >= 2) {
				return;
			}

			limbIndex = targetLimbIndex;
		}

		/// <summary>
		/// Clamped to 0..alignLegStepReachAngleDefaultBase, so Tick's ratio never exceeds 1 after
		/// this setter runs.
		/// </summary>
		public void SetLimbAngle(float targetLimbAngle) {
			limbAngle = Mathf.Clamp(targetLimbAngle, 0, goodMotion.body.alignLegStepReachAngleDefaultBase);
		}

		// targetLimbDirection是世界坐标到末端
		public void SetLimbDirection(Vector3 targetLimbDirection) {
			// The vertical component is dropped before normalizing. A purely vertical input
			// normalizes to the zero vector, so the stick then stays at rest.
			limbDir = Vector3.ProjectOnPlane(targetLimbDirection, curGravityDir).normalized;
		}

		public override void Tick() {
			// Stick length is the angle as a fraction of the reach angle. Example: a reach base of
			// 60 and limbAngle 30 give 0.5 times limbDir.
			Vector3 worldHorDirStick = Mathf.Clamp01(limbAngle / goodMotion.body.alignLegStepReachAngleDefaultBase) * limbDir;

			for(int i = 0; i < 2; i++) {
				if(i == limbIndex) {
					// Converts from world space to the camera frame, because the stored sticks are
					// read as camera-relative input.
					ai.body.sticks[i] = ai.body.worldToCameraRotation * worldHorDirStick;
				} else {
					ai.body.sticks[i] = Vector2.zero;
				}
			}
		}
	}

	/// <summary>
	/// Points both sticks toward a predicted destination and spreads them sideways by an amount set
	/// by slideAngle.
	/// </summary>
	public class CreatureGoodInputAISlideToUnit : CreatureGoodInputAIUnit
	{
		public Vector3 destination = Vector3.zero;
		public float slideAngle = 60;
		/// <summary>
		/// Seconds of extrapolation along the core velocity. 0 aims from the current core position.
		/// </summary>
		public float predictionTime = 0.05f;

		/// <summary>
		/// Fixed at construction, like in the point unit.
		/// </summary>
		Vector3 curGravityDir = Physics.gravity.normalized;

		public override CreatureGoodInputAIUnitType type {
			get {
				return CreatureGoodInputAIUnitType.SLIDETO;
			}
		}

		public CreatureGoodInputAISlideToUnit(CreatureGoodInputAI cGIAI):base(cGIAI) {
		}

		public void SetDestination(Vector3 targetDestination) {
			destination = targetDestination;
		}

		public void SetSlideAngle(float targetSlideAngle) {
			// Clamped to 0..alignLegSquatFreeAngleBase. The default of 60 is not clamped until
			// this setter is called.
			slideAngle = Mathf.Clamp(targetSlideAngle, 0, ai.goodMotion.body.alignLegSquatFreeAngleBase);
		}

		public void SetPredictionTime(float targetPredictionTime) {
			// Negative times are raised to 0, so the extrapolation never points backwards along
			// the velocity.
			predictionTime = Mathf.Max(targetPredictionTime, 0);
		}

		/// <summary>
		/// Recomputes the sticks on every call from the core part's live position and velocity.
		/// </summary>
		public override void Tick() {
			StickFixedUpdate();
		}

		void StickFixedUpdate() {
			// Aims from where the core will be after predictionTime, not where it is now, then
			// keeps only the horizontal part. If the destination is straight above or below that
			// point, the result is zero and both sticks get only the sideways part.
			Vector3 worldHorDirDestination = Vector3.ProjectOnPlane(destination - (ai.creature.core.corePart.position + ai.creature.core.corePart.velocity * predictionTime), curGravityDir).normalized;
			Vector3 worldHorDir = worldHorDirDestination.normalized;
			// Cross product with the up axis (negative gravity), which gives a horizontal unit
			// vector perpendicular to the travel direction.
			Vector3 worldHorRightwardDir = Vector3.Cross(worldHorDir, - curGravityDir).normalized;

			// upRate squared plus rightRate squared is 1, so each stick has unit length. Example
			// with base 60: slideAngle 30 gives rateF 0.5 and both rates about 0.707; slideAngle 0
			// points both sticks straight at the target.
			float rateF = slideAngle / ai.goodMotion.body.alignLegSquatFreeAngleBase;
			float upRate = Mathf.Sqrt(Mathf.Clamp01(1f - rateF));
			float rightRate = Mathf.Sqrt(Mathf.Clamp01(rateF));

			for(int i = 0; i < 2; i++) {
				// The factor 1 - 2i is +1 for stick 0 and -1 for stick 1, so the two sticks splay
				// symmetrically to opposite sides.
				Vector3 worldDirSquatStick = upRate * worldHorDir + (1 - 2 * i) * rightRate * worldHorRightwardDir;
				ai.body.sticks[i] = ai.body.worldToCameraRotation * worldDirSquatStick;
			}
		}
	}

	/// <summary>
	/// Spreads the two sticks purely sideways relative to a fixed face direction, with no forward
	/// component.
	/// </summary>
	public class CreatureGoodInputAISquatToUnit : CreatureGoodInputAIUnit
	{
		/// <summary>
		/// Starts as the zero vector, which makes the perpendicular and both sticks zero until
		/// SetFaceDirection is called.
		/// </summary>
		public Vector3 faceDirection = Vector3.zero;
		public float squatAngle = 60;

		Vector3 curGravityDir = Physics.gravity.normalized;

		public override CreatureGoodInputAIUnitType type {
			get {
				return CreatureGoodInputAIUnitType.SQUATTO;
			}
		}

		public CreatureGoodInputAISquatToUnit(CreatureGoodInputAI cGIAI):base(cGIAI) {
		}

		public void SetFaceDirection(Vector3 targetFaceDirection) {
			faceDirection = Vector3.ProjectOnPlane(targetFaceDirection, curGravityDir).normalized;
		}

		public void SetSquatAngle(float targetSquatAngle) {
			// Clamped to 0..alignLegSquatFreeAngleBase, so rightRate in StickFixedUpdate stays
			// within 0..1 once this has run.
			squatAngle = Mathf.Clamp(targetSquatAngle, 0, ai.goodMotion.body.alignLegSquatFreeAngleBase);
		}

		public override void Tick() {
			StickFixedUpdate();
		}

		/// <summary>
		/// Unlike the slide unit, there is no destination or prediction; the direction is whatever
		/// was last set.
		/// </summary>
		void StickFixedUpdate() {
			Vector3 worldHorDir = faceDirection;
			Vector3 worldHorRightwardDir = Vector3.Cross(worldHorDir, - curGravityDir).normalized;

			float rateF = squatAngle / ai.goodMotion.body.alignLegSquatFreeAngleBase;
			float upRate = 0f;
			// Linear rather than square-rooted, so stick length equals the angle ratio. Example
			// with base 60: squatAngle 30 gives sticks of length 0.5 on opposite sides.
			float rightRate = rateF;

			for(int i = 0; i < 2; i++) {
				// upRate is 0, so only the sideways term remains. Stick 0 gets +rightRate and
				// stick 1 gets -rightRate along the perpendicular.
				Vector3 worldDirSquatStick = upRate * worldHorDir + (1 - 2 * i) * rightRate * worldHorRightwardDir;
				ai.body.sticks[i] = ai.body.worldToCameraRotation * worldDirSquatStick;
			}
		}
	}
}
