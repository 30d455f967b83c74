// Stands in for TextMesh Pro (TMPro): text components hold their text, font and settings; no glyphs are laid out,
// so bounds are empty, but the text info counts the characters that would be shown (rich-text tags left out,
// a sprite tag as one). The input field's events call their listeners.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260,
        Left = 513, Center = 514, Right = 516,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028
    }

    [Flags]
    public enum TMP_VertexDataUpdateFlags { None = 0, Vertices = 1, Uv0 = 2, Uv2 = 4, Uv4 = 8, Colors32 = 16, All = 255 }

    public abstract class TMP_Asset : ScriptableObject
    {
        public Material material;
    }

    public class TMP_FontAsset : TMP_Asset
    {
        public Font sourceFontFile;
    }

    public class TMP_SpriteAsset : TMP_Asset { }

    public struct TMP_MeshInfo
    {
        public void ClearUnusedVertices() { }
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public int materialCount = 1;
        public TMP_MeshInfo[] meshInfo = { new TMP_MeshInfo() };
    }

    public class TMP_SubMeshUI : MaskableGraphic
    {
        public TMP_FontAsset fontAsset { get; set; }
        public Material sharedMaterial { get; set; }
        public Mesh mesh { get; set; }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        private static readonly Regex s_Tags = new Regex("<sprite[^>]*>|<[^>]*>");

        [SerializeField] protected string m_text = "";
        protected TMP_TextInfo m_textInfo = new TMP_TextInfo();
        protected Mesh m_mesh = new Mesh();
        protected TMP_SubMeshUI[] m_subTextObjects = new TMP_SubMeshUI[8];

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }

        public TMP_FontAsset font { get; set; }
        public virtual Material fontMaterial { get; set; }
        public float fontSize { get; set; } = 36f;
        public float fontSizeMin { get; set; }
        public float fontSizeMax { get; set; }
        public bool enableAutoSizing { get; set; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        /// <summary>
        /// This is always zero-sized at the transform position, and preferredWidth is always 0.
        /// TextMesh Pro measures the laid-out glyphs.
        /// </summary>
        public Bounds textBounds => new Bounds(transform.position, Vector3.zero);
        public float preferredWidth => 0f;
        public Mesh mesh => m_mesh;

        public TMP_TextInfo textInfo
        {
            get { ForceMeshUpdate(); return m_textInfo; }
        }

        public void SetText(string sourceText) { text = sourceText; }
        public void SetText(string sourceText, bool syncTextInputBox) { text = sourceText; }

        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            // Every run between angle brackets is dropped here, and a sprite tag counts as one.
            // TextMesh Pro drops only tags it recognizes and shows the rest as text.
            m_textInfo.characterCount = s_Tags.Replace(m_text, m => m.Value.StartsWith("<sprite") ? "\0" : "").Length;
        }

        public virtual void UpdateVertexData() { }
        public virtual void UpdateVertexData(TMP_VertexDataUpdateFlags flags) { }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public TMP_Text textComponent { get; set; }
        private string m_Text = "";
        private bool m_Focused;

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                if (textComponent != null) textComponent.text = value;
                onValueChanged.Invoke(value);
            }
        }

        public bool isFocused => m_Focused;
        public void ActivateInputField() { if (IsActive() && interactable) m_Focused = true; }

        public void DeactivateInputField()
        {
            if (!m_Focused) return;
            m_Focused = false;
            onEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData) { ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); }
    }
}
