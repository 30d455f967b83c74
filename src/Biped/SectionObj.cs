/*
 * Relays a section's AOI switch to SwitchEvents, invoking onAble with 1 on activation or onDisable
 * with 0 on deactivation, each only when set.
 */
using UnityEngine;

namespace Biped
{
	public class SectionObj : MonoBehaviour
	{
		[ReadOnly]
		public int aoiSection = -1;

		[ReadOnly]
		public int uniqueID = -1;

		public SwitchEvent onAble;

		public SwitchEvent onDisable;

		public void UpdateAOI(bool flag)
		{
			if( flag && onAble != null )
			{
				onAble.Invoke(1);
				return;
			}

			if( !flag && onDisable != null)
			{
				onDisable.Invoke(0);
			}
		}
	}
}
