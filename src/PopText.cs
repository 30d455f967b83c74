/*
 * Keeps a serialized Text for a speech bubble; SetText measures the preferred height of a string
 * at the Text's current rect size, divided by the rect's world x scale.
 */
using UnityEngine;
using UnityEngine.UI;

//气泡文字
public class PopText : MonoBehaviour
{
    public void SetText(string str)
    {
        Vector2 size = txPop.rectTransform.sizeDelta;
        TextGenerator generator = txPop.cachedTextGeneratorForLayout;
        TextGenerationSettings setting = txPop.GetGenerationSettings(size);
       


        float height = generator.GetPreferredHeight(str, setting) / txPop.GetComponent<RectTransform>().lossyScale.x;
        float width = size.y;
    }


    [SerializeField]
    Text txPop;
    [SerializeField]
    float width = 250;
    [SerializeField]
    float height = 50;
}
