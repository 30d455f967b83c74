using TMPro;
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// Colours a text with its normal colour or its highlight colour.
    /// </summary>
    public class SwicthTMProTextToText : MonoBehaviour
    {
        public TextMeshProUGUI text;
        public Color defaultColor = Color.white;
        public Color highlightColor = Color.white;

        public void SetDefaultColor(bool isDefault)
        {
            text.color = isDefault ? defaultColor : highlightColor;
        }
    }
}
