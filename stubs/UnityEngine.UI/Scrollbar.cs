// Stand-in for the engine's UI Scrollbar: its position from 0 to 1.
using System;

namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        [SerializeField]
        private float _value;

        public float value
        {
            get { return _value; }
            set { _value = Math.Clamp(value, 0f, 1f); }
        }
    }
}
