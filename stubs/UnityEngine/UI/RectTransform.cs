// Stands in for Unity's RectTransform: the UI transform with anchors, pivot and size. The anchored position is
// the local position's x and y (anchors at the parent's pivot); no layout is computed.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        // UI objects made in code get their RectTransform the way the engine gives one to a UI object.
        internal static RectTransform Of(GameObject go)
        {
            return go.transform as RectTransform ?? go.AddComponent<RectTransform>();
        }
    }
}
