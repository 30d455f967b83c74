/*
 * An IActionMotionUnit with no state and an empty constructor.
 */
using UnityEngine;

namespace Biped
{
	public class SnapActionUnit : IActionMotionUnit
	{
		
		public SnapActionUnit ()
		{
		}
	}
}
