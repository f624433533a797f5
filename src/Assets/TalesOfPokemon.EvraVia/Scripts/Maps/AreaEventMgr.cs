using System;
using System.Collections.Generic;

// Work to do when the hero changes area: each registered check (from, to) that answers true runs its handler,
// one after the other, then the change goes on.
public static class AreaEventMgr
{
    static readonly List<KeyValuePair<Func<int, int, bool>, Action<Action>>> events = new List<KeyValuePair<Func<int, int, bool>, Action<Action>>>();

    public static void Add(Func<int, int, bool> hasEvent, Action<Action> handle)
    {
        events.Add(new KeyValuePair<Func<int, int, bool>, Action<Action>>(hasEvent, handle));
    }

    public static void OnChange(GameAreaType from, GameAreaType to, Action cb)
    {
        List<Action<Action>> todo = new List<Action<Action>>();
        for (int i = 0; i < events.Count; i++)
        {
            if (events[i].Key((int)from, (int)to))
            {
                todo.Add(events[i].Value);
            }
        }
        Run(todo, 0, cb);
    }

    static void Run(List<Action<Action>> todo, int index, Action cb)
    {
        if (index >= todo.Count)
        {
            if (cb != null)
            {
                cb();
            }
            return;
        }
        todo[index](() => Run(todo, index + 1, cb));
    }
}
