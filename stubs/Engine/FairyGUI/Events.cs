// Stand-in for FairyGUI's events: EventListener with its callbacks and EventContext; Call() fires the event.
using System.Collections.Generic;

namespace FairyGUI
{
    public delegate void EventCallback0();
    public delegate void EventCallback1(EventContext context);

    public class EventContext
    {
        public object sender { get; internal set; }
        public string type { get; internal set; }
        public object data { get; internal set; }
        internal bool stopped;
        public void StopPropagation() { stopped = true; }
    }

    public class EventListener
    {
        readonly object owner;
        readonly List<EventCallback0> calls0 = new List<EventCallback0>();
        readonly List<EventCallback1> calls1 = new List<EventCallback1>();

        public EventListener(object owner, string type) { this.owner = owner; this.type = type; }
        public string type { get; private set; }
        public bool isEmpty { get { return calls0.Count == 0 && calls1.Count == 0; } }

        public void Add(EventCallback0 callback) { calls0.Add(callback); }
        public void Remove(EventCallback0 callback) { calls0.Remove(callback); }
        public void Set(EventCallback0 callback) { Clear(); Add(callback); }
        internal void Add1(EventCallback1 callback) { calls1.Add(callback); }
        internal void Remove1(EventCallback1 callback) { calls1.Remove(callback); }
        public void Clear() { calls0.Clear(); calls1.Clear(); }

        public bool Call() { return Call(null); }
        public bool Call(object data)
        {
            if (isEmpty) return false;
            var context = new EventContext { sender = owner, type = type, data = data };
            foreach (var c in calls1.ToArray()) c(context);
            foreach (var c in calls0.ToArray()) c();
            return !context.stopped;
        }
    }

    /// <summary>The EventContext overloads, as extensions so that a parameterless `delegate { }` binds to
    /// EventCallback0 alone (as instance overloads both would match and the call would be ambiguous).</summary>
    public static class EventListenerExtensions
    {
        public static void Add(this EventListener l, EventCallback1 callback) { l.Add1(callback); }
        public static void Remove(this EventListener l, EventCallback1 callback) { l.Remove1(callback); }
        public static void Set(this EventListener l, EventCallback1 callback) { l.Clear(); l.Add1(callback); }
    }
}
