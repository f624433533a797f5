/*
 * Keeps one multicast delegate per event key in a static dictionary; Add combines handlers into
 * it, Remove takes them out, and Trigger calls the chain with the data wrapped in InfoEventArgs.
 * Names and numbers share the dictionary as boxed keys, so the name "1" and the number 1 are
 * different events.
 */
using System;
using System.Collections.Generic;

// Publish/subscribe by event name (or number): listeners get the sender and the event's data.
public static class EventManager
{
    static readonly Dictionary<object, Action<object, InfoEventArgs>> listeners = new Dictionary<object, Action<object, InfoEventArgs>>();

    public static void AddEventListener(string evt, Action<object, InfoEventArgs> handler) { Add(evt, handler); }
    public static void AddEventListener(int evt, Action<object, InfoEventArgs> handler) { Add(evt, handler); }
    public static void RemoveEventListener(string evt, Action<object, InfoEventArgs> handler) { Remove(evt, handler); }
    public static void RemoveEventListener(int evt, Action<object, InfoEventArgs> handler) { Remove(evt, handler); }
    public static void TriggerEvent(string evt, object sender, params object[] datas) { Trigger(evt, sender, datas); }
    public static void TriggerEvent(int evt, object sender, params object[] datas) { Trigger(evt, sender, datas); }

    static void Add(object evt, Action<object, InfoEventArgs> handler)
    {
        Action<object, InfoEventArgs> old;
        listeners.TryGetValue(evt, out old);
        // Adding to a missing entry (null) yields the handler alone; the same handler added twice
        // runs twice per trigger.
        listeners[evt] = old + handler;
    }

    static void Remove(object evt, Action<object, InfoEventArgs> handler)
    {
        Action<object, InfoEventArgs> old;
        if (listeners.TryGetValue(evt, out old))
        {
            old -= handler;
            // Dropping the key once the last handler is gone keeps Trigger from calling a null
            // delegate.
            if (old == null) listeners.Remove(evt);
            else listeners[evt] = old;
        }
    }

    static void Trigger(object evt, object sender, object[] datas)
    {
        Action<object, InfoEventArgs> handler;
        if (listeners.TryGetValue(evt, out handler))
        {
            handler(sender, new InfoEventArgs(datas));
        }
    }
}
