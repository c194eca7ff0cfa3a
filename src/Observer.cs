/*
 * Keeps one static list of ISubscriber objects for the whole program and broadcasts a
 * SubscribeType with an int or string value to each registered subscriber, in the order they were
 * added. Add ignores duplicates, Remove ignores subscribers that are not in the list, and Reset
 * clears the list.
 */
using System;
using UnityEngine;

public class Observer
{
    static System.Collections.Generic.List<ISubscriber> _list = new
        System.Collections.Generic.List<ISubscriber>();

    public static void Add(ISubscriber subscriber)
    {
        if (_list.Contains(subscriber))
            return;
        _list.Add(subscriber);
    }

    public static void Remove(ISubscriber subscriber)
    {
        if (_list.Contains(subscriber) == false)
            return;
        _list.Remove(subscriber);
    }

    public static void Call(SubscribeType type, int value)
    {
        // Count is read on every pass, so a subscriber added during a broadcast is also called,
        // while a removal during a broadcast shifts indices and can skip the next subscriber.
        for (int i = 0; i < _list.Count; i++)
        {
            if (_list[i] == null)
                continue;
            _list[i].Subscribe(type, value);
        }
    }

    public static void Call(SubscribeType type, string value)
    {
        for (int i = 0; i < _list.Count; i++)
        {
            if (_list[i] == null)
                continue;
            _list[i].Subscribe(type, value);
        }
    }

    public static void Reset()
    {
        _list.Clear();
    }
}
