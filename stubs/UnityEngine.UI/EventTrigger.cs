// Stand-in for the engine's EventTrigger: a list of (event type, callback) entries run when that
// pointer event reaches the object.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The engine's EventTriggerType has many more values (PointerUp, Drag, Scroll, Submit and
    /// others), so only these four exist here and the numbers from PointerClick onward differ from
    /// the engine's.
    /// </summary>
    public enum EventTriggerType
    {
        PointerEnter,
        PointerExit,
        PointerDown,
        PointerClick
    }

    /// <summary>
    /// In the engine the enter, exit and down handlers come from their own handler interfaces; here
    /// only IPointerClickHandler is declared, and the other three are plain virtual methods.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerClickHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField]
        private List<Entry> _delegates = new List<Entry>();

        public List<Entry> triggers
        {
            get { return _delegates; }
            set { _delegates = value; }
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            Execute(EventTriggerType.PointerEnter, eventData);
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            Execute(EventTriggerType.PointerExit, eventData);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            Execute(EventTriggerType.PointerDown, eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            Execute(EventTriggerType.PointerClick, eventData);
        }

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            // A copy, so a callback that adds entries does not break the loop.
            foreach (Entry entry in new List<Entry>(_delegates))
            {
                if (entry.eventID == id && entry.callback != null)
                {
                    entry.callback.Invoke(eventData);
                }
            }
        }
    }
}
