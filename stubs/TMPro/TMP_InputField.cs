// Stand-in for TextMeshPro's TMP_InputField: an editable text raising onValueChanged when it changes.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        private string _text = "";

        [SerializeField]
        private OnChangeEvent _onValueChanged = new OnChangeEvent();

        public string text
        {
            get { return _text; }
            set
            {
                string newText = value ?? "";
                if (_text == newText)
                {
                    return;
                }
                _text = newText;
                _onValueChanged.Invoke(newText);
            }
        }

        public OnChangeEvent onValueChanged
        {
            get { return _onValueChanged; }
            set { _onValueChanged = value; }
        }

        // Gives the field keyboard focus; typed text reaches the stand-in through the text setter
        // (the host's set), so selecting it is all that is kept.
        public void ActivateInputField()
        {
            Select();
        }
    }
}
