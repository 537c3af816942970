// Stand-in for Unity's UI (namespaces UnityEngine.UI, UnityEngine.Events and UnityEngine.EventSystems):
// texts, images, the grid layout and the event trigger that takes the pointer's events. Nothing is
// drawn: the host reads what they hold.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize = 14;
    }

    public class Image : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class GridLayoutGroup : Component
    {
        public Vector2 cellSize { get; set; }
        public int constraintCount { get; set; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

    public class BaseEventData
    {
    }

    /// <summary>The host delivers the pointer's events here, as Unity's event system does.</summary>
    public class EventTrigger : Component
    {
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        public void OnPointerDown(BaseEventData eventData)
        {
            Execute(EventTriggerType.PointerDown, eventData);
        }

        public void OnPointerEnter(BaseEventData eventData)
        {
            Execute(EventTriggerType.PointerEnter, eventData);
        }

        /// <summary>
        /// Only pointer down and pointer enter reach this in the stub; Unity's EventTrigger also
        /// dispatches exit, up, click, drag and other events to entries with those ids.
        /// </summary>
        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray())
            {
                if (entry.eventID == id)
                {
                    entry.callback.Invoke(eventData);
                }
            }
        }

        internal override Component Clone()
        {
            EventTrigger copy = (EventTrigger)base.Clone();
            copy.triggers = new List<Entry>(triggers);
            return copy;
        }
    }
}
