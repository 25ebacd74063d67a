// Stand-in for TextMeshPro's TMP_Dropdown: a list of options and the chosen index, raising
// onValueChanged when the index changes.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField]
        private List<OptionData> _options = new List<OptionData>();

        [SerializeField]
        private int _value;

        [SerializeField]
        private DropdownEvent _onValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get { return _options; }
            set { _options = value; }
        }

        public int value
        {
            get { return _value; }
            set
            {
                // As in the engine: ignored with no options or no change, else kept in range.
                if (value == _value || _options.Count == 0)
                {
                    return;
                }
                _value = Math.Clamp(value, 0, _options.Count - 1);
                _onValueChanged.Invoke(_value);
            }
        }

        public DropdownEvent onValueChanged
        {
            get { return _onValueChanged; }
            set { _onValueChanged = value; }
        }

        /// <summary>
        /// Unlike TextMeshPro's dropdown, which redraws its shown caption after options are added
        /// or the value changes, this stub only appends the options and has no caption to refresh.
        /// </summary>
        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
            {
                _options.Add(new OptionData(option));
            }
        }

        public void ClearOptions()
        {
            _options.Clear();
            _value = 0;
        }
    }
}
