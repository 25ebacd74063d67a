// Stand-in for the engine's UI Toggle: an on/off control raising onValueChanged when its state changes.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();

        [SerializeField]
        private bool _isOn;

        private ToggleGroup _group;

        // The group of the toggle's choice, if any: turned on, the toggle turns the group's others off.
        public ToggleGroup group
        {
            get { return _group; }
            set
            {
                _group = value;
                _group?.RegisterToggle(this);
            }
        }

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                // Setting the same state again raises nothing.
                if (_isOn == value)
                {
                    return;
                }
                _isOn = value;
                if (value && _group != null)
                {
                    _group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(value);
            }
        }

        // A left click on an active, interactable toggle flips it.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            isOn = !isOn;
        }
    }
}
