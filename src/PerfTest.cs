/*
 * On start, builds one labelled button per entry in m_Objects under this object's first child, and
 * wires each button's ToggleButton so it switches its matching object's active state.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PerfTest : MonoBehaviour
{
    public GameObject[] m_Objects;

    private void Start()
    {
        // Throws if this object has no children; every generated button is parented here.
        Transform parent = transform.GetChild(0);

        foreach (GameObject g in m_Objects)
        {
            GameObject image = new GameObject(g.name, typeof(Image));
            GameObject text = new GameObject("Text", typeof(TextMeshProUGUI));
            image.transform.SetParent(parent);
            image.transform.localScale = Vector3.one;

            text.transform.SetParent(image.transform);
            RectTransform rt = (RectTransform)text.transform;

            // Stretched anchors with zero size delta make the label fill its button's rect
            // exactly.
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.anchoredPosition = Vector2.zero;
            rt.sizeDelta = Vector2.zero;
            rt.localScale = Vector3.one;

            TMP_Text tmp = text.GetComponent<TMP_Text>();
            tmp.alignment = TextAlignmentOptions.Center;
            tmp.text = g.name;
            tmp.fontSizeMin = 8;
            tmp.fontSizeMax = 18;
            tmp.enableAutoSizing = true;

            ToggleButton toggle = image.AddComponent<ToggleButton>();
            toggle.isOn = true;
            // The foreach variable is captured per iteration, so each button controls only its own
            // object.
            toggle.onValueChanged.AddListener((show) => { g.SetActive(show); });
        }
    }
}
