/*
 * A wind-type area (areaType returns WIND) that stores settings for a pushing force: strength,
 * reach, force mode, a distance curve, a cover layer and distance, controller vibration values and
 * a creature filter list. Its force direction is the object's world up axis, and subclasses may
 * override it. Update does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
	public class ConstantForceArea : global::Biped.Area
	{
		public float force = 10f;
		public float distance = 10f;
		public ForceMode forceMode;
		public AnimationCurve distanceForceCurve = new AnimationCurve();
		public GameObjectMatcher matcher = new GameObjectMatcher();
		public LayerMask coverLayer;
		public float valideCoverDistance = 1f;
		public float leftMotorVibrationIntensity = 0.2f;
		public float rightMotorVibrationIntensity = 0.2f;
		[NonSerialized]
		public List<global::Biped.Creature> filterCreature = new List<global::Biped.Creature>();
		public int leftMotorVibrationFrame;
		public int rightMotorVibrationFrame;

		public override global::Biped.AreaType areaType
		{
			get
			{
				return global::Biped.AreaType.WIND;
			}
		}

		/// <summary>
		/// Returns the transform's up vector in world space. ExplosiveArea does not override this,
		/// so it pushes the same way.
		/// </summary>
		public virtual Vector3 GetForceDirection()
		{
			return base.transform.up;
		}

		private void Update()
		{
		}
	}
}
