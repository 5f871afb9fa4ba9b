// Stand-in for FairyGUI's events: EventListener with its callbacks; Call() fires the event.
using System.Collections.Generic;

namespace FairyGUI
{
    public delegate void EventCallback0();

    public class EventListener
    {
        readonly List<EventCallback0> calls = new List<EventCallback0>();

        public EventListener(object owner, string type) { }

        public void Add(EventCallback0 callback) { calls.Add(callback); }
        public void Set(EventCallback0 callback) { Clear(); Add(callback); }
        public void Clear() { calls.Clear(); }

        public void Call() { foreach (var c in calls.ToArray()) c(); }
    }
}
