/*
 * On each menu update while an ECS world exists, shows how far the creature is past its warning
 * distance as a number and as a bar width.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Biped
{
    public class RangeWarningUINode : GameUIBaseNode
    {
		public override GameMenuType menuType
		{
			get
			{
				return GameMenuType.Game_Menu_RangeWarning;
			}
		}
		public Text distanceTxt;
		public RectTransform bar;
		public float maxWidth = 345;
		public float minWidth = 45;
		protected override void UpdateMenu()
		{
			if (ECS.Current == null) return;
			
			// Maps the 0–1 ratio onto the span from the warning distance to the maximum legal
			// distance: warning 50, max 100 and ratio 0.4 give 50 + 0.4 × 50 = 70.
			float value = GameUIDataUtil.GetInstance().GetCreatureWarningDistance() + GameUIDataUtil.GetInstance().GetCreatureDistanceRatio() * (GameUIDataUtil.GetInstance().GetCreatureMaxLegalDistance() - GameUIDataUtil.GetInstance().GetCreatureWarningDistance());
			// Both numbers are floored, so 70.9 of 100.5 shows as "70 / 100 M".
			distanceTxt.text = Mathf.FloorToInt(value).ToString()+" / "+Mathf.FloorToInt(GameUIDataUtil.GetInstance().GetCreatureMaxLegalDistance()).ToString()+" M";
			// The same ratio sets the bar width, clamped to 0–1 by Lerp; with the default widths,
			// ratio 0.4 gives 45 + 0.4 × 300 = 165.
			bar.sizeDelta = new Vector2(Mathf.Lerp(minWidth, maxWidth, GameUIDataUtil.GetInstance().GetCreatureDistanceRatio()), bar.sizeDelta.y);
		}
    }
}
