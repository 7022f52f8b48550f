// Stand-in for the TextMeshPro package (TMPro): text that holds its settings, with no rendering.
using UnityEngine;

namespace TMPro
{
    public enum TextAlignmentOptions { Left, Center }
    public enum TextWrappingModes { NoWrap, Normal }
    public enum TextOverflowModes { Overflow, Ellipsis }

    public abstract class TMP_Text : Behaviour
    {
        public string text = "";
        public float fontSize = 36f;
        public Color color = Color.white;
        public TextAlignmentOptions alignment;
        public TextWrappingModes textWrappingMode = TextWrappingModes.Normal;
        public TextOverflowModes overflowMode;
        public bool enableAutoSizing;
        public bool raycastTarget = true;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
