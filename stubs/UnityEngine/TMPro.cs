// Stands in for the Unity engine (plain, no rendering): TextMeshPro's text components, which hold their
// values and draw nothing.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>TextMeshPro's numbers.</summary>
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260,
        Left = 513, Center = 514, Right = 516,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028,
    }

    public enum TextOverflowModes { Truncate = 3 }

    public class TMP_FontAsset : Object { internal TMP_FontAsset() { } }

    public class TMP_Text : Graphic
    {
        string value = "";

        public string text { get { return value; } set { this.value = value ?? ""; } }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public bool enableAutoSizing { get; set; }
        public TMP_FontAsset font { get; set; }
        public Material fontMaterial { get; set; }
        public float fontSize { get; set; } = 36f;
        public float fontSizeMax { get; set; } = 72f;
        public float fontSizeMin { get; set; } = 18f;
        public TextOverflowModes overflowMode { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        string value = "";

        /// <summary>Setting cuts the text to characterLimit (0 = no limit), as typing would.</summary>
        public string text
        {
            get { return value; }
            set
            {
                string v = value ?? "";
                this.value = characterLimit > 0 && v.Length > characterLimit ? v.Substring(0, characterLimit) : v;
            }
        }

        public int characterLimit { get; set; }
    }
}
