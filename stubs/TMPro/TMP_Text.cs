// Stand-in for TextMeshPro's TMP_Text: a text element's string, font and links. No layout or mesh.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [UnityEngine.PlaceholderDefault(typeof(TextMeshProUGUI))]
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField]
        private string _text = "";

        [SerializeField, UnityEngine.NoPlaceholderFill]
        private TMP_FontAsset _font;

        public virtual string text
        {
            get { return _text; }
            set { _text = value; }
        }

        public TMP_FontAsset font
        {
            get { return _font; }
            set { _font = value; }
        }

        // Made from the current text on each read, as the engine makes it when the text is rebuilt.
        public TMP_TextInfo textInfo
        {
            get { return new TMP_TextInfo(_text); }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        // The second argument only matters with an input field showing this text.
        public void SetText(string sourceText, bool syncTextInputBox)
        {
            text = sourceText;
        }
    }
}
