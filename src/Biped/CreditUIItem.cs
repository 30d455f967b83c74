/*
 * One credits row: a localized role on the left and the staff names on the right, plus a shadow
 * copy of the names, with a background sized from the left text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Biped
{
    public class CreditUIItem : MonoBehaviour
    {
        public TextMeshProUGUI left;
        public TextMeshProUGUI right;
        public TextMeshProUGUI right_shadow;
        public Image background;
        /// <summary>
        /// Meshes are forced to update so textBounds reflect the new text in the same frame. The
        /// background is (width + 60) * 2 by (height + 20) * 2 of the left text; for example, 200 x
        /// 40 gives 520 x 120.
        /// </summary>
        public void SetData(string position, string[] staff)
        {
            left.text = SimpleSingleton<LocalizationManager>.GetInstance().GetLocalizedString(position);
            right.text = string.Join("\n", staff);

            right_shadow.text = right.text;
            right.ForceMeshUpdate();
            left.ForceMeshUpdate();
            right_shadow.ForceMeshUpdate();
            background.rectTransform.sizeDelta = new Vector2((left.textBounds.size.x + 60) * 2, (left.textBounds.size.y + 20) * 2);
        }

        public void ForceUpdate()
        {
            if (right)
            {
                right.ForceMeshUpdate();
            }
            if (left)
            {
                left.ForceMeshUpdate();
            }
            if (right_shadow)
            {
                right_shadow.ForceMeshUpdate();
            }

            background.rectTransform.sizeDelta = new Vector2((left.textBounds.size.x + 60) * 2, (left.textBounds.size.y + 20) * 2);
        }
        /// <summary>
        /// Row height used for stacking: the right text's height, or the left text's height when
        /// the right one is NaN or not positive, plus the right text's vertical offset.
        /// </summary>
        public float GetHeight()
        {
            float height = !float.IsNaN(right.textBounds.size.y) && right.textBounds.size.y > 0 ? right.textBounds.size.y : left.textBounds.size.y;
            return Mathf.Abs(right.rectTransform.anchoredPosition.y) + height;
        }
    }
}
