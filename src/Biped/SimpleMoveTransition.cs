/*
 * Holds three easing curves, one each for translation, rotation and scale, which map segment
 * progress to a blend amount.
 */
using UnityEngine;

namespace Biped
{
	public class SimpleMoveTransition : MonoBehaviour
	{
		public AnimationCurve translateCurve = new AnimationCurve();
		public AnimationCurve rotateCurve = new AnimationCurve();
		public AnimationCurve scaleCurve = new AnimationCurve();


	}
}
