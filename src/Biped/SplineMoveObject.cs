/*
 * Moves a rigidbody along a Spline through a ring of locators, each giving a spline ratio and the
 * frame count needed to reach the next one. Only the authority advances the motion in Tick, and
 * the methods marked with SwitchSynchronizeMethodAttribute change speed, direction, activity or
 * destination. Entering the destination locator sets locatorDestinationReachTag, which halts
 * motion until ResetMove or a new destination clears it.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using Photon.Realtime;

namespace Biped
{
	[SwitchSynchronizeClassAttribute]
	public class SplineMoveObject : EntityLogicComponent
	{
		public override EntityComponentType ComponentType { get => EntityComponentType.ECT_SplineMoveObject; }

		[Header("Basic")]
		public Rigidbody rig;
		public List<SplineMoveLocator> locatorList = new List<SplineMoveLocator>();

		[Header("Rotation")]
		public bool rotateTag;
		public Vector3 rotateTangentAxis = Vector3.forward;
		public Vector3 rotateUpAxis = Vector3.up;

		[Header("Start")]
		public int startLocatorDestinationIndex;

		[Header("Debug")]
		public bool debugTag;
		public float debugRatio;
		[NonSerialized]
		public Vector3 debugCubeOffset = new Vector3(0, -1.5f, 0);
		[NonSerialized]
		public Vector3 debugCubeSize = new Vector3(1, 4, 1);

		[NonSerialized]
		public Spline spline;

		[NonSerialized]
		public bool activateTag = true;
		[NonSerialized]
		public float frameSpeed = 1.0f;
		[NonSerialized]
		public int locatorIndex;
		[NonSerialized]
		public float locatorRatio;
		[NonSerialized]
		public bool locatorDestinationReachTag;
		[NonSerialized]
		public int locatorDestinationIndex;

		public override void Init(EntityID id, int tickID)
		{
			base.Init(id, tickID);
			spline = GetComponent<Spline>();
			locatorDestinationIndex = startLocatorDestinationIndex;
		}
		public override void Tick(int tickID)
		{
			if (gameAuthority)
			{
				MoveFixedUpdate();
			}
		}

		void MoveFixedUpdate()
		{
			if (!spline || !rig) { return; }
			if (locatorList.Count < 2) { return; }
			if (!activateTag) { return; }
			if (locatorDestinationReachTag) { return; }
			if (frameSpeed == 0) { return; }

			int previousLocatorIndex = locatorIndex;
			// Advances by frameSpeed divided by the locator's frame count, which is taken as at
			// least 1; e.g. frame 60 and speed 1 adds 1/60 per tick. Clamping discards any
			// overshoot past the boundary.
			locatorRatio = Mathf.Clamp01(locatorRatio + frameSpeed / Mathf.Max(locatorList[locatorIndex].frame, 1));
			if (frameSpeed > 0)
			{
				if (locatorRatio >= 1.0f)
				{
					locatorRatio = 0.0f;
					// Wraps past the last locator to 0, so the last span runs from the last
					// locator back to the first.
					locatorIndex = (locatorIndex + 1) % locatorList.Count;
				}
			}
			else
			{
				if (locatorRatio <= 0.0f)
				{
					locatorRatio = 1.0f;
					// Going backward, the index steps down with wraparound and starts at the far
					// end of the new span.
					locatorIndex = (locatorIndex - 1 + locatorList.Count) % locatorList.Count;
				}
			}
			// The destination counts only on the tick the index changes into it; an out-of-range
			// destination, such as -1, never stops the motion.
			if (locatorDestinationIndex >= 0 && locatorDestinationIndex < locatorList.Count)
			{
				if (locatorIndex != previousLocatorIndex && locatorIndex == locatorDestinationIndex) { locatorDestinationReachTag = true; }
			}


			float curvedRatio = locatorList[locatorIndex].curveTag ? locatorList[locatorIndex].curve.Evaluate(locatorRatio) : locatorRatio;
			// Blends between this locator's spline ratio and the next one's, using the progress
			// after the optional curve.
			float realRatio = Mathf.Lerp(locatorList[locatorIndex].ratio, locatorList[(locatorIndex + 1) % locatorList.Count].ratio, curvedRatio);

			// Spline results are in the spline's local space and are converted to world space.
			Vector3 pos = spline.transform.TransformPoint(spline.GetLocationAlongSpline(realRatio));
			Vector3 tangentDir = spline.transform.TransformVector(spline.GetTangentAlongSpline(realRatio));

			//位置
			rig.MovePosition(pos);

			//朝向
			if (rotateTag)
			{
				Vector3 dir = Physics.gravity.normalized;
				Quaternion upByAxis = Quaternion.LookRotation(rotateTangentAxis, rotateUpAxis);
				Quaternion upByTangent = Quaternion.LookRotation(tangentDir.normalized, -dir);

				// The final rotation maps rotateTangentAxis onto the spline tangent and
				// rotateUpAxis onto the direction opposite gravity.
				rig.MoveRotation(upByTangent * Quaternion.Inverse(upByAxis));
			}			
		}
		
		[SwitchSynchronizeMethodAttribute]
		public void SetFrameSpeed(float targetFrameSpeed)
		{
			if (gameAuthority) { frameSpeed = targetFrameSpeed; }
		}
		[SwitchSynchronizeMethodAttribute]
		public void ReverseFrameSpeed()
		{
			if (gameAuthority) { frameSpeed = -frameSpeed; }
		}
		[SwitchSynchronizeMethodAttribute]
		public void StartMove()
		{
			if (gameAuthority) { activateTag = true; }
		}
		[SwitchSynchronizeMethodAttribute]
		public void StopMove()
		{
			if (gameAuthority) { activateTag = false; }
		}
		[SwitchSynchronizeMethodAttribute]
		public void ResetMove()
		{
			if (gameAuthority)
			{
				// Returns to the first locator at forward speed 1; activateTag is left as it is.
				frameSpeed = 1.0f;

				locatorIndex = 0;
				locatorRatio = 0.0f;
				locatorDestinationIndex = startLocatorDestinationIndex;
				locatorDestinationReachTag = false;
			}
		}

		[SwitchSynchronizeMethodAttribute]
		public void SetLocatorDestinationIndex(int targetLocatorDestinationIndex)
		{
			if (gameAuthority)
			{
				// While the current destination is valid, setting the same index again keeps the
				// reach flag, so an object that has arrived stays stopped; any other index clears
				// the flag.
				if (locatorDestinationIndex >= 0 && locatorDestinationIndex < locatorList.Count)
				{
					if (targetLocatorDestinationIndex != locatorDestinationIndex)
					{
						locatorDestinationReachTag = false;
						locatorDestinationIndex = targetLocatorDestinationIndex;
					}
				}
				else
				{
					locatorDestinationReachTag = false;
					locatorDestinationIndex = targetLocatorDestinationIndex;
				}

			}
		}		

		public void OnDrawGizmos()
		{
			if (!debugTag) { return; }

			if (locatorList.Count == 0) { return; }
			// The Spline is looked up here because the field is only set in Init.
			Spline spline = GetComponent<Spline>();
			if (!spline) { return; }

			// The integer part of debugRatio picks the locator and the remainder is the progress
			// within it, e.g. 2.25 gives locator 2 at 0.25.
			int index = Mathf.Clamp(Mathf.FloorToInt(debugRatio), 0, locatorList.Count - 1);
			float frame = debugRatio - index;

			float curvedRatio = locatorList[index].curveTag ? locatorList[index].curve.Evaluate(frame) : frame;
			float realRatio = Mathf.Lerp(locatorList[index].ratio, locatorList[(index + 1) % locatorList.Count].ratio, curvedRatio);

			Vector3 pos = spline.transform.TransformPoint(spline.GetLocationAlongSpline(realRatio));

			Vector3 cubePos = pos + spline.transform.TransformVector(debugCubeOffset);

			Gizmos.color = Color.cyan;
			Gizmos.DrawCube(cubePos, debugCubeSize);
		}
	}

	[System.Serializable]
	public class SplineMoveLocator
	{
		/// <summary>
		/// The position on the spline that is passed to GetLocationAlongSpline.
		/// </summary>
		public float ratio;

		public bool curveTag;
		public AnimationCurve curve = new AnimationCurve();

		/// <summary>
		/// The ticks needed to reach the next locator at frameSpeed 1.
		/// </summary>
		public int frame = 60;
	}





}
