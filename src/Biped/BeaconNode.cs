/*
 * Records the element's world position in Start and puts the RectTransform back there whenever
 * ResetTransform is called; before Start has run, ResetTransform does nothing.
 */
using UnityEngine;

namespace Biped
{
	public class BeaconNode : GameUIBaseNode
	{
		private RectTransform rect;

		private Vector3 pos;

		public override GameMenuType menuType
		{
			get
			{
				return GameMenuType.Game_Menu_Gaming_Beacon;
			}
		}

		private void Start()
		{
			this.rect = base.GetComponent<RectTransform>();
			this.pos = this.rect.position;
		}

		public void ResetTransform()
		{
			if (this.rect)
			{
				this.rect.position = this.pos;
			}
		}
	}
}
